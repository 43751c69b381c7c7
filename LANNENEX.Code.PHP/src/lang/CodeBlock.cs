/*
 * Holds an ordered, editable list of PHP statements and renders them as a block body, deciding
 * whether the output needs enclosing braces. Statements are rendered one indent unit deeper than
 * the indentation passed in. Brace placement and trailing newlines come from formatting settings
 * inherited from the base element. If, while, do-while, for and foreach bodies render with
 * alwaysWrapWithBraces false, so a lone simple statement can stay unbraced. Try, catch and
 * function bodies pass true and are always braced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANNENEX.Code.PHP.lang.statements;

namespace LANNENEX.Code.PHP.lang
{
    public class CodeBlock: PHPElement, ICollection<Statement>
    {
        /// <summary>
        /// Backing list for every ICollection member below; it is public, so callers can also edit
        /// it directly.
        /// </summary>
        public readonly List<Statement> Statements=new List<Statement>();
        public CodeBlock(PHP5 php):base(php)
        {

        }
        public string ToString(string indentation, bool alwaysWrapWithBraces)
        {
            var ret=string.Empty;
            if (Statements.Count > 0)
            {
                // Each child gets the caller's indentation plus one indent unit, so each nesting
                // depth steps in one level.
                var i = Indentation + indentation;
                foreach (var s in Statements)
                {
                    ret += s.ToString(i);
                }

                //单独一个声明，但这声明不是一个新的代码块声明（即不包含自己的花括号）。
                if (alwaysWrapWithBraces==false)
                {
                    // Example: one expression statement with alwaysWrapWithBraces false stays
                    // unbraced, while two statements, or a single if or loop, force braces so a
                    // nested if cannot capture an outer else.
                    if (Statements.Count==1)
                    {
                       var stmt=Statements[0];

                       //如果语句为控制块声明，就一定要用花括号，否则if(true)if()if()中的if可能会有问题。
                       if (typeof(ControlBlockStatement).IsAssignableFrom(stmt.GetType()))
                       {
                           alwaysWrapWithBraces = true;
                       }
                    }
                    else
                    {
                        alwaysWrapWithBraces = true;
                    }
                }
            }
            else
            {
                // An empty block is always braced, so it still renders as an empty body {} and not
                // as nothing.
                alwaysWrapWithBraces = true;
            }

            if (alwaysWrapWithBraces)
            {
                // The opening brace goes on its own line at the caller's indentation or after one
                // space, depending on StartCodeBlockOnNewLine. The closing brace sits at the
                // caller's indentation, not the inner one.
                ret = (StartCodeBlockOnNewLine ? NewLine + indentation : " ") + "{" + NewLine + ret + indentation + "}";

                if (EndCodeBlockWithNewLine)
                {
                    ret += NewLine;
                }
            }
            else
            {
                // Unbraced form: a newline, then the single statement already indented one level
                // deeper.
                ret = NewLine + ret;
            }


            return ret;
        }
        public override string ToString()
        {
            // Default rendering starts at no indentation and always uses braces.
            return ToString(string.Empty,true);
        }

        /// <summary>
        /// Adds the items in the given order and returns this so that calls can be chained.
        /// </summary>
        public CodeBlock AddStatement(params Statement[] items)
        {
            foreach (Statement item in items)
            {
                Add(item);
            }
            return this;
        }
        #region ICollection<Statement> 成员

        public void Add(Statement item)
        {
            Statements.Add(item);
        }

        public void Clear()
        {
            Statements.Clear();
        }

        public bool Contains(Statement item)
        {
            return Statements.Contains(item);
        }

        public void CopyTo(Statement[] array, int arrayIndex)
        {
            Statements.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return Statements.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(Statement item)
        {
            return Statements.Remove(item);
        }

        #endregion

        #region IEnumerable<Statement> 成员

        public IEnumerator<Statement> GetEnumerator()
        {
            return Statements.GetEnumerator();
        }

        #endregion

        #region IEnumerable 成员

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Statements.GetEnumerator();
        }

        #endregion
    }
}
