/*
 * Default value written exactly as given. Raw is wrapped in a RawExpression, which returns the
 * text unchanged, so any quoting or function syntax must already be in the string.
 */
namespace LANNENEX.MySQL.DefaultValues
{
    using LANNENEX.MySQL.Expressions;

    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DefaultValues
    /// </summary>
    public class RawDefaultValue : DefaultValue
    {
        #region - Constructors
        public RawDefaultValue(MySQL mySQL, string raw) : base(mySQL) { Raw = raw; }
        #endregion

        #region - Members
        public string Raw;
        #endregion

        #region - Methods
        public override string ToString(string idnt)
        {
            return new RawExpression(this.MySQL, this.Raw).ToString(idnt);
        }
        #endregion
    }
}
