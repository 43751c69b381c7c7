/*
 * Renders a nullable int as its decimal text, or as the shared Null element's text when no value
 * is set.
 */
namespace LANNENEX.Code.PHP.lang.expressions.literals
{
    /// <summary>
    /// 整数字面值
    /// </summary>
   public class IntLiteral:LiteralExpression
    {
        public int? Value;

        public IntLiteral(PHP5 php,int? value):base(php)
      {
          Value = value;
      }


      public override string ToString()
      {
          if (!Value.HasValue)
          {
              return Null.ToString();
          }
          return Value.Value.ToString();
      }
    }
}
