/*
 * Builds logical negation as a unary expression with the ! operator, so its layout follows
 * UnaryOperatorExpression.
 */
namespace LANNENEX.Code.PHP.lang.expressions
{
    /// <summary>
    /// 对值取反表达式
    /// </summary>
    public class NotExpression : UnaryOperatorExpression
    {
        public NotExpression(PHP5 php,Expression expression):base(php,NOT,expression)
        {
        }
    }
}
