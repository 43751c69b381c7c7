/*
 * Renders a PHP class constant: the indentation, the keyword const, the name, an equals sign
 * padded on both sides by AlwaysSpacePadAssignmentOperator, the value, the delimiter and a
 * newline.
 */
using LANNENEX.Code.PHP.lang.expressions;

namespace LANNENEX.Code.PHP.lang.statements
{
    /// <summary>
    /// A class constant, for example "const VERSION = '1.0';".
    /// </summary>
    public class ConstStatement : Statement
    {
        public IdentifierExpression Name;
        public Expression Value;

        public ConstStatement(PHP5 php, IdentifierExpression name, Expression value)
            : base(php)
        {
            Name = name;
            Value = value;
        }

        public override string ToString(string indentation)
        {
            // Value is written with bracket false, so a top-level expression gets no outer
            // parentheses.
            return indentation + "const " + Name.ToString() + AlwaysSpacePadAssignmentOperator + "=" + AlwaysSpacePadAssignmentOperator + Value.ToString(false) + Delimiter + NewLine;
        }
    }
}
