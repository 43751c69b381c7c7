/*
 * Enumerations for index keywords: INDEX or KEY, and FULLTEXT or SPATIAL.
 */
namespace LANNENEX.MySQL.Constraints
{
    public enum IndexKeyEnum
    {
        INDEX,
        KEY
    }

    public enum FullTextSpatialEnum
    {
        FULLTEXT,
        SPATIAL
    }
}
