/*
 * Renders a PHP type cast: the target type text in parentheses, then the operand in bracketed form
 * so that a compound operand is grouped under the cast. When the caller asks for brackets, the
 * whole cast is wrapped again in parentheses.
 */
namespace LANNENEX.Code.PHP.lang.expressions
{
    /// <summary>
    /// 类型转换表达式
    /// </summary>
    public class CastExpression: Expression
    {
        public string CastTo;
        public Expression Expression;

        public CastExpression(PHP5 php, string cast, Expression expression)
            : base(php)
        {
            CastTo = cast;
            Expression = expression;
        }

        public override string ToString(bool bracket)
        {
            var ret= "("+SpacePadParentheses+CastTo+SpacePadParentheses+")"+SpaceAfterFunctionName+Expression.ToString(true);
            if (bracket == false)
            {
                return ret;
            }
            return "("+SpacePadParentheses+ret+SpacePadParentheses+")";
        }
    }
}
