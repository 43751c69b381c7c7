/*
 * Builds the text of a MySQL SELECT statement from public fields that callers fill in directly or
 * through the constructors and AddSelectAs. ToString writes the modifier flags first, then the
 * selected expressions with optional aliases, then INTO, then FROM and the clauses that depend on
 * it. Child expressions, table references and group items render themselves and are combined here.
 * AlwaysBracket makes the whole statement come out in parentheses and stops the inherited Bracket
 * from adding a second pair.
 */
using System.Collections.Generic;

namespace LANNENEX.MySQL.Expressions
{
    public class SelectExpression : Expression
    {
        // SELECT
        //    [ALL | DISTINCT | DISTINCTROW ]
        //      [HIGH_PRIORITY]
        //      [STRAIGHT_JOIN]
        //      [SQL_SMALL_RESULT] [SQL_BIG_RESULT] [SQL_BUFFER_RESULT]
        //      [SQL_CACHE | SQL_NO_CACHE] [SQL_CALC_FOUND_ROWS]
        //    select_expr [, select_expr ...]
        //    [FROM table_references
        //    [WHERE where_condition]
        //    [GROUP BY {col_name | expr | position}
        //      [ASC | DESC], ... [WITH ROLLUP]]
        //    [HAVING where_condition]
        //    [ORDER BY {col_name | expr | position}
        //      [ASC | DESC], ...]
        //    [LIMIT {[offset,] row_count | row_count OFFSET offset}
        //      | [OFFSET offset] ROWS FETCH FIRST [row_count] ROWS ONLY]
        //    [PROCEDURE procedure_name(argument_list)]
        //    [INTO OUTFILE 'file_name' [CHARACTER SET charset_name] export_options
        //      | INTO DUMPFILE 'file_name'
        //      | INTO var_name [, var_name]]
        //    [FOR UPDATE | LOCK IN SHARE MODE]]

        public List<Expression> SelectionExpressions = new List<Expression>();
        /// <summary>
        /// Aliases that run parallel to SelectionExpressions by index. A null entry means that item
        /// has no alias.
        /// </summary>
        public List<IdentifierExpression> As = new List<IdentifierExpression>();
        public List<IdentifierExpression> Into = new List<IdentifierExpression>();
        public List<TableReference> TableReferences = new List<TableReference>();
        public List<GroupBy> GroupBy = new List<GroupBy>();
        /// <summary>
        /// Written by its enum name right after SELECT when it is set.
        /// </summary>
        public DistinctEnum? Distinct;
        public bool HighPriority;
        public bool StraightJoin;
        public bool SQLSmallResult;
        public bool SQLBigResult;
        public bool SQLBufferResult;
        /// <summary>
        /// Three states: null writes nothing, true writes SQL_CACHE and false writes SQL_NO_CACHE.
        /// </summary>
        public bool? SQLCache;
        public bool SQLCalcFoundRows;
        public Expression WhereCondition;
        public bool WithRollup = false;
        /// <summary>
        /// Offset and Limit are written only when at least one of them is above zero, so zero means
        /// no LIMIT clause.
        /// </summary>
        public int Offset = 0;
        public int Limit = 0;
        /// <summary>
        /// When true, ToString wraps its own output in parentheses and Bracket passes text through
        /// unchanged, so a subquery gets exactly one pair.
        /// </summary>
        public bool AlwaysBracket = false;

        /// <summary>
        /// An empty query; items, tables and the condition are added later through the public
        /// fields.
        /// </summary>
        public SelectExpression(MySQL mySQL) : this(mySQL, null, (TableReference)null, null) { }

        /// <summary>
        /// Each argument is optional. A null argument leaves its list empty or its field unset.
        /// </summary>
        public SelectExpression(MySQL mySQL, Expression select, TableReference table, Expression whereCond) : base(mySQL)
        {
            if (select != null)
                SelectionExpressions.Add(select);
            if (table != null)
                TableReferences.Add(table);
            if (whereCond != null)
                WhereCondition = whereCond;
        }
        /// <summary>
        /// A null table name gives no table reference, so the statement has no FROM clause.
        /// </summary>
        public SelectExpression(MySQL mySQL, Expression select, string tableName, Expression whereCond) : this(mySQL, select, tableName == null ? null : new TableReference(mySQL, tableName), whereCond) { }

        /// <summary>
        /// Adds to both lists together so that alias indexes keep matching their expressions. A
        /// null alias stands for an unaliased item.
        /// </summary>
        public void AddSelectAs(Expression select, IdentifierExpression asName) { SelectionExpressions.Add(select); As.Add(asName); }
        public void AddSelectAs(Expression select, string asName) { AddSelectAs(select, asName == null ? null : new IdentifierExpression(MySQL, asName)); }

        /// <summary>
        /// ToString already adds the parentheses when AlwaysBracket is set, so this skips the extra
        /// wrapping the base class would add.
        /// </summary>
        public override string Bracket(string str)
        {
            return AlwaysBracket ? str : base.Bracket(str);
        }
        public override string ToString(string idnt)
        {
            string combined = "SELECT";

            if (Distinct != null) combined += " " + Distinct.Value.ToString();
            if (HighPriority) combined += " HIGH_PRIORITY";
            if (StraightJoin) combined += " STRAIGHT_JOIN";
            if (SQLSmallResult) combined += " SQL_SMALL_RESULT";
            if (SQLBigResult) combined += " SQL_BIG_RESULT";
            if (SQLBufferResult) combined += " SQL_BUFFER_RESULT";
            if (SQLCache != null) combined += " " + (SQLCache.Value ? "SQL_CACHE" : "SQL_NO_CACHE");
            if (SQLCalcFoundRows) combined += " SQL_CALC_FOUND_ROWS";

            var selmap = new List<string>();
            // Aliases are used only when As has exactly as many entries as SelectionExpressions.
            // For example, two expressions with aliases [x, null] give "a AS x, b". If one
            // expression was added through SelectionExpressions directly, the counts differ and
            // every alias is dropped.
            for (int i = 0; i < SelectionExpressions.Count; i++)
                selmap.Add(As.Count == SelectionExpressions.Count && As[i] != null ? SelectionExpressions[i].ToString(idnt) + " AS " + As[i] : SelectionExpressions[i].ToString(idnt));
            combined += " " + JoinItems(selmap);

            // INTO comes before FROM here, and it is written even when there are no table
            // references.
            if (Into.Count > 0)
                combined += " INTO " + JoinItems(Into);

            // WHERE, GROUP BY and LIMIT are written only inside this branch, so they are dropped
            // whenever TableReferences is empty.
            if (TableReferences.Count > 0)
            {
                combined += " FROM " + JoinItems(TableReferences);

                if (WhereCondition != null)
                    combined += " WHERE " + WhereCondition.ToString(idnt);

                if (GroupBy.Count > 0)
                {
                    combined += " GROUP BY " + JoinItems(GroupBy);
                    // WITH ROLLUP is appended only after a GROUP BY list, so setting it with no
                    // group items has no effect.
                    if (WithRollup)
                        combined += " WITH ROLLUP";
                }

                // For example, Offset 10 and Limit 5 with the default comma give " LIMIT 10, 5",
                // and Offset 0 with Limit 5 gives " LIMIT 5". Offset 10 with Limit 0 gives " LIMIT
                // 10, 0".
                if (Offset > 0 || Limit > 0)
                {
                    combined += " LIMIT";
                    if (Offset > 0)
                        combined += " " + Offset + MySQL.Comma;
                    combined += " " + Limit;
                }
            }

            return AlwaysBracket ? "(" + combined + ")" : combined;
        }
    }
}
