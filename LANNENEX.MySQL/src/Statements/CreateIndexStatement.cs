/*
 * Builds a CREATE [UNIQUE] INDEX statement that names an index, a table and a column list. Both
 * names are wrapped as identifiers when the statement is constructed, and the output is one line
 * ending with the delimiter and a line break.
 */
using System.Collections.Generic;
using System.Linq;

namespace LANNENEX.MySQL.Statements
{
    public class CreateIndexStatement : Statement
    {
        public bool Unique;
        public Expressions.IdentifierExpression IndexName;
        public Expressions.IdentifierExpression TableName;
        public List<Expressions.IdentifierExpression> ColumnNames = new List<Expressions.IdentifierExpression>();

        public CreateIndexStatement(MySQL mySQL, bool unique, string indexName, string tableName, List<Expressions.IdentifierExpression> columnNames)
            : base(mySQL)
        {
            Unique = unique;
            IndexName = new Expressions.IdentifierExpression(MySQL, indexName);
            TableName = new Expressions.IdentifierExpression(MySQL, tableName);
            // Replaces the default empty list with the caller's list object, so later changes made
            // through either reference show up in the output. A null list makes ToString throw.
            ColumnNames = columnNames;
        }

        public override string ToString(string idnt)
        {
            string str = string.Empty;
            // For example, unique index ix on t over columns a and b renders as CREATE UNIQUE
            // INDEX ix ON t (a, b) followed by the delimiter.
            str += idnt + "CREATE" + (Unique ? " UNIQUE" : "") + " INDEX " + IndexName.ToString(idnt) + " ON " + TableName.ToString(idnt);
            var cols = new List<string>();
            foreach (var c in ColumnNames)
                cols.Add(c.ToString(idnt));
            str += " (" + string.Join(MySQL.Comma, cols.ToArray()) + ")" + MySQL.Delimiter + MySQL.NewLine;
            return str;
        }
    }
}
