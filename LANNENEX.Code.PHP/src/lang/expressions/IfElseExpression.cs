/*
 * Renders the PHP ternary condition ? a : b. Each operand is rendered in bracketed form so that
 * nested parts are grouped, and the whole result is parenthesised when the caller requests
 * brackets.
 */
namespace LANNENEX.Code.PHP.lang.expressions
{
    public class IfElseExpression: Expression
    {
        /// <summary>
        /// The fields are private and set only by the constructor, so the three parts are fixed
        /// once built.
        /// </summary>
        Expression Condition;
        Expression IfTrue;
        Expression IfFalse;
        /// <summary>
        /// 三目运算符构造条件判断式
        /// </summary>
        public IfElseExpression(PHP5 php,Expression condition, Expression ifTrue, Expression ifFalse):base(php)
        {
            Condition = condition;
            IfTrue = ifTrue;
            IfFalse = ifFalse;
        }

        public override string ToString(bool bracket)
        {
            var ret= Condition.ToString(true) + SpaceAroundOperator + "?" + SpaceAroundOperator + IfTrue.ToString(true) + SpaceAroundOperator + ":" + SpaceAroundOperator + IfFalse.ToString(true);
            if (bracket == false)
            {
                return ret;
            }
            return "(" + SpacePadParentheses + ret + SpacePadParentheses + ")";
        }
    }
}
