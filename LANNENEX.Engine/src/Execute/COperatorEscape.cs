/*
 * Returns the left operand's value and aggregation flag. The right operand only takes part in
 * choosing the result type at construction.
 */
using System;

namespace LANNENEX.Engine.Execute
{
    public class COperatorEscape : COperator, IDataSource
     {
        private IDataSource _left;
        private IDataSource _right;

        public EDataType ValueType
        {
            get { return DataType; }
        }

        public string ValueOf(String instanceID)
        {
            return _left.ValueOf(instanceID);
        }

        public bool AggregatedValue()
        {
            return _left.AggregatedValue();
        }

        public COperatorEscape(IDataSource left, IDataSource right) :
            base(left, right)
        {
            _left = left;
            _right = right;
        }
    }
}
