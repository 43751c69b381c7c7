/*
 * Renders a switch with its cases in insertion order; a null case key prints default. Case labels
 * sit one indent deeper than switch only when IndentSwitchCaseLabel is set, and case bodies always
 * sit one indent below their labels. Any statement collection can serve as a case body, and no
 * break is added automatically.
 */
using System.Collections.Generic;

namespace LANNENEX.Code.PHP.lang.statements.control
{
    public class SwitchStatement : Statement
    {
        public Expression Switch;
        public readonly List<KeyValuePair<Expression, ICollection<Statement>>> Cases = new List<KeyValuePair<Expression, ICollection<Statement>>>();


        public SwitchStatement(PHP5 php, Expression toSwitch)
            : base(php)
        {
            Switch = toSwitch;
        }

        public override string ToString(string indentation)
        {
            var ret = indentation + "switch (" + SpacePadParentheses + Switch.ToString(false) + SpacePadParentheses + ")" + (StartCodeBlockOnNewLine ? NewLine + indentation : " ");

            ret += "{" + NewLine;
            var caseIndentation = IndentSwitchCaseLabel ? Indentation + indentation : indentation;//indent the case label if specified
            var i = Indentation + caseIndentation;//Indent the body
            foreach (var Case in Cases)
            {
                ret += caseIndentation + (Case.Key == null ? "default" : "case " + Case.Key.ToString(false)) + ":" + NewLine;//append the label

                foreach (var stmt in Case.Value)//append the cases
                {
                    ret += stmt.ToString(i);
                }
            }
            ret += indentation + "}" + NewLine;

            return ret;
        }

    }

}
