/*
 * An IF statement for routine bodies. It renders the opening IF branch through the base class,
 * then each else part at the same indent, then END IF with the delimiter.
 */
using System.Collections.Generic;
using LANNENEX.MySQL.Expressions;

namespace LANNENEX.MySQL.Statements.FlowControl
{
    public class IfStatement : ElseIfSubstatement
    {
        /// <summary>
        /// Rendered in list order, so any ELSE part should come after the ELSEIF parts.
        /// </summary>
        public List<ElseIfSubstatement> ElseParts = new List<ElseIfSubstatement>();

        public IfStatement(MySQL mySQL, Expression expr) : base(mySQL, "IF", expr) { }

        public override string ToString(string idnt)
        {
            string str = base.ToString(idnt);
            foreach (var elseif in ElseParts)
                str += elseif.ToString(idnt);
            // Added once after every branch has been written, at the outer indent.
            str += idnt + "END IF" + MySQL.Delimiter + MySQL.NewLine;
            return str;
        }
    }
}
