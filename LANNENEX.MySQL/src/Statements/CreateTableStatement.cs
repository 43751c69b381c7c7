/*
 * Builds a multi-line CREATE TABLE statement. Column definitions come first, keyed by identifier,
 * then the other create definitions, then the table options. One constructor fills the columns
 * from an LANNENEX.SQL table description, taking the table and column names from MakeName.
 * ToString puts each definition on its own indented line, separates them with the comma and a line
 * break, and closes with the delimiter.
 */
using System.Collections.Generic;
using System.Linq;
using SQL = LANNENEX.SQL;

namespace LANNENEX.MySQL.Statements
{
    public class CreateTableStatement : Statement
    {
        public Expressions.IdentifierExpression TableName;
        public bool Temporary;
        public bool IfNotExists;
        /// <summary>
        /// Keyed by the column identifier, with one definition for each column.
        /// </summary>
        public Dictionary<Expressions.IdentifierExpression, ColumnDefinition> Columns = new Dictionary<Expressions.IdentifierExpression, ColumnDefinition>();
        public List<CreateDefinition> OtherCreateDefinitions = new List<CreateDefinition>();
        public List<TableOption> TableOptions = new List<TableOption>();

        public CreateTableStatement(MySQL mySQL, string tableName, bool temp, bool ifNotExist) : this(mySQL, new Expressions.IdentifierExpression(mySQL, tableName), temp, ifNotExist) { }
        public CreateTableStatement(MySQL mySQL, Expressions.IdentifierExpression tableName, bool temp, bool ifNotExist)
            : base(mySQL) { TableName = tableName; Temporary = temp; IfNotExists = ifNotExist; }
        /// <summary>
        /// Gets the Temporary flag from the settings object's TemporaryTables, and IF NOT EXISTS
        /// stays off.
        /// </summary>
        public CreateTableStatement(MySQL mySQL, string tableName) : this(mySQL, tableName, mySQL.TemporaryTables, false) { }
        public CreateTableStatement(MySQL mySQL, SQL.CSQLTable table)
            : this(mySQL, table.MakeName())
        {
            // Each source column adds one entry. Adding the same key twice makes Dictionary.Add
            // throw.
            foreach (var c in table.Columns)
            {
                ColumnDefinition colm;
                Columns.Add(new Expressions.IdentifierExpression(MySQL, c.MakeName()), colm = new ColumnDefinition(MySQL, c));
            }
        }

        public override string ToString(string idnt)
        {
            string str = string.Empty;
            str = idnt + "CREATE";
            if (Temporary) str += " TEMPORARY";
            str += " TABLE";
            if (IfNotExists) str += " IF NOT EXISTS";

            str += " " + TableName.ToString(idnt);

            string colidnt = idnt + MySQL.Indentation;
            var cols = new List<string>();
            // Each definition line gets the deeper indent, both as a prefix and as the argument
            // passed to the child.
            foreach (var colm in Columns)
                cols.Add(colidnt + colm.Key.ToString(colidnt) + " " + colm.Value.ToString(colidnt));
            foreach (var colm in OtherCreateDefinitions)
                cols.Add(colidnt + colm.ToString(colidnt));

            // For example, with a tab indent and columns a and b: "CREATE TABLE t(", then "\ta
            // type," and "\tb type" on their own lines, then ")" at the outer indent.
            str += "(" + MySQL.NewLine + string.Join(MySQL.Comma + MySQL.NewLine, cols.ToArray()) + MySQL.NewLine + idnt + ")";

            // Options are separated by spaces and written through their parameterless ToString,
            // after the closing parenthesis and before the delimiter.
            foreach (var o in TableOptions)
                str += " " + o.ToString();
            str += MySQL.Delimiter + MySQL.NewLine;

            return str;
        }
    }
}
