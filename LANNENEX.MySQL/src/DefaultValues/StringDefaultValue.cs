/*
 * String default value: null renders the keyword NULL, and any other text goes through
 * StringLiteralExpression. That call uses the parameterless ToString, so the indentation passed in
 * is not forwarded.
 */
namespace LANNENEX.MySQL.DefaultValues
{
    using LANNENEX.MySQL.Expressions;

    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DefaultValues
    /// </summary>
    public class StringDefaultValue : DefaultValue
    {
        #region - Constructors
        public StringDefaultValue(MySQL mySQL, string value) : base(mySQL) { this.DefaultValue = value; }
        #endregion

        #region - Members
        public string DefaultValue;
        #endregion

        #region - Methods
        public override string ToString(string idnt)
        {
            return this.DefaultValue == null ? "NULL" : new StringLiteralExpression(this.MySQL, this.DefaultValue).ToString();
        }
        #endregion
    }
}
