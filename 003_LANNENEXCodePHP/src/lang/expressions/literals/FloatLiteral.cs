namespace LANNENEX.Code.PHP.lang.expressions.literals
{
   public class FloatLiteral:LiteralExpression
    {
        public double? Value;

        public FloatLiteral(PHP5 php, double? value):base(php)
        {
            Value = value;
        }

        public override string ToString()
        {
            // A null value renders as the null literal.
            if(!Value.HasValue)
            {
                return Null.ToString();
            }

            // Uses the current culture, so in some cultures the decimal separator is a comma,
            // which is not a valid PHP float.
            return Value.Value.ToString();
        }
    }
}
