using System.Collections.Generic;

namespace LANNENEX.Code.PHP.lang.expressions
{
    public partial class BinaryOperatorMultiExpression
    {
        /// <summary>
        /// Writes the operands with the operator between them, for example "$a.$b.$c". Assignments
        /// are padded with AlwaysSpacePadAssignmentOperator, member access ("->", "::") is never
        /// padded, other operators get SpaceAroundOperator. A missing operand writes nothing, so
        /// "$i" with "++" and no right operand gives "$i++".
        /// </summary>
        public override string ToString(bool bracket)
        {
            bool member = Operator == INSTANCE_ATTRIBUTE || Operator == CLASS_ATTRIBUTE;
            bool assignment = Operator == ASSIGN || Operator == BinaryOperatorExpression.APPENDSTRING;
            string pad = member ? string.Empty : assignment ? AlwaysSpacePadAssignmentOperator : SpaceAroundOperator;

            List<string> operands = new List<string>();
            for (int i = 0; i < Expressions.Count; i++)
            {
                // The target of an assignment and the scope of a member are never bracketed.
                bool subBracket = AlwaysBracketSubExpressions && !member && !(assignment && i == 0);
                operands.Add(Expressions[i] == null ? string.Empty : Expressions[i].ToString(subBracket));
            }
            string ret = string.Join(Expressions.Count > 1 && Expressions[Expressions.Count - 1] == null ? Operator : pad + Operator + pad, operands.ToArray());
            if (bracket == false || member)
            {
                return ret;
            }
            return "(" + SpacePadParentheses + ret + SpacePadParentheses + ")";
        }
    }
}
