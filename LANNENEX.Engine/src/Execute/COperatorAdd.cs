/*
 * Adds two operands for one instance ID. Their string values are parsed in the current culture as
 * double, decimal or 64-bit integer, following the promoted type. For string and text types the
 * values are concatenated instead.
 */
using System;

namespace LANNENEX.Engine.Execute
{
    public class COperatorAdd : COperator, IDataSource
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
                    return (Convert.ToDouble(_left.ValueOf(instanceID)) + Convert.ToDouble(_right.ValueOf(instanceID))).ToString();

                case EDataType.dtDecimal:
                    return (Convert.ToDecimal(_left.ValueOf(instanceID)) + Convert.ToDecimal(_right.ValueOf(instanceID))).ToString();

                case EDataType.dtInt:
                    // The dtInt type is computed as Int64. A null operand string converts to 0, so
                    // a missing value counts as zero.
                    return (Convert.ToInt64(_left.ValueOf(instanceID)) + Convert.ToInt64(_right.ValueOf(instanceID))).ToString();

                case EDataType.dtString:
                case EDataType.dtText:
                    // A null concatenates as empty text, so 'ab' plus null gives 'ab'.
                    return _left.ValueOf(instanceID) + _right.ValueOf(instanceID);

                default:
                    throw new CExpressionDataTypeMismatchException(GetType().Name + ": unable to add values of type '" + DataType.ToString() + "'!");
            }
        }

        /// <summary>
        /// True if either operand is aggregated, which marks the whole expression as aggregated.
        /// </summary>
        public bool AggregatedValue()
        {
            return (_left.AggregatedValue() || _right.AggregatedValue());
        }

        public COperatorAdd(IDataSource left, IDataSource right) :
            base(left, right)
        {
            _left = left;
            _right = right;
        }
    }
}
