/*
 * Enumeration of the SELECT row modifiers ALL, DISTINCT and DISTINCTROW.
 */
namespace LANNENEX.MySQL.Expressions
{
    public enum DistinctEnum
    {
        ALL,
        DISTINCT,
        DISTINCTROW
    }
}
