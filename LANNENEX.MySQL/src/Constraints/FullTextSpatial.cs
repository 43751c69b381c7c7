/*
 * Renders a table index definition whose kind comes from a FullTextSpatialEnum value. ToString
 * writes the enum name, then the optional IndexKey name and the optional quoted constraint name.
 * The parenthesised column list follows, and a USING clause with the index type comes last when
 * IndexType is set.
 */
namespace LANNENEX.MySQL.Constraints
{
    using LANNENEX.MySQL.Expressions;

    /// <summary>
    /// One-liner for LANNENEX.MySQL.Constraints
    /// </summary>
    public class FullTextSpatial : Constraint
    {
        #region - Constructors
        /// <summary>
        /// Only the name is set here; columns must be added to ColumnNames afterwards, or the list
        /// renders as empty parentheses.
        /// </summary>
        public FullTextSpatial(MySQL mySQL, string name, FullTextSpatialEnum fulltextSpatial)
            : base(mySQL, name)
        {
            this.FullTextOrSpatial = fulltextSpatial;
        }
        #endregion

        #region - Members
        public FullTextSpatialEnum FullTextOrSpatial;
        public IndexKeyEnum? IndexKey = null;
        #endregion

        #region - Methods
        public override string ToString(string idnt)
        {
            string ret = this.FullTextOrSpatial.ToString();

            if (this.IndexKey.HasValue)
                ret += " " + this.IndexKey.Value;
            if (this.Name != null)
                ret += " " + this.Name;
            ret += " (" + this.JoinColumnNames() + ")";
            if (this.IndexType.HasValue)
                ret += " USING " + this.IndexType.Value;

            return ret;
        }
        #endregion
    }
}
