/*
 * Emits caller-supplied SQL text unchanged, apart from trailing whitespace and indentation, and
 * adds no delimiter.
 */
using System;

namespace LANNENEX.MySQL.Statements
{
    public class RawStatement : Statement
    {
        public string Statement;

        public RawStatement(MySQL mySQL, string stmt) : base(mySQL)
        {
            this.Statement = stmt;
        }

        public override string ToString(string idnt)
        {
            var stmt = Statement.TrimEnd();
            // Empty or all-whitespace text yields an empty string with no newline.
            if("".Equals(stmt)) return stmt;
            // Adding the indent after each embedded newline indents every line of a multi-line
            // statement, not only the first.
            return idnt + stmt.Replace(MySQL.NewLine, MySQL.NewLine + idnt) + MySQL.NewLine;
        }
    }
}
