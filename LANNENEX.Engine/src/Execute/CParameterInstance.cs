/*
 * Holds the values of one method argument or return value for each instance ID and serves them as
 * a data source. The data type comes from the owning entity or view method at construction.
 * Construction fails if that type cannot be resolved.
 */
using System;
using System.Collections.Generic;

namespace LANNENEX.Engine.Execute
{
    public class CParameterInstance : IDataSource
    {
        private CModel _model;
        private CEntityMethodInstance _emi;
        private CViewMethodInstance _vmi;
        private CParameter _parameter;
        /// <summary>
        /// Filled by callers through Instances; ValueOf only reads it.
        /// </summary>
        private Dictionary<String, String> _instances = new Dictionary<String,String>();

        private EDataType _dataType;

        public CParameter Parameter
        {
            get { return _parameter; }
        }

        public Dictionary<String, String> Instances
        {
            get { return _instances; }
        }

        public EDataType ValueType
        {
            get { return _dataType; }
        }

        public String ValueOf(String instanceID)
        {
            // An instance with no stored value reads as null instead of throwing.
            if (!Instances.ContainsKey(instanceID))
                return null;

            return Instances[instanceID];
        }

        /// <summary>
        /// Parameter values belong to a single call and are not aggregated.
        /// </summary>
        public bool AggregatedValue()
        {
            return false;
        }

        public CParameterInstance(CModel model, CEntityMethodInstance emi, CParameter parameter)
        {
            _model = model;
            _emi = emi;
            _parameter = parameter;
            // A null result from ParameterDataType is treated as unknown and rejected just below.
            _dataType = _emi.Method.ParameterDataType(_model, parameter) ?? EDataType.dtUnknown;

            if (_dataType == EDataType.dtUnknown)
                throw new CModelInstanceException("Parameter: failed to create instance of parameter '" + _parameter.Name + "'. Data type undefined!");
        }

        /// <summary>
        /// Same as the entity form, but for a view method; only _vmi is set here, and _emi stays
        /// null.
        /// </summary>
        public CParameterInstance(CModel model, CViewMethodInstance vmi, CParameter parameter)
        {
            _model = model;
            _vmi = vmi;
            _parameter = parameter;
            _dataType = _vmi.Method.ParameterDataType(_model, parameter) ?? EDataType.dtUnknown;

            if (_dataType == EDataType.dtUnknown)
                throw new CModelInstanceException("Parameter: failed to create instance of parameter '" + _parameter.Name + "'. Data type undefined!");
        }
    }
}
