/*
 * Base for literal values. Literals have no inner operands, so the bracketed and plain renderings
 * are the same text.
 */
namespace LANNENEX.Code.PHP.lang.expressions
{
    /// <summary>
    /// 字面值
    /// </summary>
    public abstract class LiteralExpression :Expression
    {
        public LiteralExpression(PHP5 php)
            : base(php)
        {
        }

        public override string ToString(bool bracket)
        {
            return ToString();
        }
    }
}
