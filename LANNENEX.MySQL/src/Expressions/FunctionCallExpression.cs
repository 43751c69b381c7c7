/*
 * Renders a function call as the function name followed by its arguments in parentheses, joined
 * with the MySQL instance's Comma separator. Bracket returns the text unwrapped because the call
 * already carries its own parentheses, so a call used as an operand is not wrapped a second time.
 */
namespace LANNENEX.MySQL.Expressions
{
    using System.Collections.Generic;

    /// <summary>
    /// Oneliner for LANNENEX.MySQL.Expressions
    /// </summary>
    public class FunctionCallExpression : Expression
    {
        #region - Constructors
        public FunctionCallExpression(MySQL mySQL, string funcName) : base(mySQL) { this.FunctionName = funcName; }
        public override string Bracket(string str) { return str; }

        public FunctionCallExpression(MySQL mySQL, string funcName, Expression firstArgument)
            : this(mySQL, funcName)
        {
            this.Arguments.Add(firstArgument);
        }
        #endregion

        #region - Methods
        public override string ToString(string idnt)
        {
            List<string> list = new List<string>();

            foreach (Expression arg in this.Arguments)
                list.Add(arg.ToString(idnt));

            // An empty Arguments list still yields empty parentheses after the name, e.g. NOW().
            return this.FunctionName + "(" + string.Join(this.MySQL.Comma, list.ToArray()) + ")";
        }
        #endregion

        #region - Members
        public string FunctionName;
        public List<Expression> Arguments = new List<Expression>();
        #endregion
    }
}
