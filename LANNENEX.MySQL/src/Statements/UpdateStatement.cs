/*
 * Builds the text of a MySQL UPDATE statement. Its parts are the optional LOW_PRIORITY and IGNORE
 * flags, a table reference, a list of assignment expressions and an optional WHERE condition.
 * ToString renders them in that fixed order and ends the result with the delimiter and a newline.
 */
using System.Collections.Generic;

namespace LANNENEX.MySQL.Statements
{
    /// <summary>
    /// UPDATE [LOW_PRIORITY] [IGNORE] table_reference
    ///    SET col_name1={expr1|DEFAULT} [, col_name2={expr2|DEFAULT}] ...
    ///    [WHERE where_condition]
    ///    [ORDER BY ...]
    ///    [LIMIT row_count]
    /// </summary>
    public class UpdateStatement : Statement
    {
        public bool LowPriority = false;
        public bool Ignore = false;
        public TableReference TableReference;
        /// <summary>
        /// Each entry is rendered whole as one assignment, for example col = 1, and the entries are
        /// joined in list order.
        /// </summary>
        public List<Expression> SetExpressions = new List<Expression>();
        public Expression WhereCondition = null;

        public UpdateStatement(MySQL mySQL, TableReference tableRef, params Expression[] setExpressions)
            : base(mySQL)
        {
            this.TableReference = tableRef;

            foreach (var expr in setExpressions) this.SetExpressions.Add(expr);
        }

        public override string ToString(string idnt)
        {
            string str = idnt + "UPDATE";
            if (LowPriority) str += " LOW_PRIORITY";
            if (Ignore) str += " IGNORE";

            str += " " + TableReference.ToString(idnt);

            var setExprs = new List<string>();
            foreach (var expr in SetExpressions)
                setExprs.Add(expr.ToString(idnt));
            // With no assignments the SET clause is left out entirely, not written as an empty
            // SET.
            if (setExprs.Count > 0)
                str += " SET " + JoinItems(setExprs);

            if (WhereCondition != null)
                str += " WHERE " + WhereCondition.Bracket(WhereCondition.ToString(idnt));

            return str + MySQL.Delimiter + MySQL.NewLine;
        }
    }
}
