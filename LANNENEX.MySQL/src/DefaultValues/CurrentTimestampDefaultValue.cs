/*
 * Default value that renders the CURRENT_TIMESTAMP keyword unquoted, so the database supplies the
 * current time instead of a fixed literal.
 */
namespace LANNENEX.MySQL.DefaultValues
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DefaultValues
    /// </summary>
    public class CurrentTimestampDefaultValue : DefaultValue
    {
        #region - Constructors
        public CurrentTimestampDefaultValue(MySQL mySQL) : base(mySQL) { }
        #endregion

        #region - Methods
        public override string ToString(string idnt)
        {
            return "CURRENT_TIMESTAMP";
        }
        #endregion
    }
}
