/*
 * Represents key => value for array literals and foreach. A null key renders only the value, which
 * lets ArrayExpression keep list-style entries and lets foreach omit the key.
 */
namespace LANNENEX.Code.PHP.lang.expressions
{
    /// <summary>
    /// 键值对表达式
    /// </summary>
    public class PairExpression : BinaryOperatorExpression
    {
        /// <summary>
        /// 建立一个新的键值对
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        public PairExpression(PHP5 php, Expression key, Expression value):base(php,key,PAIR,value)
        {
        }

        public override string ToString(bool bracket)
        {
            // Right must be set whenever Left is null, because only Right is rendered in that
            // case.
            if (Left == null)
            {
                return Right.ToString(bracket);
            }
            return base.ToString(bracket);
        }
    }
}
