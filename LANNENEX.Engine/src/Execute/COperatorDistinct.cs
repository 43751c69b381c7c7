/*
 * Passes a value through only the first time it is seen and returns null for each repeat.
 */
using System;
using System.Collections.Generic;

namespace LANNENEX.Engine.Execute
{
    public class COperatorDistinct : COperator, IDataSource
    {
        private IDataSource _unary;
        /// <summary>
        /// Grows across all calls on this object, so reusing it for a second pass suppresses every
        /// value already seen in the first.
        /// </summary>
        private List<String> _values = new List<string>();

        public EDataType ValueType
        {
            get { return DataType; }
        }

        public string ValueOf(String instanceID)
        {
            string value = _unary.ValueOf(instanceID);
            if (_values.Contains(value))
                return null;

            _values.Add(value);
            return value;
        }

        public bool AggregatedValue()
        {
            return _unary.AggregatedValue();
        }

        public COperatorDistinct(IDataSource unary)
            : base(unary)
        {
            _unary = unary;
        }
    }
}
