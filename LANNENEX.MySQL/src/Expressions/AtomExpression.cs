/*
 * Raw text that stands as a single token, so Bracket returns it unwrapped, e.g. NULL or a number
 * inside a binary expression.
 */
namespace LANNENEX.MySQL.Expressions
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.Expressions
    /// </summary>
    public class AtomExpression : RawExpression
    {
        #region - Constructors
        public AtomExpression(MySQL mySQL, string atom) : base(mySQL, atom) { }
        #endregion

        #region - Methods
        public override string Bracket(string str)
        {
            return str;
        }
        #endregion
    }
}
