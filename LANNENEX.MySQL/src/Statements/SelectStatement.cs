/*
 * Wraps a SelectExpression as a standalone statement, adding indent, the MySQL delimiter and a
 * newline.
 */
using LANNENEX.MySQL.Expressions;

namespace LANNENEX.MySQL.Statements
{
    public class SelectStatement : Statement
    {
        public SelectExpression SelectExpression;

        public SelectStatement(MySQL mySQL, SelectExpression expr) : base(mySQL)
        {
            SelectExpression = expr;
        }

        public override string ToString(string idnt)
        {
            return idnt + SelectExpression.ToString(idnt) + MySQL.Delimiter + MySQL.NewLine;
        }
    }
}
