/*
 * Builds DROP TABLE and DROP VIEW statements from a keyword string and a list of raw names. The
 * names are wrapped as identifiers only when the statement is rendered. Two subclasses fix the
 * keyword to TABLE or VIEW. Unlike the other statements here, the output does not start with the
 * indent argument.
 */
using System.Collections.Generic;
using System.Linq;
using LANNENEX.MySQL.Expressions;

namespace LANNENEX.MySQL.Statements
{
    public class DropTableViewStatement : Statement
    {
        public bool IsTemporary = false;
        /// <summary>
        /// Written unchanged after DROP, and after TEMPORARY when that is set.
        /// </summary>
        public string DropWhat;
        public bool IfExist = false;
        /// <summary>
        /// Plain strings, wrapped into identifier expressions each time ToString runs.
        /// </summary>
        public List<string> TableNames = new List<string>();
        public ReferenceOptionEnum? ReferenceOption;

        /// <summary>
        /// Starts the list with one name, even when that name is null.
        /// </summary>
        public DropTableViewStatement(MySQL mySQL, string dropWhat, string tableName) : base(mySQL) { DropWhat = dropWhat; TableNames.Add(tableName); }

        public override string ToString(string idnt)
        {
            string sql = "DROP";
            if (IsTemporary) sql += " TEMPORARY";
            sql += " " + DropWhat;
            if (IfExist) sql += " IF EXISTS";
            // With an empty list, no names follow the keyword.
            if (TableNames.Count > 0)
            {
                var names = new List<string>();
                foreach (var n in TableNames)
                    names.Add(new IdentifierExpression(MySQL, n).ToString());
                sql += " " + string.Join(MySQL.Comma, names.ToArray());
            }
            if (ReferenceOption != null)
                sql += " " + ReferenceOption.Value.ToString();
            return sql + MySQL.Delimiter + MySQL.NewLine;
        }
    }

    public class DropTableStatement : DropTableViewStatement
    {
        public DropTableStatement(MySQL mySQL, string tableName) : base(mySQL, "TABLE", tableName) { }
    }

    public class DropViewStatement : DropTableViewStatement
    {
        public DropViewStatement(MySQL mySQL, string viewName) : base(mySQL, "VIEW", viewName) { }
        /// <summary>
        /// The IF EXISTS flag can also be set directly through IfExist after construction.
        /// </summary>
        public DropViewStatement(MySQL mySQL, string viewName, bool ifExists) : this(mySQL, viewName) { IfExist = ifExists; }
    }
}
