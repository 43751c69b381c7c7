/*
 * Renders the RENAME TO clause of ALTER TABLE, writing NewName through IdentifierExpression so it
 * is double-quoted with any embedded quotes doubled.
 */
namespace LANNENEX.MySQL.AlterSpecifications
{
    using LANNENEX.MySQL.Expressions;

    /// <summary>
    /// Oneliner for LANNENEX.MySQL.AlterSpecifications
    /// </summary>
    public class RenameTable : AlterSpecification
    {
        #region - Constructors
        /// <summary>
        /// Rename the table.
        /// </summary>
        public RenameTable(MySQL mySQL, string to)
            : base(mySQL)
        {
            this.NewName = to;
        }
        public string NewName;

        public override string ToString(string idnt)
        {
            return "RENAME TO " + new IdentifierExpression(this.MySQL, this.NewName);
        }
        #endregion
    }
}
