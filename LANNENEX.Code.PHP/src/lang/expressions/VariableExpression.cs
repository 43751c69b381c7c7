/*
 * Renders a PHP variable as $ followed by its identifier. A literal name gives $foo, and a
 * computed name gives $ followed by the braced form from IdentifierExpression. Name must not be
 * null.
 */
namespace LANNENEX.Code.PHP.lang.expressions
{
    /// <summary>
    /// 变量表达式。如$foo=1、$arr[1]等
    /// </summary>
    public class VariableExpression : Expression
    {
        public IdentifierExpression Name;

        public VariableExpression(PHP5 php, IdentifierExpression name)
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
            return  "$"+Name.ToString();
        }
    }
}
