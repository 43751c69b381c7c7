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

            // Uses the invariant culture, so the decimal separator is always a dot,
            // as a valid PHP float requires.
            return Value.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
