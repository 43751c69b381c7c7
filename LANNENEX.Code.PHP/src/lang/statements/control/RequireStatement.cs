/*
 * Emits require(fileName) as an expression statement built with php.Call.
 */
namespace LANNENEX.Code.PHP.lang.statements.control
{
    /// <summary>
    /// 调用require语句
    /// </summary>
    public class RequireStatement:ExpressionStatement
    {
        public RequireStatement(PHP5 php,Expression fileName)
            : base(php,php.Call("require",fileName))
        {     
        }
    }
}
