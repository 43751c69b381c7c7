/*
 * Builds a foreign key REFERENCES clause: the target table, its column list, an optional MATCH
 * mode and optional ON DELETE and ON UPDATE actions. Constructors that take strings wrap them in
 * identifier expressions, and null strings stay null. ToString writes the parts in a fixed order,
 * and the actions are turned into their SQL keywords.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANNENEX.MySQL
{
    public class ReferenceDefinition : MySQLElement
    {
        public Expressions.IdentifierExpression TableName;
        public List<Expressions.IdentifierExpression> ColumnNames = new List<Expressions.IdentifierExpression>();
        public ReferenceMatchEnum? ReferenceMatch;
        /// <summary>
        /// Each is optional, and a null action leaves its ON clause out.
        /// </summary>
        public ReferenceOptionEnum? OnDelete, OnUpdate;

        public ReferenceDefinition(MySQL mySQL) : base(mySQL) { }
        /// <summary>
        /// Starts the column list with a single column. More columns can be added to ColumnNames
        /// afterwards.
        /// </summary>
        public ReferenceDefinition(MySQL mySQL, Expressions.IdentifierExpression tableName, Expressions.IdentifierExpression columnName) : this(mySQL) { TableName = tableName; ColumnNames.Add(columnName); }
        public ReferenceDefinition(MySQL mySQL, string tableName, Expressions.IdentifierExpression columnName) : this(mySQL, tableName == null ? null : new Expressions.IdentifierExpression(mySQL, tableName), columnName) { }
        public ReferenceDefinition(MySQL mySQL, Expressions.IdentifierExpression tableName, string columnName) : this(mySQL, tableName, columnName == null ? null : new Expressions.IdentifierExpression(mySQL, columnName)) { }
        public ReferenceDefinition(MySQL mySQL, string tableName, string columnName) : this(mySQL, tableName == null ? null : new Expressions.IdentifierExpression(mySQL, tableName), columnName == null ? null : new Expressions.IdentifierExpression(mySQL, columnName)) { }

        /// <summary>
        /// Turns an action into SQL text. NULL becomes SET NULL and NOACTION becomes NO ACTION. Any
        /// other value throws ArgumentOutOfRangeException.
        /// </summary>
        protected string ReferenceOption(ReferenceOptionEnum option)
        {
            switch (option)
            {
                case ReferenceOptionEnum.RESTRICT: return "RESTRICT";
                case ReferenceOptionEnum.CASCADE: return "CASCADE";
                case ReferenceOptionEnum.NULL: return "SET NULL";
                case ReferenceOptionEnum.NOACTION: return "NO ACTION";
                default: throw new ArgumentOutOfRangeException("option");
            }
        }

        public override string ToString(string idnt)
        {
            List<string> cols = new List<string>();
            foreach (var c in ColumnNames)
                cols.Add(c.ToString(idnt));

            // The table name goes through its parameterless ToString, but the columns get the
            // indent. For example: REFERENCES t (a, b) MATCH FULL ON DELETE CASCADE.
            string str = "REFERENCES " + TableName + " (" + string.Join(MySQL.Comma, cols.ToArray()) + ")";
            // The MATCH mode is written by its enum name, not passed through ReferenceOption.
            if (ReferenceMatch != null)
                str += " MATCH " + ReferenceMatch.Value.ToString();
            if (OnDelete != null)
                str += " ON DELETE " + ReferenceOption(OnDelete.Value);
            if (OnUpdate != null)
                str += " ON UPDATE " + ReferenceOption(OnUpdate.Value);
            return str;
        }
    }
}
