/*
 * Renders array element access as target[index], with the target in bracketed form and the index
 * unbracketed inside the square brackets. A null Index renders target[], the PHP append syntax
 * that AddArrayElement relies on.
 */
using System;

namespace LANNENEX.Code.PHP.lang.expressions
{
    public class IndexExpression:Expression
    {
        public Expression Expression;
        public Expression Index;
        public IndexExpression(PHP5 php, Expression expression, Expression index)
            : base(php)
        {
            Expression = expression;
            Index = index;
        }

        public override string ToString(bool bracket)
        {
            return ToString();
        }
        public override string ToString()
        {
            return Expression.ToString(true) + (Index == null ? "[]" : "[" + Index.ToString(false) + "]"); //if index is null return the syntax to append not replace
        }
    }
}
