/*
 * TEXT string type with no length, rendering as plain TEXT unless Length is set.
 */
namespace LANNENEX.MySQL.DataTypes
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DataTypes
    /// </summary>
    public class Text : StringDataType
    {
        #region - Constructors
        public Text(MySQL mySQL) : base(mySQL, "TEXT") { }
        #endregion
    }
}
