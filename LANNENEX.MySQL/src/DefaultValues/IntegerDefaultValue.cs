/*
 * Integer default value: a set value renders as its digits, e.g. 42 gives 42. A null value renders
 * the keyword NULL, so DEFAULT NULL can be produced.
 */
namespace LANNENEX.MySQL.DefaultValues
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DefaultValues
    /// </summary>
    public class IntegerDefaultValue : DefaultValue
    {
        #region - Constructors
        public IntegerDefaultValue(MySQL mySQL, int? value) : base(mySQL) { this.DefaultValue = value; }
        #endregion

        #region - Members
        public int? DefaultValue;
        #endregion

        #region - Methods
        public override string ToString(string idnt)
        {
            return this.DefaultValue.HasValue ? this.DefaultValue.Value.ToString() : "NULL";
        }
        #endregion
    }
}
