/*
 * Flips the sign of a single operand for one instance ID, keeping the operand's own type; other
 * types throw.
 */
using LANNENEX.Engine;

using System;

namespace LANNENEX.Engine.Execute
{
    public class COperatorNegate : COperator, IDataSource
    {
        private IDataSource _unary;

        public EDataType ValueType
        {
            get { return DataType; }
        }

        public String ValueOf(String instanceID)
        {
            switch (DataType)
            {
                case EDataType.dtFloat:
                    return (-1.0 * Convert.ToDouble(_unary.ValueOf(instanceID))).ToString();

                case EDataType.dtDecimal:
                    // Multiplying by -1.0m keeps the scale, so '2.50' becomes '-2.50'.
                    return (-1.0m * Convert.ToDecimal(_unary.ValueOf(instanceID))).ToString();

                case EDataType.dtInt:
                    // 64-bit negation: '5' gives '-5', and a null value converts to 0 and gives
                    // '0'.
                    return (-1 * Convert.ToInt64(_unary.ValueOf(instanceID))).ToString();

                default:
                    // Strings, text and other non-numeric types cannot be negated.
                    throw new CExpressionDataTypeMismatchException(GetType().Name + ": unable to negate value of type '" + DataType.ToString() + "'!");
            }
        }

        public bool AggregatedValue()
        {
            return _unary.AggregatedValue();
        }

        public COperatorNegate(IDataSource unary) :
            base(unary)
        {
            _unary = unary;
        }
    }
}
