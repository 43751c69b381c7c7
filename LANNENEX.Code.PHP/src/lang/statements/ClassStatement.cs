/*
 * Models a PHP class declaration as public lists of constants, variables and functions, and prints
 * it as text. The AddVariable helpers append to the variable list and return the same object for
 * chaining. ToString writes the header, then places the members in a fresh code block in a fixed
 * order, so rendering never changes the lists themselves.
 */
using System;
using System.Collections.Generic;
using LANNENEX.Code.PHP.lang.statements.cls;
using LANNENEX.Code.PHP.lang.expressions;
using LANNENEX.Code.PHP.lang;

namespace LANNENEX.Code.PHP.lang.statements
{
    public class ClassStatement : Statement
    {
        public Visibility? ClassVisibility;
        public bool IsAbstract;
        public IdentifierExpression Name;
        public IdentifierExpression Extends;

        public List<ConstStatement> Constants = new List<ConstStatement>();
        public List<ClassVariableStatement> Variables = new List<ClassVariableStatement>();
        public List<FunctionStatement> Functions = new List<FunctionStatement>();

        public ClassStatement(PHP5 php, Visibility? visibility, bool isAbstract, IdentifierExpression name)
            : base(php)
        {
            ClassVisibility = visibility;
            IsAbstract = isAbstract;
            Name = name;
        }

        public ClassStatement AddVariable(ClassVariableStatement var)
        {
            Variables.Add(var);
            return this;
        }
        public ClassStatement AddVariable(Modifier modifier, VariableExpression name, Expression def)
        {
            Variables.Add(ClsVar(modifier, name, def));
            return this;
        }
        /// <summary>
        /// Shortcut for a public variable with no default value.
        /// </summary>
        public ClassStatement AddVariable(string var)
        {
            AddVariable(Mod(Visibility.PUBLIC), Var(var), null);
            return this;
        }
        public override string ToString(string indentation)
        {
            string sttm = indentation;
            // The visibility enum name is lower-cased, so PUBLIC prints as public; a null
            // visibility prints nothing.
            if (ClassVisibility.HasValue)
                sttm+= ClassVisibility.Value.ToString().ToLower() + " ";

            if (IsAbstract)
                sttm += "abstract ";

            sttm += "class ";
            sttm += Name.ToString();

            if (Extends != null)
                sttm += " extends " + Extends.ToString();

            // A new block is built on every call, so rendering more than once does not add members
            // twice; constants come first, then variables, then functions, whatever order they
            // were added in.
            CodeBlock cb = Block();
            
            foreach (Statement sta in Constants)
                cb.Add(sta);
            foreach (Statement sta in Variables)
                cb.Add(sta);
            foreach (Statement sta in Functions)
                cb.Add(sta);

            sttm += cb.ToString(indentation, true);

            // Makes the declaration end with NewLine without doubling one the block already wrote.
            if (!sttm.EndsWith(this.NewLine))
                sttm += NewLine;

            return sttm;
        }
    }
}
