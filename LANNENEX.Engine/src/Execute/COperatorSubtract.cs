/*
 * Subtracts the right operand from the left for one instance ID, using the promoted type to choose
 * double, decimal or 64-bit integer arithmetic.
 */
using System;

namespace LANNENEX.Engine.Execute
{
    public class COperatorSubtract : COperator, IDataSource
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
                    // Parsed with the current culture: '5.5' minus '2' gives '3.5' where the dot
                    // is the decimal separator.
                    return (Convert.ToDouble(_left.ValueOf(instanceID)) - Convert.ToDouble(_right.ValueOf(instanceID))).ToString();

                case EDataType.dtDecimal:
                    // Decimal subtraction keeps the larger scale, so '3.00' minus '1' gives
                    // '2.00'.
                    return (Convert.ToDecimal(_left.ValueOf(instanceID)) - Convert.ToDecimal(_right.ValueOf(instanceID))).ToString();

                case EDataType.dtInt:
                    // A null operand string converts to 0, so null minus '4' gives '-4'.
                    return (Convert.ToInt64(_left.ValueOf(instanceID)) - Convert.ToInt64(_right.ValueOf(instanceID))).ToString();

                default:
                    // Strings and text cannot be subtracted, unlike COperatorAdd, which
                    // concatenates them.
                    throw new CExpressionDataTypeMismatchException(GetType().Name + ": unable to subtract values of type '" + DataType.ToString() + "'!");
            }
        }

        public bool AggregatedValue()
        {
            return (_left.AggregatedValue() || _right.AggregatedValue());
        }

        public COperatorSubtract(IDataSource left, IDataSource right):
            base(left, right)
        {
            _left = left;
            _right = right;
        }
    }
}
