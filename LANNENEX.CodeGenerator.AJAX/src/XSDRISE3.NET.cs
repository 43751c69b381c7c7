/*
 * Names the two server environments a target can be: PHP and .NET.
 */
namespace LANNENEX.CodeGenerator.AJAX {
    public enum eTargetEnvironment {
        PHP,
        dotNET,
    }
}
