/*
 * Builds DROP PROCEDURE or DROP FUNCTION statements, with an optional IF EXISTS. The nested Drop
 * enum value is written directly as the keyword. DropProcedureStatement is a shortcut that fixes
 * the kind to PROCEDURE. Constructors that take strings wrap the name as an identifier and keep
 * null as null.
 */
using LANNENEX.MySQL.Expressions;

namespace LANNENEX.MySQL.Statements
{
    public class DropProcedureOrFunctionStatement : Statement
    {
        /// <summary>
        /// The member names double as the SQL keywords written after DROP.
        /// </summary>
        public enum Drop { PROCEDURE, FUNCTION }

        public Drop WhatToDrop;
        public bool IfExists = false;
        public IdentifierExpression Name;

        /// <summary>
        /// Leaves Name unset. It has to be assigned before ToString, which calls it without
        /// checking for null.
        /// </summary>
        public DropProcedureOrFunctionStatement(MySQL mySQL, Drop what) : base(mySQL) { WhatToDrop = what; }
        public DropProcedureOrFunctionStatement(MySQL mySQL, Drop what, IdentifierExpression name) : this(mySQL, what) { Name = name; }
        public DropProcedureOrFunctionStatement(MySQL mySQL, Drop what, string name) : this(mySQL, what, name == null ? null : new IdentifierExpression(mySQL, name)) { }
        public DropProcedureOrFunctionStatement(MySQL mySQL, Drop what, bool ifexists, IdentifierExpression name) : this(mySQL, what, name) { IfExists = ifexists; }
        public DropProcedureOrFunctionStatement(MySQL mySQL, Drop what, bool ifexists, string name) : this(mySQL, what, ifexists, name == null ? null : new IdentifierExpression(mySQL, name)) { }

        public override string ToString(string idnt)
        {
            // The enum value turns into its name here, for example DROP PROCEDURE IF EXISTS p
            // followed by the delimiter.
            string str = idnt + "DROP " + WhatToDrop;
            if (IfExists)
                str += " IF EXISTS";
            str += " " + Name.ToString(idnt) + MySQL.Delimiter + MySQL.NewLine;
            return str;
        }
    }

    /// <summary>
    /// Takes only the IF EXISTS flag and the name, and always drops a procedure.
    /// </summary>
    public class DropProcedureStatement : DropProcedureOrFunctionStatement
    {
        public DropProcedureStatement(MySQL mySQL, bool ifexists, string name) : this(mySQL, ifexists, name == null ? null : new IdentifierExpression(mySQL, name)) { }
        public DropProcedureStatement(MySQL mySQL, bool ifexists, IdentifierExpression name) : base(mySQL, Drop.PROCEDURE, ifexists, name) { }
    }
}
