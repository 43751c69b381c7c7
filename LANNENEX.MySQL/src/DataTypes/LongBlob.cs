/*
 * Blob with the LONG prefix, rendering as LONGBLOB with no parameters.
 */
namespace LANNENEX.MySQL.DataTypes
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DataTypes
    /// </summary>
    public class LongBlob : Blob
    {
        #region - Constructors
        public LongBlob(MySQL mySQL) : base(mySQL, "LONG") { }
        #endregion
    }
}
