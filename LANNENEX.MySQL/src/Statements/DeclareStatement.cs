/*
 * Builds a DECLARE statement for routine bodies: a list of variable names, one data type, and an
 * optional DEFAULT expression. The whole statement goes on one line at the given indent and ends
 * with the delimiter.
 */
using System;
using System.Collections.Generic;
using LANNENEX.MySQL.Expressions;

namespace LANNENEX.MySQL.Statements
{
    public class DeclareStatement : Statement
    {
        public List<IdentifierExpression> VariableNames = new List<IdentifierExpression>();
        public DataType Type;
        public Expression Default;

        /// <summary>
        /// The first name is added even when it is null. More names can be added to VariableNames
        /// so they share the same type.
        /// </summary>
        public DeclareStatement(MySQL mySQL, IdentifierExpression varName, DataType type, Expression defVal) : base(mySQL) { VariableNames.Add(varName); Type = type; Default = defVal; }
        public DeclareStatement(MySQL mySQL, string varName, DataType type, Expression defVal) : this(mySQL, varName == null ? null : new IdentifierExpression(mySQL, varName), type, defVal) { }
        public override string ToString(string idnt)
        {
            // The type is written through its parameterless ToString.
            string sql = idnt + "DECLARE " + JoinItems(VariableNames) + " " + Type.ToString();
            // DEFAULT is added only when a default expression is given.
            if (Default != null)
                sql += " DEFAULT " + Default.ToString(idnt);
            return sql + MySQL.Delimiter + MySQL.NewLine;
        }
    }
}
