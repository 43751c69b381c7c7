/*
 * Renders a plain index or key definition: the IndexKeyEnum name, an optional quoted name, the
 * columns in parentheses and, when IndexType is set, a USING clause.
 */
namespace LANNENEX.MySQL.Constraints
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.Constraints
    /// </summary>
    public class IndexKey : Constraint
    {
        #region - Constructors
        public IndexKey(MySQL mySQL, string name, IndexKeyEnum indexkey)
            : base(mySQL, name)
        {
            this.IndexOrKey = indexkey;
        }
        #endregion

        #region - Members
        /// <summary>
        /// Determines whether this constraint is an index or a key
        /// </summary>
        public IndexKeyEnum IndexOrKey;
        #endregion

        #region - Methods
        /// <summary>
        /// With no name and no index type, the output is only the enum name followed by the column
        /// list.
        /// </summary>
        public override string ToString(string idnt)
        {
            string str = this.IndexOrKey.ToString();

            if (this.Name != null)
                str += " " + this.Name;
            str += " (" + this.JoinColumnNames() + ")";
            if (this.IndexType.HasValue)
                str += " USING " + this.IndexType.Value;

            return str;
        }
        #endregion
    }
}
