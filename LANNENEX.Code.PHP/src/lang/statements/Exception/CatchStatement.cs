/*
 * Renders catch (Type $var) followed by an always-braced body. The exception type is optional;
 * when Exception is null, only the variable appears in the parentheses. No leading indentation is
 * added, because TryStatement places this text after the previous block.
 */
using System;
using LANNENEX.Code.PHP.lang.expressions;

namespace LANNENEX.Code.PHP.lang.statements.Exception
{
    /// <summary>
    /// 生成catch
    /// </summary>
    public class CatchStatement : Statement
    {
        public IdentifierExpression Exception;
        public VariableExpression Variable;
        public lang.CodeBlock CodeBlock;

        public CatchStatement(PHP5 php, IdentifierExpression exception, VariableExpression var, params Statement[] statements)
            : base(php)
        {
            Exception = exception;
            Variable = var;
            CodeBlock = Block();
            AddStatement(statements);
        }

        public CatchStatement AddStatement(params Statement[] statement)
        {
            CodeBlock.AddStatement(statement);
            return this;
        }

        public override string ToString(string indentation)
        {
            var ret = "catch" + SpaceAfterFunctionName + "(" + SpacePadParentheses;
            if (Exception != null)
            {
                ret += Exception.ToString() + " ";
            }
            // Variable must be set, since it is rendered without a null check.
            ret += Variable.ToString() +SpacePadParentheses + ")" + CodeBlock.ToString(indentation,true);
            return ret;
        }
    }
}
