/*
 * Renders while (condition) followed by the body. A single plain statement can stay unbraced
 * through CodeBlock's unforced mode. The result always ends with a newline.
 */
using System;

namespace LANNENEX.Code.PHP.lang.statements.control
{
    /// <summary>
    /// 生成一个while语句
    /// </summary>
    public class WhileStatement : ControlBlockStatement
    {
        public WhileStatement(PHP5 php, Expression condition, params Statement[] statements)
            : base(php, condition, statements)
        { 
        }

        public override string ToString(string indentation)
        {
            var ret = indentation + "while" + SpaceAfterFunctionName + "(" + SpacePadParentheses + Condition.ToString(false) + SpacePadParentheses + ")" + CodeBlock.ToString(indentation, false);
            if (!ret.EndsWith(NewLine))
            {
                ret += NewLine;
            }
            return ret;
        }
    }
}
