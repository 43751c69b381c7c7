/*
 * BIT numeric type; only a length or flags set afterwards add a suffix.
 */
namespace LANNENEX.MySQL.DataTypes
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DataTypes
    /// </summary>
    public class Bit : NumericDataType
    {
        #region - Constructors
        public Bit(MySQL mySQL) : base(mySQL, "BIT") { }
        #endregion
    }
}
