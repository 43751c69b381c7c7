/*
 * Models a PHP array(...) literal as an ordered list of key/value pairs. Values that are already
 * pairs are kept as given. Any other value is wrapped in a pair with a null key, which
 * PairExpression renders as the bare value, giving list-style entries.
 */
using System.Collections.Generic;
using System.Linq;

namespace LANNENEX.Code.PHP.lang.expressions
{
    /// <summary>
    /// 数组字面值。如 array(1,2,3,)
    /// </summary>
   public class ArrayExpression:Expression
    {
        public readonly List<PairExpression> OrderedMap = new List<PairExpression>();

        public ArrayExpression(PHP5 php, params Expression[] values)
            : base(php)
        {
            for (int i = 0; i < values.Length; i++)
            {
                var value= values[i];

                OrderedMap.Add(typeof(PairExpression).IsAssignableFrom(value.GetType())?(PairExpression)value : Pair((Expression)null, value));
            }
        }

        public override string ToString()
        {
            // Entries render in insertion order inside array( ), with spacing taken from the
            // inherited formatting settings.
            return "array" + SpaceAfterFunctionName + "(" + SpacePadParentheses + MultiExpr(OrderedMap.ToArray()).ToString()  + SpacePadParentheses+ ")";
        }

        public override string ToString(bool bracket)
        {
            // The bracket flag is ignored because array(...) is already closed by its own
            // parentheses.
            return ToString();
        }
    }
}
