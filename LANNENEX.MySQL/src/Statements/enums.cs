/*
 * Enumerations for INSERT priority, view ALGORITHM and SQL SECURITY keywords.
 */
namespace LANNENEX.MySQL.Statements
{
    public enum InsertPriorityEnum
    {
        LOW_PRIORITY,
        DELAYED,
        HIGH_PRIORITY
    }

    public enum ViewAlgorithmEnum
    {
        UNDEFINED,
        MERGE,
        TEMPTABLE
    }

    public enum SQLSecurityEnum
    {
        DEFINER,
        INVOKER
    }

}
