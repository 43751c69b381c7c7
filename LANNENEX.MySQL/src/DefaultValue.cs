/*
 * Abstract base for the value written after DEFAULT in a column definition.
 */
namespace LANNENEX.MySQL
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL
    /// </summary>
    public abstract class DefaultValue : MySQLElement
    {
        #region - Constructors
        protected DefaultValue(MySQL mySQL) : base(mySQL) { }
        #endregion
    }
}
