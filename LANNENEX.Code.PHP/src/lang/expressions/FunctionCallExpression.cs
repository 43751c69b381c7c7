/*
 * Renders a call as the target followed by a parenthesised argument list. The target is rendered
 * in bracketed form so that a compound callee is grouped before the call, and the arguments are
 * joined through MultiExpr in list order. NewObjectExpression reuses this output and prefixes it
 * with new.
 */
using System.Collections.Generic;
using System.Linq;

namespace LANNENEX.Code.PHP.lang.expressions
{
    /// <summary>
    /// 表示调用方法
    /// </summary>
    public class FunctionCallExpression : Expression
    {
        /// <summary>
        /// 调用的目标
        /// </summary>
        public Expression Function;
        /// <summary>
        /// 参数
        /// </summary>
        public List<Expression> Parameters=new List<Expression>();

        public FunctionCallExpression(PHP5 php,Expression function,params Expression[] parameters)
            : base(php)
        {
            Function = function;
            Parameters.AddRange(parameters);
        }

        public override string ToString()
        {
            var ret = Function.ToString(true);

            ret += "(" + SpacePadParentheses + MultiExpr(Parameters.ToArray()).ToString()  + SpacePadParentheses+ ")";
            return ret;
        }

        public override string ToString(bool bracket)
        {
            // The bracket flag is ignored; the call text is the same either way.
            return ToString();
        }
    }
}
