/*
 * Renders a for header with three optional parts. Each part is left empty when null, but the parts
 * are always separated by a semicolon and a space, so a loop with only a condition gives for (;
 * cond; ). The body may stay unbraced for a single simple statement. A newline is appended when
 * the body did not end with one.
 */
using System;

namespace LANNENEX.Code.PHP.lang.statements.control
{
   /// <summary>
   /// 生成for语句
   /// </summary>
    public class ForStatement:ControlBlockStatement
    {
        public Expression Initiation;
        public Expression Iteration;


        public ForStatement(PHP5 php,Expression initiation,Expression condition,Expression iteration,params Statement[] statements):base(php,condition,statements)
        {
            Initiation = initiation;
            Iteration = iteration;
        }

        public override string ToString(string indentation)
        {
            var ret = indentation + "for (";
            if (Initiation != null)
            {
                ret += Initiation.ToString(false);
            }
            ret += "; ";
            if (Condition != null)
            {
                ret += Condition.ToString(false);
            }
            ret += "; ";
            if (Iteration != null)
            {
                ret += Iteration.ToString(false);
            }
            ret += ")" + CodeBlock.ToString(indentation, false);
            if (!ret.EndsWith(NewLine))
            {
                ret += NewLine;
            }
            return ret;
        }
    }
}
