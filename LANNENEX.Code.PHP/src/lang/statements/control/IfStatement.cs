/*
 * Renders an if statement with any number of else-if branches and an optional else, each with its
 * own CodeBlock rendered in unforced-brace mode. Branches are appended in insertion order. Each
 * branch starts on a new indented line when the text so far ends in a newline, and after a single
 * space otherwise, so braced blocks read } else. The builder methods return this for chaining.
 */
using System;
using System.Collections.Generic;

namespace LANNENEX.Code.PHP.lang.statements.control
{
    public class IfStatement : ControlBlockStatement
    {
        /// <summary>
        /// 否则代码块
        /// </summary>
        public CodeBlock Else;
        /// <summary>
        /// 否则且，当的代码块
        /// </summary>
        public readonly List<KeyValuePair<Expression, CodeBlock>> ElseIf= new List<KeyValuePair<Expression, CodeBlock>>();

        public IfStatement(PHP5 php, Expression condition, params Statement[] statements)
            : base(php, condition, statements)
        { }

        public IfStatement AddStatement(params Statement[] statements)
        {
            CodeBlock.AddStatement(statements);
            return this;
        }

        public IfStatement AddElseIf(Expression condition, CodeBlock statements)
        {
            ElseIf.Add(new KeyValuePair<Expression, CodeBlock>(condition, statements));
            return this;
        }

        public IfStatement AddElse(params Statement[] statements)
        {
            // The else block is created on first use; later calls add to the same block.
            if (Else == null) Else = Block();
            Else.AddStatement(statements);
            return this;
        }
        public IfStatement AddElseIf(Expression condition, params Statement[] statements)
        {
            var block = Block();
            foreach (var stmt in statements)
            {
                block.Statements.Add(stmt);
            }

            AddElseIf(condition, block);
            return this;
        }

        public override string ToString(string indentation)
        {
            //输出if
            var ret = indentation + "if" + SpaceAfterFunctionName + "(" + SpacePadParentheses + Condition.ToString(false) + SpacePadParentheses + ")" + CodeBlock.ToString(indentation,false);
            //遍历
            foreach (var el in ElseIf)
            {
                ret += (ret.EndsWith(NewLine) ? indentation : " ") + "else if (" + el.Key.ToString(false) + ")" + el.Value.ToString(indentation,false);
            }
            //当存在Else时
            if (Else != null && Else.Count>0)
            {
                // An else block with no statements is skipped entirely, not printed as an empty
                // block.
                ret +=(ret.EndsWith(NewLine) ? indentation : " ") + "else" + Else.ToString(indentation, false);
            }

            // Guarantees a trailing newline even when the last branch ended with a closing brace.
            if (!ret.EndsWith(NewLine))
            {
                ret += NewLine;
            }
            return ret;
        }
    }

}
