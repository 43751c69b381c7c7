/*
 * Builds break, with the level count as its only argument when levels has a value.
 */
namespace LANNENEX.Code.PHP.lang.statements.control
{
    public class BreakStatement : KeywordStatement
    {
        public BreakStatement(PHP5 php,int? levels): base(php, "break", levels.HasValue ? new[] { php._(levels) } : new Expression[]{})
        {
        }
    }

}
