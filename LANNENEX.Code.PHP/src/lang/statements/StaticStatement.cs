/*
 * Builds a static statement by passing the keyword static and the given expressions to
 * KeywordStatement.
 */
namespace LANNENEX.Code.PHP.lang.statements
{
    /// <summary>
    /// 生成static语句
    /// </summary>
    public class StaticStatement : KeywordStatement
    {
        public StaticStatement(PHP5 php,params Expression[] expressions)
            : base(php, "static", expressions)
        {   
        }
    }
}
