/*
 * Wraps an expression as one statement line: indentation, the expression's plain rendering, the
 * statement delimiter and a newline. The include, require and define statements reuse it with a
 * call expression.
 */
namespace LANNENEX.Code.PHP.lang.statements
{
    public class ExpressionStatement : Statement
    {
        /// <summary>
        /// The expression to be executed
        /// </summary>
        public readonly Expression Expression;

        public ExpressionStatement(PHP5 php, Expression expression)
            : base(php)
        {
            Expression = expression;
        }

        public override string ToString(string indentation)
        {
            return indentation + Expression.ToString() + Delimiter + NewLine;
        }
    }
}
