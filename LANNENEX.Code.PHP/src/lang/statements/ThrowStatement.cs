/*
 * Builds a throw statement by passing the keyword throw and exactly one expression to
 * KeywordStatement.
 */
namespace LANNENEX.Code.PHP.lang.statements
{
    /// <summary>
    /// 生成throw声明语句
    /// </summary>
   public class ThrowStatement:KeywordStatement
    {
        public ThrowStatement(PHP5 php, Expression expression)
            : base(php, "throw", new[] { expression })
        { }
    }
}
