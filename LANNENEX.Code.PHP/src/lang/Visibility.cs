/*
 * Names the three visibility levels that Cls, ClsVar and Mod take.
 */
namespace LANNENEX.Code.PHP.lang
{
    public enum Visibility
    {
        PUBLIC,
        PRIVATE,
        PROTECTED
    }
}
