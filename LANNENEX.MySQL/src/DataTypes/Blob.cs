/*
 * BLOB type; a prefix is joined with no space, so LONG gives LONGBLOB and null gives plain BLOB.
 */
namespace LANNENEX.MySQL.DataTypes
{
    /// <summary>
    /// Oneliner for LANNENEX.MySQL.DataTypes
    /// </summary>
    public class Blob : ParameterlessDataType
    {
        #region - Constructors
        public Blob(MySQL mySQL) : this(mySQL, null) { }
        public Blob(MySQL mySQL, string prepend) : base(mySQL, prepend == null ? "BLOB" : prepend + "BLOB") { }
        #endregion
    }
}
