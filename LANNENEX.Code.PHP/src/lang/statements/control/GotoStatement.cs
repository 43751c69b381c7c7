/*
 * Renders goto and the label at the given indentation, followed by the delimiter and a newline.
 * The label is the identifier's plain rendering.
 */
namespace LANNENEX.Code.PHP.lang.statements.control
{
   /// <summary>
   /// 跳转语句。跳转到标识声明中去，不是及其不推荐的。
   /// </summary>
    public abstract class GotoStatement : Statement
    {
        public expressions.IdentifierExpression Label;
        public GotoStatement(PHP5 php, expressions.IdentifierExpression label)
            : base(php)
        {
            Label = label;
        }

        public override string ToString(string indentation)
        {
            return indentation + "goto " + Label.ToString() + Delimiter + NewLine;
        }
    }
}
