/*
 * Builds return through KeywordStatement, passing an empty argument list for a null expression so
 * that the statement carries no operand.
 */
using LANNENEX.Code.PHP.lang;

namespace LANNENEX.Code.PHP.lang.statements.control
{
    /// <summary>
    /// 生成retun声明
    /// </summary>
   public class ReturnStatement:KeywordStatement
    {
        public ReturnStatement(PHP5 php, Expression expression)
            : base(php, "return", expression==null?new Expression[]{}:new[]{expression})
        {
        }
    }
}
