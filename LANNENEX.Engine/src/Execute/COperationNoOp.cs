/*
 * Passes a wrapped data source through unchanged and takes its type from it. With no source,
 * ValueOf returns null and AggregatedValue returns false.
 */
using System;

namespace LANNENEX.Engine.Execute
{
    public class COperationNoOp : COperator, IDataSource
    {
        private IDataSource _unary;
        
        public EDataType ValueType
        {
            get { return DataType; }
        }

        public string ValueOf(String instanceID)
        {
            if (_unary == null)
                return null;

            return _unary.ValueOf(instanceID);
        }

        public bool AggregatedValue()
        {
            if (_unary == null)
                return false;

            return _unary.AggregatedValue();
        }

        /// <summary>
        /// This form leaves the type dtUnknown and the source null.
        /// </summary>
        public COperationNoOp() :
            base()
        {
        }

        public COperationNoOp(IDataSource unary)
            : base(unary)
        {
            _unary = unary;
        }
    }
}
