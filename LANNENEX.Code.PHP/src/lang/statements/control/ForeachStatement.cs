/*
 * Renders foreach (array as pair) followed by the body, using the inherited Condition as the
 * iterated expression. A pair with a null key gives just the value variable after as. The result
 * always ends with a newline.
 */
using System;

namespace LANNENEX.Code.PHP.lang.statements.control
{
    public class ForeachStatement : ControlBlockStatement
    {
        public expressions.PairExpression Value;

        public ForeachStatement(PHP5 php, Expression array, expressions.PairExpression value, params Statement[] statements)
            : base(php, array, statements)
        {
            Value = value;
        }


        public override string ToString(string indentation)
        {
            var ret = indentation + "foreach (" + Condition.ToString(false) + " as " + Value.ToString(false) + ")" + CodeBlock.ToString(indentation, false);
            if (!ret.EndsWith(NewLine))
            {
                ret += NewLine;
            }
            return ret;
        }
    }
}
