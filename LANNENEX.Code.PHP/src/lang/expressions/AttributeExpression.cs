/*
 * Represents PHP member access, scope::name or scope->name, as a binary expression. The left
 * operand is the scope, the right operand is the identifier and the operator is the access symbol.
 * The properties are views over those inherited slots: setting IsInstance rewrites Operator, and
 * setting Scope or Name replaces an operand.
 */
namespace LANNENEX.Code.PHP.lang.expressions
{
    /// <summary>
    /// 表示调用类型、实例的属性或方法
    /// </summary>
    public class AttributeExpression: BinaryOperatorExpression
    {
        /// <summary>
        /// 操作的对象
        /// </summary>
        public Expression Scope
        {
            get { return Left; }
            set { Left = value; }
        }

        /// <summary>
        /// 调用的是否是实例属性
        /// </summary>
        public bool IsInstance
        {
            get { return Operator == INSTANCE_ATTRIBUTE; }
            set
            {
                Operator = value ? INSTANCE_ATTRIBUTE : CLASS_ATTRIBUTE;
            }
        }

        /// <summary>
        /// 属性标识符
        /// </summary>
        public IdentifierExpression Name
        {
            // Right must hold an IdentifierExpression; if another kind was stored through the base
            // Right setter, this cast throws InvalidCastException.
            get { return (IdentifierExpression)Right; }
            set { Right = value; }
        }

        public AttributeExpression(PHP5 php,Expression scope,bool isInstance,IdentifierExpression name)              
            : base(php,scope, isInstance ? INSTANCE_ATTRIBUTE : CLASS_ATTRIBUTE, name)
        {
        }

        public override string ToString(bool bracket)
        {
            return ToString();
        }
        public override string ToString()
        {
            // Both overloads render the unbracketed binary form, whatever bracket flag is passed.
            return base.ToString(false);
        }
    }
}
