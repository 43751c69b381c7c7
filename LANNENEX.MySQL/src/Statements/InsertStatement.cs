/*
 * Builds the text of a MySQL INSERT statement. Column names and row values are kept in a DataTable
 * whose columns are all typed object. ToString puts together the priority and IGNORE keywords, the
 * table, and the column list taken from the DataTable's columns. It then adds either a VALUES list
 * built from the rows or, when SelectExpression is set, the rendered SELECT instead of any rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using LANNENEX.MySQL.Expressions;

namespace LANNENEX.MySQL.Statements
{
    /// <summary>
    /// INSERT [LOW_PRIORITY | DELAYED | HIGH_PRIORITY] [IGNORE]
    /// [INTO] tbl_name [(col_name,...)]
    /// { VALUES | VALUE } ({expr | DEFAULT},...),(...),...
    /// [ ON DUPLICATE KEY UPDATE col_name=expr, ... ]
    /// 
    /// Or
    /// 
    /// INSERT [LOW_PRIORITY | HIGH_PRIORITY] [IGNORE]
    /// [INTO] tbl_name
    /// SET col_name={expr | DEFAULT}, ...
    /// [ ON DUPLICATE KEY UPDATE col_name=expr, ... ]
    /// 
    /// Or
    /// 
    /// INSERT [LOW_PRIORITY | HIGH_PRIORITY] [IGNORE]
    /// [INTO] tbl_name [(col_name,...)]
    /// SELECT ...
    /// [ ON DUPLICATE KEY UPDATE col_name=expr, ... ]
    /// </summary>
    public class InsertStatement : Statement
    {
        /// <summary>
        /// When left null, no priority keyword is emitted; otherwise the enum member's name, such
        /// as LOW_PRIORITY, is written as it stands.
        /// </summary>
        public InsertPriorityEnum? Priority = null;
        public bool Ignore = false;

        public IdentifierExpression TableName;

        public SelectExpression SelectExpression;

        /// <summary>
        /// Holds the column list and the rows; the order of its columns sets the order of the names
        /// and of the values in each tuple.
        /// </summary>
        public System.Data.DataTable DataTable = new DataTable();

        public InsertStatement(MySQL mySQL, IdentifierExpression tableName)
            : base(mySQL)
        {
            this.TableName = tableName;
        }

        public InsertStatement(MySQL mySQL, string tableName)
            : this(mySQL, tableName == null ? null : new IdentifierExpression(mySQL, tableName)) { }

        /// <summary>
        /// Each name becomes an object-typed column, so any value type can be stored; a column
        /// added after rows exist leaves those rows with DBNull, which renders as NULL.
        /// </summary>
        public void AddColumns(params string[] colNames)
        {
            foreach (var colName in colNames) DataTable.Columns.Add(new DataColumn(colName, typeof(object)));
        }


        /// <summary>
        /// Values are matched to columns by position: extra values are ignored, and fewer values
        /// than columns makes the indexing throw.
        /// </summary>
        public void AddRow(params object[] values)
        {
            var row = DataTable.NewRow();
            for (int i = 0; i < DataTable.Columns.Count; i++) row[i] = values[i];
            DataTable.Rows.Add(row);
        }


        public override string ToString(string idnt)
        {
            string str = idnt + "INSERT";
            if (Priority.HasValue) str += " " + Priority.ToString();
            if (Ignore) str += " IGNORE";

            var colNames = new List<IdentifierExpression>();
            foreach (var dataColumn in DataTable.Columns)
            {
                var col = (DataColumn)dataColumn;
                colNames.Add(new IdentifierExpression(MySQL, col.ColumnName));
            }

            str += " INTO " + TableName.ToString(idnt) + "(" + JoinItems(colNames) + ")";
            if (SelectExpression == null)
            {
                str += " VALUES";

                var rowStrs = new List<string>();
                foreach (DataRow dataRow in DataTable.Rows)
                {
                    var valStrs = new List<string>();
                    foreach (var dataColumn in DataTable.Columns)
                    {
                        DataColumn col = (DataColumn)dataColumn;
                        var val = dataRow[col];
                        if (val == null || val == DBNull.Value) valStrs.Add("NULL");
                        else if (val.GetType().IsSubclassOf(typeof(Expression))) valStrs.Add(((Expression)val).ToString(idnt));
                        else if (val.GetType().Equals(typeof(int)) || val.GetType().Equals(typeof(long)) || val.GetType().Equals(typeof(float)) || val.GetType().Equals(typeof(double))) valStrs.Add(new AtomExpression(MySQL, (val is float || val is double) ? ((IFormattable)val).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(val, CultureInfo.InvariantCulture)).ToString(idnt));
                        else if (val is bool) valStrs.Add(new AtomExpression(MySQL, (bool)val ? "TRUE" : "FALSE").ToString(idnt));
                        else valStrs.Add(new StringLiteralExpression(MySQL, val.ToString()).ToString(idnt));
                    }
                    rowStrs.Add("(" + JoinItems(valStrs) + ")");
                }

                str += " " + JoinItems(rowStrs);
            }
            else
            {
                // With a SELECT set, the DataTable's rows are not rendered; only its columns
                // supply the column list.
                str += " " + SelectExpression.ToString(idnt);
            }

            return str + MySQL.Delimiter + MySQL.NewLine;
        }
    }
}
