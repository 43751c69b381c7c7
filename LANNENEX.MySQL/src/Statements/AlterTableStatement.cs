/*
 * Builds an ALTER [IGNORE] TABLE statement from a table name and a list of alteration
 * specifications. The specifications render themselves, are joined with the configured comma, and
 * the result ends with the delimiter and a line break.
 */
using System.Collections.Generic;
using System.Linq;

namespace LANNENEX.MySQL.Statements
{
    public class AlterTableStatement : Statement
    {
        public Expressions.IdentifierExpression Name;
        public bool Ignore = false;
        /// <summary>
        /// May be empty, in which case nothing follows the table name except a space and the
        /// delimiter.
        /// </summary>
        public List<AlterSpecification> Specificiation = new List<AlterSpecification>();

        public AlterTableStatement(MySQL mySQL, Expressions.IdentifierExpression name) : this(mySQL, name, null) { }
        public AlterTableStatement(MySQL mySQL, string name) : this(mySQL, name == null ? null : new Expressions.IdentifierExpression(mySQL, name), null) { }
        public AlterTableStatement(MySQL mySQL, Expressions.IdentifierExpression name, AlterSpecification specification)
            : base(mySQL)
        {
            Name = name;
            // A null specification is not added, so the list starts out empty.
            if (specification != null)
                Specificiation.Add(specification);
        }
        public AlterTableStatement(MySQL mySQL, string name, AlterSpecification specification) : this(mySQL, name == null ? null : new Expressions.IdentifierExpression(mySQL, name), specification) { }

        public override string ToString(string idnt)
        {
            List<string> cols = new List<string>();
            foreach (var c in Specificiation)
                cols.Add(c.ToString(idnt));

            // Name must be set, because its ToString is called with no null check.
            return idnt + "ALTER" + (Ignore ? " IGNORE" : "") + " TABLE " + Name.ToString(idnt) + " " + string.Join(MySQL.Comma, cols.ToArray()) + MySQL.Delimiter + MySQL.NewLine;
        }
    }
}
