/*
 * Renders the PHP null constant as the fixed text NULL; it holds no value of its own.
 */
namespace LANNENEX.Code.PHP.lang.expressions.literals
{
    /// <summary>
    /// 空值字面值
    /// </summary>
    public class NullLiteral : LiteralExpression
    {

        public NullLiteral(PHP5 php)
            : base(php)
        {

        }

        public override string ToString()
        {
            return "NULL";
        }
    }
}
