namespace LANNENEX.Code.PHP.lang.expressions
{
    /// <summary>
    /// 赋值表达式。如:$foo=1;
    /// </summary>
    public class AssignmentExpression : BinaryOperatorExpression
    {
        /// <summary>
        /// 构造赋值表达式
        /// </summary>
        public AssignmentExpression(PHP5 php,Expression left,Expression right):base(php,left,"=",right)
        {
        }
    }
}
