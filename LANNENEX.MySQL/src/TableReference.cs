/*
 * Renders a table name with an optional alias for use in FROM and UPDATE clauses. The overloaded
 * constructors accept strings or IdentifierExpressions and all chain to the one that sets both
 * fields. A null alias string becomes a null As. JoinTable and SubQueryReference derive from it
 * and override ToString.
 */
using System;
using LANNENEX.MySQL.Expressions;
using LANNENEX.MySQL.TableReferences;

namespace LANNENEX.MySQL
{
    public class TableReference : MySQLElement
    {
        public IdentifierExpression TableName;
        public IdentifierExpression As = null;

        /// <summary>
        /// Leaves both fields unset; subclasses use it and then render their own text.
        /// </summary>
        public TableReference(MySQL mySQL) : base(mySQL) { }

        public TableReference(MySQL mySQL, string tblName) : this(mySQL, new IdentifierExpression(mySQL, tblName)) { }

        public TableReference(MySQL mySQL, IdentifierExpression tblName) : this(mySQL, tblName, (IdentifierExpression)null) { }

        public TableReference(MySQL mySQL, IdentifierExpression tblName, String asName) : this(mySQL, tblName, asName == null ? null : new IdentifierExpression(mySQL, asName)) { }

        public TableReference(MySQL mySQL, IdentifierExpression tblName, IdentifierExpression asName)
            : this(mySQL)
        {
            TableName = tblName;
            As = asName;
        }

        public TableReference(MySQL mySQL, String tblName, String asName) : this(mySQL, new IdentifierExpression(mySQL, tblName), asName == null ? null : new IdentifierExpression(mySQL, asName)) { }

        public override string ToString(string idnt)
        {
            string str = TableName.ToString();
            // The alias follows after a single space with no AS keyword, e.g. "users u".
            if (As != null) str += " " + As.ToString(idnt);

            return str;
        }
    }
}
