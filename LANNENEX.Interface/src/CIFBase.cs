/*
 * Declares the kinds of interface methods and a delegate type that returns a string.
 */
using LANNENEX.SQL;
using LANNENEX.Engine;

namespace LANNENEX.Interface
{
    public enum EIFMethodType
    {
        Entity, View, Relation, Custom, Composed, Undefined
    };

    public delegate string ParmeterInserter();
}
