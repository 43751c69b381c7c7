/*
 * Renders MODIFY COLUMN and CHANGE COLUMN clauses for ALTER TABLE from a column description.
 * ModifyColumn takes the column's name and a ColumnDefinition built from the same column, then
 * writes the quoted name followed by the definition. ChangeColumn reuses that state and adds a
 * second quoted name between the old name and the definition; that name comes from the column's
 * MakeName given the new name.
 */
namespace LANNENEX.MySQL.AlterSpecifications
{
    using LANNENEX.MySQL.Expressions;
    using LANNENEX.SQL;

    /// <summary>
    /// Oneliner for LANNENEX.MySQL.AlterSpecifications
    /// </summary>
    public class ModifyColumn : AlterSpecification
    {
        #region - Constructors
        public ModifyColumn(MySQL mySQL, CSQLColumn column)
            : base(mySQL)
        {
            this.ColumnName = column.MakeName();
            this.Definition = new ColumnDefinition(this.MySQL, column);
        }
        #endregion

        #region - Members
        public string ColumnName;
        public ColumnDefinition Definition;
        #endregion

        #region - Methods
        public override string ToString(string idnt)
        {
            return "MODIFY COLUMN " + new IdentifierExpression(this.MySQL, this.ColumnName) + " " + this.Definition.ToString(idnt);
        }
        #endregion
    }
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.AlterSpecifications
    /// </summary>
    public class ChangeColumn : ModifyColumn
    {
        #region - Constructors
        /// <summary>
        /// The base constructor runs first, so ColumnName and Definition still come from the
        /// original column.
        /// </summary>
        public ChangeColumn(MySQL mySQL, CSQLColumn column, string newName)
            : base(mySQL, column)
        {
            this.NewName = column.MakeName(newName);
        }
        #endregion

        #region - Members
        public string NewName;
        #endregion

        #region - Methods
        public override string ToString(string idnt)
        {
            return "CHANGE COLUMN " + new IdentifierExpression(this.MySQL, this.ColumnName) + " " + new IdentifierExpression(this.MySQL, this.NewName) + " " + this.Definition.ToString(idnt);
        }
        #endregion
    }
}
