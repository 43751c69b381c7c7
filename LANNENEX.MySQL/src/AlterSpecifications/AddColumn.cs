namespace LANNENEX.MySQL.AlterSpecifications
{
    using LANNENEX.MySQL.Expressions;
    using LANNENEX.SQL;

    /// <summary>
    /// Oneliner for LANNENEX.MySQL.AlterSpecifications
    /// </summary>
    public class AddColumn : AlterSpecification
    {
        #region - Constructors
        /// <summary>
        /// Create a new column to this table
        /// </summary>
        public AddColumn(MySQL mySQL, CSQLColumn column)
            : base(mySQL)
        {
            // The column's name and definition are both taken from the other database's column
            // description.
            this.ColumnName = column.MakeName();
            this.Definition = new ColumnDefinition(this.MySQL, column);
        }
        public AddColumn(MySQL mySQL, string name, ColumnDefinition definition)
            : base(mySQL)
        {
            this.ColumnName = name;
            this.Definition = definition;
        }
        #endregion

        #region - Members
        /// <summary>
        /// Name of the new columnb
        /// </summary>
        public string ColumnName;
        /// <summary>
        /// Definition of the column
        /// </summary>
        public ColumnDefinition Definition;
        #endregion

        #region - Methods
        /// <summary>
        /// Writes "ADD COLUMN", then the quoted name, then the definition, e.g. ADD COLUMN "Age"
        /// INT NULL.
        /// </summary>
        public override string ToString(string idnt)
        {
            // Definition must not be null, or this line throws.
            return "ADD COLUMN " + new IdentifierExpression(this.MySQL, this.ColumnName) + " " + this.Definition.ToString(idnt);
        }
        #endregion
    }
}
