/*
 * Computes the remainder of the left operand divided by the right for one instance ID, using the
 * promoted type to choose double, decimal or 64-bit integer arithmetic.
 */
using LANNENEX.Engine;

using System;

namespace LANNENEX.Engine.Execute
{
    public class COperatorModulo : COperator, IDataSource
    {
        private IDataSource _left;
        private IDataSource _right;

        public EDataType ValueType
        {
            get
            {
                return DataType;
            }
        }

        public string ValueOf(String instanceID)
        {
            switch (DataType)
            {
                case EDataType.dtFloat:
                    // The double remainder keeps the dividend's sign, so -7.5 % 2 gives '-1.5'. A
                    // zero divisor gives 'NaN'.
                    return (Convert.ToDouble(_left.ValueOf(instanceID)) % Convert.ToDouble(_right.ValueOf(instanceID))).ToString();

                case EDataType.dtDecimal:
                    // Decimal remainder by zero throws DivideByZeroException.
                    return (Convert.ToDecimal(_left.ValueOf(instanceID)) % Convert.ToDecimal(_right.ValueOf(instanceID))).ToString();

                case EDataType.dtInt:
                    // The integer remainder takes the dividend's sign, so -7 % 3 gives '-1'. A
                    // zero divisor throws.
                    return (Convert.ToInt64(_left.ValueOf(instanceID)) % Convert.ToInt64(_right.ValueOf(instanceID))).ToString();

                default:
                    // Strings, text and every other type have no remainder here.
                    throw new CExpressionDataTypeMismatchException(GetType().Name + ": unable to multiply values of type '" + DataType.ToString() + "'!");
            }
        }

        public bool AggregatedValue()
        {
            return (_left.AggregatedValue() || _right.AggregatedValue());
        }

        public COperatorModulo(IDataSource left, IDataSource right):
            base(left, right)
        {
            _left = left;
            _right = right;
        }
    }
}
