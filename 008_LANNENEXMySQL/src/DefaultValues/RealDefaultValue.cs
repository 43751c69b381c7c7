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
            // Formatted with the current culture, so the decimal mark depends on that culture,
            // e.g. 1.5 or 1,5.
            return this.DefaultValue.HasValue ? this.DefaultValue.Value.ToString() : "NULL";
        }
        #endregion
    }
}
