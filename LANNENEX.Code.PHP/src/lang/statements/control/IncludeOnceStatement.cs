/*
 * Emits include_once(fileName) as an expression statement built with php.Call.
 */
namespace LANNENEX.Code.PHP.lang.statements.control
{
    /// <summary>
    /// Include_once 语句
    /// </summary>
    public class IncludeOnceStatement:ExpressionStatement
    {
        public IncludeOnceStatement(PHP5 php,Expression fileName)
            : base(php,php.Call("include_once",fileName))
        {
        }
    }
}
