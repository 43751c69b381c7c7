/*
 * Turns a wrapped method description into a public PHP function with one variable per parameter,
 * and can also add null checks that throw for parameters that are not nullable.
 */
using System;
using LANNENEX.Interface;
using LANNENEX.Code.PHP.lang;
using LANNENEX.Code.PHP.lang.statements;

namespace LANNENEX.Code.PHP
{
    public class MethodInfo : CIFMethod2
    {
        internal MethodInfo(CIFMethod method)
            : base(method) { }

        internal virtual FunctionStatement GenerateFunction(PHP5 php, bool check)
        {
            var func = php.Func(php.Mod(Visibility.PUBLIC), Name);

            foreach (var iter in base.Parameters)
            {
                func.Parameters.Add(php.Var(iter.Key), null);

                // Each check is appended as the parameters are walked, so the generated body tests
                // arguments in declaration order; a nullable parameter, or check set to false,
                // adds no check.
                if (check && !iter.Value.Nullable)
                    func.CodeBlock.Add(php.If(php.is_null(php.Var(iter.Key)), php.ThrowException("ArgumentNullException: " + iter.Key)));
            }

            return func;
        }
    }
}
