/*
 * Builds continue, with the level count as its only argument when levels has a value.
 */
namespace LANNENEX.Code.PHP.lang.statements.control
{
    public class ContinueStatement : KeywordStatement
    {
        public ContinueStatement(PHP5 php,int? levels): base(php, "continue", levels.HasValue ? new[] { php._(levels)}:new Expression[]{})
        {
        }
    }
}
