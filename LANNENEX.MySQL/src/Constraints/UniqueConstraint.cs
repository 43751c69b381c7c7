/*
 * Renders a UNIQUE constraint for a table definition. The output starts with CONSTRAINT and the
 * optional quoted name. UNIQUE follows, then the optional IndexKey name, the columns in
 * parentheses and an optional USING clause.
 */
namespace LANNENEX.MySQL.Constraints
{
    using System.Collections.Generic;
    using System.Collections;

    /// <summary>
    /// Oneliner for LANNENEX.MySQL.Constraints
    /// </summary>
    public class UniqueConstraint : Constraint
    {
        #region - Constructors
        /// <summary>
        /// Each overload forwards to the matching Constraint constructor, which wraps every string
        /// column name in an IdentifierExpression; a single name becomes a one-item list.
        /// </summary>
        public UniqueConstraint(MySQL mySQL, string name) : base(mySQL, name) { }
        public UniqueConstraint(MySQL mySQL, string name, string columnName) : base(mySQL, name, columnName) { }
        public UniqueConstraint(MySQL mySQL, string name, ICollection<string> columnNames) : base(mySQL, name, columnNames) { }
        #endregion

        #region - Members
        public IndexKeyEnum? IndexKey;
        #endregion

        #region - Methods
        public override string ToString(string idnt)
        {
            string str = "CONSTRAINT";

            if (this.Name != null)
                str += " " + this.Name;

            str += " UNIQUE";
            if (this.IndexKey.HasValue)
                str += " " + this.IndexKey.Value;
            str += " (" + this.JoinColumnNames() + ")";
            if (this.IndexType.HasValue)
                str += " USING " + this.IndexType.Value;

            return str;
        }
        #endregion
    }
}
