namespace LANNENEX.MySQL.DefaultValues
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DefaultValues
    /// </summary>
    public class RealDefaultValue : DefaultValue
    {
        #region - Constructors
        public RealDefaultValue(MySQL mySQL, float? value) : base(mySQL) { this.DefaultValue = value; }
        #endregion

        #region - Members
        public float? DefaultValue;
        #endregion

        #region - Methods
        public override string ToString(string idnt)
        {
            // Formatted with the invariant culture, so the decimal mark is always a period,
            // e.g. 1.5.
            return this.DefaultValue.HasValue ? this.DefaultValue.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : "NULL";
        }
        #endregion
    }
}
