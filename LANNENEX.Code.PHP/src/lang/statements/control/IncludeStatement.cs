/*
 * Emits include(fileName) as an expression statement built with php.Call.
 */
namespace LANNENEX.Code.PHP.lang.statements.control
{
    /// <summary>
    /// Include 语句
    /// </summary>
    public class IncludeStatement : ExpressionStatement
    {
        public IncludeStatement(PHP5 php,Expression fileName)
            : base(php, php.Call("include",fileName))
        {
        }
    }
}
