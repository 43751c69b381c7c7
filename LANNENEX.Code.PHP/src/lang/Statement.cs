/*
 * Base class for PHP statements, which render with an indentation prefix supplied by the caller;
 * the parameterless ToString starts with no indentation, and Indent adds one level of the
 * context's Indentation to a given prefix.
 */
using LANNENEX.Code.PHP.lang.expressions;
using LANNENEX.Code.PHP.lang.statements.cls;
using LANNENEX.Code.PHP.lang.statements;
using LANNENEX.Code.PHP.lang.expressions.literals;
using LANNENEX.Code.PHP.lang.statements.control;
using LANNENEX.Code.PHP.lang.statements.Exception;
using LANNENEX.Code.PHP.lang;

namespace LANNENEX.Code.PHP.lang
{
    public abstract class Statement : PHPElement
    {
        public Statement(PHP5 php)
            : base(php)
        {
        }

        public override string ToString()
        {
            return ToString(string.Empty);
        }

        public string Indent(string indent)
        {
            return Indentation + indent;
        }

        public abstract string ToString(string indentation);
    }
}
