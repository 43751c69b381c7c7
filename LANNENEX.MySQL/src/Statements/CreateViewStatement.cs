/*
 * Builds a CREATE VIEW statement: optional OR REPLACE, an ALGORITHM, an SQL SECURITY mode, the
 * view name, an optional column list, and AS followed by a select expression. Four constructors
 * accept the view name and column names either as strings or as identifier expressions, and string
 * column names go through Convert. Settings are stored in public fields, and ToString writes them
 * in a fixed order, ending with the delimiter and a line break.
 */
using System;
using System.Collections.Generic;

namespace LANNENEX.MySQL.Statements
{
    public class CreateViewStatement : Statement
    {
        public bool OrReplace = false;
        public ViewAlgorithmEnum? Algorithm;
        /// <summary>
        /// Starts as INVOKER, so SQL SECURITY INVOKER is written unless a caller sets this to
        /// another value or to null.
        /// </summary>
        public SQLSecurityEnum? SQLSecurity = SQLSecurityEnum.INVOKER;
        public Expressions.IdentifierExpression ViewName;
        public List<Expressions.IdentifierExpression> Columns = new List<Expressions.IdentifierExpression>();
        public Expressions.SelectExpression SelectExpression;

        public CreateViewStatement(MySQL mySQL, Expressions.IdentifierExpression viewName, Expressions.SelectExpression select, params Expressions.IdentifierExpression[] columnNames)
            : base(mySQL)
        {
            ViewName = viewName;
            SelectExpression = select;
            // The column names are copied into the list one by one, so the caller's array is not
            // kept.
            foreach (var col in columnNames)
                Columns.Add(col);
        }
        public CreateViewStatement(MySQL mySQL, Expressions.IdentifierExpression viewName, Expressions.SelectExpression select, params string[] columnNames) : this(mySQL, viewName, select, Convert(mySQL, columnNames)) { }
        public CreateViewStatement(MySQL mySQL, string viewName, Expressions.SelectExpression select, params Expressions.IdentifierExpression[] columnNames) : this(mySQL, viewName == null ? null : new Expressions.IdentifierExpression(mySQL, viewName), select, columnNames) { }
        public CreateViewStatement(MySQL mySQL, string viewName, Expressions.SelectExpression select, params string[] columnNames) : this(mySQL, viewName == null ? null : new Expressions.IdentifierExpression(mySQL, viewName), select, Convert(mySQL, columnNames)) { }

        /// <summary>
        /// Gives an array of the same length. Each null name stays null and every other name
        /// becomes an identifier expression.
        /// </summary>
        private static Expressions.IdentifierExpression[] Convert(MySQL mySQL, string[] columnNames)
        {
            var arr = new Expressions.IdentifierExpression[columnNames.Length];
            for (int i = 0; i < columnNames.Length; i++)
                arr[i] = columnNames[i] == null ? null : new Expressions.IdentifierExpression(mySQL, columnNames[i]);
            return arr;
        }

        public override string ToString(string idnt)
        {
            string sql = idnt + "CREATE" + (OrReplace ? " OR REPLACE" : "");
            // Both the algorithm and the security mode are written by their enum names.
            if (Algorithm != null)
                sql += " ALGORITHM = " + Algorithm.Value.ToString();
            if (SQLSecurity != null)
                sql += " SQL SECURITY " + SQLSecurity.Value.ToString();
            // The view name goes through its parameterless ToString, so the indent is not passed
            // to it.
            sql += " VIEW " + ViewName;
            // With no columns, no parentheses are written at all.
            if (Columns.Count > 0)
                sql += " (" + JoinItems(Columns) + ")";
            // SelectExpression must be set. Its ToString adds parentheses only when its
            // AlwaysBracket is true.
            sql += " AS " + SelectExpression.ToString(idnt);
            return sql + MySQL.Delimiter + MySQL.NewLine;
        }
    }
}
