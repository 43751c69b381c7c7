/*
 * Shared enumerations for sort direction, index type, routine parameter mode, foreign key
 * reference actions and MATCH types.
 */
namespace LANNENEX.MySQL
{
    public enum AscDescEnum
    {
        ASC,
        DESC
    }

    public enum IndexTypeEnum
    {
        BTREE,
        HASH,
        RTREE
    }

    public enum ParameterInOutEnum
    {
        IN,
        OUT,
        INOUT
    }

    public enum ReferenceOptionEnum
    {
        RESTRICT,
        CASCADE,
        NULL,
        NOACTION
    }

    public enum ReferenceMatchEnum
    {
        FULL,
        PARTIAL,
        SIMPLE
    }


}
