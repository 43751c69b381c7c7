/*
 * Renders one branch of an IF block: a header keyword with an optional condition, then a
 * BEGIN...END body. The body markers are one indent level deeper and the statements two levels
 * deeper. IfStatement reuses it for the opening IF branch by passing the header text, and plain
 * instances serve as its ELSEIF and ELSE parts.
 */
using System.Collections.Generic;
using LANNENEX.MySQL.Expressions;

namespace LANNENEX.MySQL.Statements.FlowControl
{
    public class ElseIfSubstatement : Statement
    {
        /// <summary>
        /// Header text that is used in place of the chosen keyword. IfStatement sets it to "IF".
        /// </summary>
        public string IfSelect;
        public Expression Conditional;
        public List<Statement> Statements = new List<Statement>();

        public ElseIfSubstatement(MySQL mySQL, string select) : base(mySQL) { IfSelect = select; }
        public ElseIfSubstatement(MySQL mySQL) : this(mySQL, (string)null) { }
        public ElseIfSubstatement(MySQL mySQL, string select, Expression conditional) : this(mySQL, select) { Conditional = conditional; }
        public ElseIfSubstatement(MySQL mySQL, Expression conditional) : this(mySQL, (string)null, conditional) { }

        public override string ToString(string idnt)
        {
            // When IfSelect is null, the header is ELSE without a condition and ELSEIF with one.
            // For example, a condition x > 1 gives ELSEIF followed by the bracketed condition and
            // THEN.
            string str = idnt + (IfSelect == null ? (Conditional == null ? "ELSE" : "ELSEIF") : IfSelect);
            if (Conditional != null)
                str += " " + Conditional.Bracket(Conditional.ToString(idnt)) + " THEN" + MySQL.NewLine;
            string blockidnt = idnt + MySQL.Indentation;
            str += blockidnt + "BEGIN" + MySQL.NewLine;
            string stateidnt = blockidnt + MySQL.Indentation;
            foreach (var s in Statements)
                str += s.ToString(stateidnt);

            // Closes this branch's body with END and the delimiter. IfStatement then adds the END
            // IF line.
            str += blockidnt + "END" + MySQL.Delimiter + MySQL.NewLine;
            return str;
        }
    }
}
