/*
 * Renders COUNT with one optional argument held in CountWhat rather than in Arguments. A null
 * argument, as the parameterless overload passes, gives COUNT(*); otherwise the output is COUNT
 * around the expression.
 */
namespace LANNENEX.MySQL.Expressions
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.Expressions
    /// </summary>
    public class CountExpression : FunctionCallExpression
    {
        #region - Constructors
        public CountExpression(MySQL mySQL, Expression countWhat) : base(mySQL, "COUNT") { CountWhat = countWhat; }
        public CountExpression(MySQL mySQL) : this(mySQL, null) { }
        #endregion

        #region - Members
        public Expression CountWhat;
        #endregion

        #region - Methods
        public override string ToString(string idnt)
        {
            return this.FunctionName + "(" + (this.CountWhat == null ? "*" : this.CountWhat.ToString(idnt)) + ")";
        }
        #endregion
    }
}
