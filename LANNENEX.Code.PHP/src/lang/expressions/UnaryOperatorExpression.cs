/*
 * Renders a prefix operator and its operand, with SpaceAroundOperator between them and the operand
 * in bracketed form so that a compound operand is grouped. The outer result is parenthesised only
 * when the caller asks for brackets. The plain ToString renders unbracketed.
 */
namespace LANNENEX.Code.PHP.lang.expressions
{
    /// <summary>
    /// 一元操作符表达式或单目表达式。
    /// </summary>
    public class UnaryOperatorExpression : Expression
    {
        /// <summary>
        /// 非
        /// </summary>
        public const string NOT = "!";

        public string Operator;
        public Expression Expression;

        public UnaryOperatorExpression(PHP5 php,string op,Expression expression):base(php)
        {
            Operator = op;
            Expression = expression;
        }

        public override string ToString(bool bracket)
        {
            var ret= Operator + SpaceAroundOperator + Expression.ToString(true);
            if (bracket == false)
            {
                return ret;
            }
            return "(" + SpacePadParentheses + ret + SpacePadParentheses + ")";
        }

        public override string ToString()
        {
            return ToString(false);
        }
    }
}
