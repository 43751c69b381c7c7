using System;
using System.Collections.Generic;

namespace LANNENEX.Engine.Execute
{
    /// <summary>
    /// It is an internal class as is not expected to be used outside of the engine.
    /// </summary>
    internal class CEnumerator : IDataSource
    {
        /// <summary>
        /// A right operand that is itself a CEnumerator flattens into this one's list.
        /// </summary>
        private IDataSource _left;
        private IDataSource _right;

        private CEnumerator _rightEnumerator;

        public CEnumerator(IDataSource left, IDataSource right) :
            base()
        {
            _left = left;
            _right = right;

            // The type is matched by exact name, so a subclass is not flattened.
            _rightEnumerator = (right.GetType().Name.CompareTo(typeof(CEnumerator).Name) == 0) ? (CEnumerator)right : null;
        }

        public EDataType ValueType
        {
            get { return EDataType.dtString; }
        }

        public string ValueOf(string instanceID)
        {
            // Only meaningful as a column list; scalar evaluation always throws.
            throw new CExpressionException(GetType().Name + ": operator cannot return scalar value!");
        }

        public bool AggregatedValue()
        {
            return (_left.AggregatedValue() || _right.AggregatedValue());
        }

        /// <summary>
        /// As a 'data set' requires to bind data columns, using the CEnumerator 'glues' them together so the value can be extracted in a single call by the data set!
        /// </summary>
        public List<IDataSource> GetDataSources()
        {
            // The order is left before right, which sets the column and sort-key order.
            List<IDataSource> dataSources = new List<IDataSource>();
            dataSources.Add(_left);

            if (_rightEnumerator != null)
                dataSources.AddRange(_rightEnumerator.GetDataSources());
            else
                dataSources.Add(_right);

            return dataSources;
        }
    }
}
