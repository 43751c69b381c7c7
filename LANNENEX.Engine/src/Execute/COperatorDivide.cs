/*
 * Divides the left operand by the right for one instance ID, using the promoted type to choose
 * double, decimal or 64-bit integer arithmetic.
 */
using System;


namespace LANNENEX.Engine.Execute
{
    public class COperatorDivide : COperator, IDataSource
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
                    // Double division by zero gives 'Infinity' or 'NaN' text instead of throwing.
                    return (Convert.ToDouble(_left.ValueOf(instanceID)) / Convert.ToDouble(_right.ValueOf(instanceID))).ToString();

                case EDataType.dtDecimal:
                    // Decimal division by zero throws DivideByZeroException.
                    return (Convert.ToDecimal(_left.ValueOf(instanceID)) / Convert.ToDecimal(_right.ValueOf(instanceID))).ToString();

                case EDataType.dtInt:
                    // Integer division truncates toward zero: 7 / 2 gives '3' and -7 / 2 gives
                    // '-3'. A zero divisor throws.
                    return (Convert.ToInt64(_left.ValueOf(instanceID)) / Convert.ToInt64(_right.ValueOf(instanceID))).ToString();

                default:
                    // Strings, text and every other type cannot be divided; the message names the
                    // type.
                    throw new CExpressionDataTypeMismatchException(GetType().Name + ": unable to divide values of type '" + DataType.ToString() + "'!");
            }
        }

        public bool AggregatedValue()
        {
            return (_left.AggregatedValue() || _right.AggregatedValue());
        }

        public COperatorDivide(IDataSource left, IDataSource right):
            base(left, right)
        {
            _left = left;
            _right = right;
        }
    }
}
