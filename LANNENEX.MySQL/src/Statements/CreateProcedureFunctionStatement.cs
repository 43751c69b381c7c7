/*
 * Builds a CREATE statement for a stored routine, with a parameter list and a BEGIN...END body.
 * Body statements render themselves one indent level deeper and bring their own line endings. The
 * routine kind is plain text that goes straight after CREATE.
 */
using System.Collections.Generic;

namespace LANNENEX.MySQL.Statements
{
    public class CreateProcedureFunctionStatement : Statement
    {
        /// <summary>
        /// Written unchanged after CREATE, so it must be the SQL keyword, for example PROCEDURE.
        /// </summary>
        public string What;
        public Expressions.IdentifierExpression Name;
        public List<Parameter> Parameters = new List<Parameter>();
        public List<Statement> Statements = new List<Statement>();

        public CreateProcedureFunctionStatement(MySQL mySQL, string what, Expressions.IdentifierExpression name) : base(mySQL) { What = what; Name = name; }
        public CreateProcedureFunctionStatement(MySQL mySQL, string what, string name) : this(mySQL, what, name == null ? null : new Expressions.IdentifierExpression(mySQL, name)) { }

        public override string ToString(string idnt)
        {
            string str = idnt + "CREATE " + What + " " + Name.ToString(idnt) + "(" + JoinItems(Parameters) + ")" + MySQL.NewLine;
            str += idnt + "BEGIN" + MySQL.NewLine;
            // Each body statement is expected to write its own indent, delimiter and line break,
            // because nothing is added between them here.
            foreach (var s in Statements)
                str += s.ToString(idnt + MySQL.Indentation);
            // The delimiter after END closes the CREATE statement itself.
            str += idnt + "END" + MySQL.Delimiter + MySQL.NewLine;
            return str;
        }
    }
}
