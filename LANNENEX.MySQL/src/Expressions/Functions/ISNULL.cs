/*
 * Renders ISNULL with one argument, e.g. ISNULL("c") for an identifier c.
 */
namespace LANNENEX.MySQL.Expressions.Functions
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.Expressions.Functions
    /// </summary>
    public class IsNull : FunctionCallExpression
    {
        #region - Constructors
        public IsNull(MySQL mySQL, Expression expr) : base(mySQL, "ISNULL", expr) { }
        #endregion
    }
}
