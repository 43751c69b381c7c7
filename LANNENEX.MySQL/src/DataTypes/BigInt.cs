/*
 * BIGINT numeric type; the second overload sets Unsigned, so passing true renders BIGINT UNSIGNED.
 */
namespace LANNENEX.MySQL.DataTypes
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DataTypes
    /// </summary>
    public class BigInt : NumericDataType
    {
        #region - Constructors
        public BigInt(MySQL mySQL) : base(mySQL, "BIGINT") { }
        public BigInt(MySQL mySQL, bool unsigned) : base(mySQL, "BIGINT", unsigned) { }
        #endregion
    }
}
