/*
 * Describes a call to a named function: its lowercased name, a fixed-size array of argument kinds,
 * the data sources that supply its arguments, and a result type. The result type stays dtUnknown
 * until it is set directly or taken from the first source in SetDataSources.
 */
using System;
using System.Collections.Generic;

using LANNENEX.Engine;

namespace LANNENEX.Engine.Execute
{
    public class CFunctions
    {
        private string _functionName = String.Empty;
        private EDataType _dataType = EDataType.dtUnknown;

        private IDataSource[] _sources;
        private EFunctionArgument[] _args;

        public string FunctionName
        {
            get { return _functionName; }
        }

        public EDataType DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }

        public EFunctionArgument[] Arguments
        {
            get { return _args; }
            set { _args = value; }
        }

        public IDataSource[] Sources
        {
            get { return _sources; }
        }

        /// <summary>
        /// Copies the array, so later changes to the caller's array do not reach this object; the
        /// source objects themselves are shared. While the type is unknown, a non-null array must
        /// hold at least one element, because the type is read from the first one.
        /// </summary>
        public void SetDataSources(IDataSource[] sources)
        {
            if (sources != null)
            {
                _sources = new IDataSource[sources.Length];
                sources.CopyTo(_sources, 0);

                if (_dataType == EDataType.dtUnknown)
                    _dataType = _sources[0].ValueType;
            }
            else
                _sources = new IDataSource[0];
        }

        /// <summary>
        /// The argument count only sizes the Arguments array; its entries start at the enum's
        /// default value.
        /// </summary>
        public CFunctions(string functionName, int arguments)
            : base()
        {
            _functionName = functionName.ToLower();

            _args = new EFunctionArgument[arguments];
        }
    }
}
