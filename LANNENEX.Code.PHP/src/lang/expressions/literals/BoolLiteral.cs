/*
 * Renders a nullable boolean as upper-case TRUE or FALSE. When no value is set, it falls back to
 * the shared Null element's text, as the int literal does.
 */
namespace LANNENEX.Code.PHP.lang.expressions.literals
{
    /// <summary>
    /// 布尔字面值。如TRUE、FALSE。
    /// </summary>
   public class BoolLiteral:LiteralExpression
    {
        public bool? Value;
        public BoolLiteral(PHP5 php, bool? value) :base(php)
        {
            Value = value;
        }

        public override string ToString()
        {
            if (!Value.HasValue)
            {
                return Null.ToString();
            }
            if (!Value.Value)
            {
                return "FALSE";
            }
            return "TRUE";
        }
    }
}
