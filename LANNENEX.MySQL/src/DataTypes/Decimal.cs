/*
 * DECIMAL with an optional length and decimals, e.g. 10 and 2 appear together inside parentheses
 * after DECIMAL.
 */
namespace LANNENEX.MySQL.DataTypes
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DataTypes
    /// </summary>
    public class Decimal : NumericDataType
    {
        #region - Constructors
        public Decimal(MySQL mySQL, int? length, int? decimals) : base(mySQL, "DECIMAL", length, decimals) { }
        #endregion
    }
}
