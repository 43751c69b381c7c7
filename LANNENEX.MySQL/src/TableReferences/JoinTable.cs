/*
 * Renders a join between two table references for FROM clauses. The from and to sides render
 * themselves recursively, so joins can nest.
 */
using System.Collections.Generic;
using System.Linq;

namespace LANNENEX.MySQL.TableReferences
{
    /// <summary>
    /// Join clause for FROM statements.
    /// </summary>
    public class JoinTable : TableReference
    {
        public TableReference JoinFrom;
        /// <summary>
        /// Null leaves the keyword out; true writes CROSS and false writes INNER.
        /// </summary>
        public bool? Cross;
        /// <summary>
        /// Null leaves the keyword out; true writes RIGHT and false writes LEFT.
        /// </summary>
        public bool? Right;
        public bool Natural;
        public bool Outer;
        public TableReference JoinTo;
        public List<string> JoinUsing = new List<string>();
        public Expression JoinOn;

        public bool Straight = false;

        public JoinTable(MySQL mySQL) : base(mySQL) { }
        public JoinTable(MySQL mySQL, TableReference from, TableReference to)
            : this(mySQL)
        {
            JoinFrom = from;
            JoinTo = to;
        }

        public override string ToString(string idnt)
        {
            string str = JoinFrom.ToString(idnt);
            // Keywords come in a fixed order: NATURAL, CROSS/INNER, RIGHT/LEFT, OUTER, then JOIN.
            // For example, Right=false with Outer=true gives "a LEFT OUTER JOIN b".
            if (Natural)
                str += " NATURAL";

            if (Cross != null)
                str += " " + (Cross.Value ? "CROSS" : "INNER");
            if (Right != null)
                str += " " + (Right.Value ? "RIGHT" : "LEFT");

            if (Outer)
                str += " OUTER";

            str += " " + (Straight ? "STRAIGHT_JOIN" : "JOIN");

            str += " " + JoinTo.ToString(idnt);
            // An ON condition takes precedence over USING; with neither set, no join condition is
            // written.
            if (JoinOn == null)
            {
                if (JoinUsing.Count > 0)
                    str += " USING (" + string.Join(MySQL.Comma, JoinUsing.ToArray()) + ")";
            }
            else
            {
                str += " ON " + JoinOn.Bracket(JoinOn.ToString(idnt));
            }

            return str;
        }
    }
}
