/*
 * Renders do, the body, then while (condition) with the delimiter. The while clause starts on a
 * new indented line if the body ended in a newline, and after a space otherwise, so a braced body
 * gives } while (...).
 */
using System;

namespace LANNENEX.Code.PHP.lang.statements.control
{
    /// <summary>
    /// 生成DO WHILE 语句
    /// </summary>
    public class DoWhileStatement : ControlBlockStatement
    {
        public DoWhileStatement(PHP5 php, Expression condition, params Statement[] statements)
            : base(php, condition, statements)
        {
        }

        public override string ToString(string indentation)
        {
            var ret = indentation + "do" + this.CodeBlock.ToString(indentation, false);
            ret +=(ret.EndsWith(NewLine) ? indentation : " ") + "while (" + Condition.ToString(false) + ")" + Delimiter + NewLine;
                        return ret;
        }
    }
}
