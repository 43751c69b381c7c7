/*
 * Renders a PHP name for variables, functions and members. A string-literal name is written as its
 * raw text. Any other expression is wrapped in braces, so VariableExpression turns it into the
 * dynamic form $ followed by {expression}.
 */
using System.Text.RegularExpressions;
using LANNENEX.Code.PHP.lang.expressions.literals;

namespace LANNENEX.Code.PHP.lang.expressions
{
    /// <summary>
    /// 标识符表达式。如变量名，方法名等。
    /// </summary>
    public class IdentifierExpression : Expression
    {
        static readonly Regex ValidIdentifier = new Regex(@"^[a-zA-Z_\x7f-\xff][a-zA-Z0-9_\x7f-\xff]*$", RegexOptions.Compiled);

        public Expression Name;

        public IdentifierExpression(PHP5 php, Expression name)
            : base(php)
        {
            Name = name;
        }

        public override string ToString(bool bracket)
        {
            return ToString();
        }

        public override string ToString()
        {
            // Only StringLiteral names take the raw-text path. Name must not be null, because a
            // null Name reaches Name.ToString() below.
            if (Name != null && typeof(StringLiteral).IsAssignableFrom(Name.GetType()))
            {
                var name = ((StringLiteral)Name).Value;
                if (name != null && ValidIdentifier.IsMatch(name) )
                {
                    return name;
                }
                return name;
            }

            return "{" + Name.ToString() + "}";
        }
    }
}
