namespace LANNENEX.MySQL.Constraints
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.Constraints
    /// </summary>
    public class PrimaryKeyConstraint : Constraint
    {
        #region - Constructors
        /// <summary>
        /// The name is always PRIMARY, so the output begins with the PRIMARY KEY keywords.
        /// </summary>
        public PrimaryKeyConstraint(MySQL mySQL) : base(mySQL, "PRIMARY") { }
        #endregion

        #region - Methods
        /// <summary>
        /// Writes PRIMARY KEY, then the columns; any USING clause goes last.
        /// </summary>
        public override string ToString(string idnt)
        {
            string str = "PRIMARY KEY (" + this.JoinColumnNames() + ")";

            if (this.IndexType.HasValue)
                str += " USING " + this.IndexType.Value;

            return str;
        }
        #endregion
    }
}
