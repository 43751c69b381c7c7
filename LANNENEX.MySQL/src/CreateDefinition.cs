/*
 * Abstract base shared by ColumnDefinition and Constraint, the items that appear inside a table
 * definition.
 */
namespace LANNENEX.MySQL
{
    using LANNENEX.MySQL.Constraints;
    using LANNENEX.MySQL.Expressions;

    /// <summary>
    /// Oneliner for LANNENEX.MySQL
    /// </summary>
    public abstract class CreateDefinition : MySQLElement
    {
        #region - Constructors
        public CreateDefinition(MySQL mySQL) : base(mySQL) { }
        #endregion
    }
}
