/*
 * Renders a goto target as the label followed by a colon and a newline. The indentation argument
 * is not applied, so labels start at column zero.
 */
namespace LANNENEX.Code.PHP.lang.statements.control
{
    /// <summary>
    /// 代码块标记(定义语句)。如a:
    /// </summary>
   public abstract class LabelStatement:Statement
    {
        public expressions.IdentifierExpression Label;

        public LabelStatement(PHP5 php, expressions.IdentifierExpression label)
            : base(php)
        {
            Label = label;
        }

        public override string ToString(string indentation)
        {
            return Label.ToString() + @":" + NewLine;
        }
    }
}
