/*
 * INT numeric type; the second overload prepends a size prefix with no space, e.g. TINY gives
 * TINYINT.
 */
namespace LANNENEX.MySQL.DataTypes
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DataTypes
    /// </summary>
    public class Int : NumericDataType
    {
        #region - Constructors
        public Int(MySQL mySQL) : base(mySQL, "INT") { }
        public Int(MySQL mySQL, string sizePrefix) : base(mySQL, sizePrefix + "INT") { }
        #endregion
    }
}
