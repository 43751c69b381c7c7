/*
 * Abstract base for the clauses of an ALTER TABLE statement, each bound to a MySQL instance.
 */
namespace LANNENEX.MySQL
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL
    /// </summary>
    public abstract class AlterSpecification : MySQLElement
    {
        #region - Constructors
        protected AlterSpecification(MySQL mySQL) : base(mySQL) { }
        #endregion
    }
}
