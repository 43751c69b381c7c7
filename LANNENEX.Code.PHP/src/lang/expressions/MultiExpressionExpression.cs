/*
 * Holds a sequence of expressions that renders as their texts joined by the inherited Comma
 * separator, in list order.
 */
using System.Collections.Generic;

namespace LANNENEX.Code.PHP.lang.expressions
{
   /// <summary>
   /// 表示多个表达式
   /// </summary>
    public class MultiExpressionExpression : Expression
    {
        /// <summary>
        /// 要处理的表达式组
        /// </summary>
        public List<Expression> Expressions=new List<Expression>();

        public MultiExpressionExpression(PHP5 php,params Expression[] expressions)
            : base(php)
        {
            // A null params array, passed explicitly, leaves the list empty instead of reaching
            // AddRange.
            if (expressions != null)
            {
                Expressions.AddRange(expressions);
            }
            
        }

        public override string ToString(bool bracket)
        {
            return ToString();
        }
        public override string ToString()
        {
            if (Expressions != null)
            {
                return Join(Comma, Expressions);
            }
            return string.Empty;
        }
    }
}
