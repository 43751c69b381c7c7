/*
 * Compares two operands for one instance ID through a CComparer and returns the result as '1' or
 * '0', the form CFilterSet keeps.
 */
using System;

namespace LANNENEX.Engine.Execute
{
    public class COperatorComparsion : IDataSource
    {
        private IDataSource _left;
        private CComparer _comparer;
        private IDataSource _right;

        public EDataType ValueType
        {
            get { return EDataType.dtBool; }
        }

        public string ValueOf(string instanceID)
        {
            // Both operands are evaluated before the comparison, left first.
            return _comparer.Compare(_left.ValueOf(instanceID), _right.ValueOf(instanceID)) ? "1" : "0";
        }

        public bool AggregatedValue()
        {
            return (_left.AggregatedValue() || _right.AggregatedValue());
        }

        public COperatorComparsion(IDataSource left, CComparer comparer, IDataSource right)
            : base()
        {
            _left = left;
            _comparer = comparer;
            _right = right;
        }
    }
}
