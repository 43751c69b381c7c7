/*
 * Emits require_once(fileName) as an expression statement built with php.Call.
 */
namespace LANNENEX.Code.PHP.lang.statements.control
{
    /// <summary>
    /// Require_once 语句
    /// </summary>

    public class RequireOnceStatement:ExpressionStatement
    {
        public RequireOnceStatement(PHP5 php,Expression fileName)
            : base(php,php.Call("require_once",fileName))
        {
        }
    }
}
