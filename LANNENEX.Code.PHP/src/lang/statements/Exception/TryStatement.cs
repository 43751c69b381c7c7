/*
 * Renders a try block followed by its catch clauses in the order they were added. The try body is
 * always braced. Each catch joins either on a new indented line, when the text so far ends with a
 * newline, or after a single space, so the layout follows the block's EndCodeBlockWithNewLine
 * setting. The result always ends with a newline.
 */
using System;
using System.Collections.Generic;
using LANNENEX.Code.PHP.lang.statements.Exception;

namespace LANNENEX.Code.PHP.lang.statements.Exception
{
    /// <summary>
    /// 生成一个try-catch语句
    /// </summary>
    public class TryStatement : Statement
    {
        public CodeBlock CodeBlock;
        /// <summary>
        /// 存放catch列表
        /// </summary>
        public List<CatchStatement> Catches = new List<CatchStatement>();

        public TryStatement(PHP5 php, params Statement[] statements)
            : base(php)
        {
            CodeBlock = Block();
            AddStatement(statements);
        }


       /// <summary>
       /// 添加到Catches
       /// </summary>
        public TryStatement AddCatch(CatchStatement caught)
        {
            Catches.Add(caught);
            return this;
        }

        /// <summary>
        /// 添加到CodeBlock
        /// </summary>
        public TryStatement AddStatement(params Statement[] statement)
        {
            CodeBlock.AddStatement(statement);
            return this;
        }

        public override string ToString(string indentation)
        {
            var ret = indentation + "try" + CodeBlock.ToString(indentation, true);
            foreach (var Catch in Catches)
            {
                // Example: with EndCodeBlockWithNewLine off, the try block ends in }, so the catch
                // follows on the same line as } catch (...).
                ret +=( ret.EndsWith(NewLine) ? indentation : " ") + Catch.ToString(indentation);
            }
            if (!ret.EndsWith(NewLine))
            {
                ret += NewLine;
            }
            return ret;
        }
    }
}
