/*
 * Collects a sort key for each instance ID as ValueOf is called, then orders the collected IDs
 * with a type-aware comparer, ascending or descending. Ties are broken by a chain of sub-sorters,
 * each of which computes its own keys only when needed, through Resolve. A constant integer key
 * means sort by output column N, counted from 1. The owning value set then supplies a callback
 * that reads that column's values and sets the comparer to the column's type.
 */
using System;
using System.Collections.Generic;

namespace LANNENEX.Engine.Execute
{
    public class CSorter : COperator, IDataSource
    {
        /// <summary>
        /// Zero-based column index, or -1 when the sort uses the expression itself.
        /// </summary>
        private int _callbackColumn = -1;

        private DataSourceValueCallback _valueCallback;

        private CComparer _sorter; 

        private bool _sortAsc = true;
        private IDataSource _sortBy;
        private ComparerFunction _func;

        private List<String> _instances = new List<string>();
        private Dictionary<String, String> _data = new Dictionary<string, string>();

        private CSorter _subSorter = null;

        public CSorter(IDataSource sortBy):
            base(sortBy)
        {
                Init(sortBy);
        }

        public CSorter(IDataSource sortBy, string sortOrder):
            base(sortBy)
        {
            // Only 'desc' or 'descending', in any letter case, select descending; any other text
            // sorts ascending.
            _sortAsc = (sortOrder.ToLower().CompareTo("desc") == 0 || sortOrder.ToLower().CompareTo("descending") == 0) ? false : true;
            Init(sortBy);
        }

        private void Init(IDataSource sortBy)
        {
            _sortBy = sortBy;
            _sorter = new CComparer(_sortBy.ValueType);

            // The delegate is bound to the _sorter object, so a later CallbackValueType change
            // still affects these comparisons.
            _func = (_sortAsc) ? new ComparerFunction(_sorter.CompareByType) : new ComparerFunction(_sorter.NegateCompareByType);

            // check for ordering by specific column
            if ((_sortBy.GetType().Name.CompareTo(typeof(CConstantValue).Name) == 0) && (CDataType.IsIntNumber(_sortBy.ValueType)))
            {
                // A constant 2 gives column index 1. A constant ignores the instance ID, so an
                // empty one is passed.
                _callbackColumn = Convert.ToInt32(_sortBy.ValueOf("")) - 1;
            }
        }

        public EDataType ValueType
        {
            get { return DataType; }
        }

        public String ValueOf(String instanceID)
        {
            // When a callback is set, the key is the column's value for this instance.
            string value = (_valueCallback == null) ? _sortBy.ValueOf(instanceID) : _valueCallback(_callbackColumn, instanceID);

            _instances.Add(instanceID);
            // Dictionary.Add throws on a repeated ID, so each instance may pass through ValueOf
            // only once per sorter.
            _data.Add(instanceID, value);
            
            return value;
        }

        public bool AggregatedValue()
        {
            return _sortBy.AggregatedValue();
        }

        public List<String> Sorted
        {
            get
            {
                // Sorts the collected list in place and returns that same list. List.Sort is not
                // stable, so IDs equal on every key may come out in any order.
                _instances.Sort(new Comparison<string>(this.CompareInstanceData));
                return _instances;
            }
        }

        public DataSourceValueCallback ValueCallback
        {
            set
            {
                _valueCallback = value; 
            }
        }

        public EDataType CallbackValueType
        {
            set
            {
                _sorter.DataType = value; 
            }
        }

        public bool RequiresValueCallback
        {
            get
            {
                return (_callbackColumn < 0) ? false : true;
            }
        }

        public int CallbackColumn
        {
            get { return _callbackColumn; }
        }

        public CSorter SubSorter
        {
            // Appends the new sorter to the end of the chain, so sub-sorters break ties in the
            // order they were attached.
            set
            {
                if (_subSorter == null)
                    _subSorter = value;
                else
                    _subSorter.SubSorter = value;
            }
        }

        public int CompareInstanceData(string leftID, string rightID)
        {
            // Both IDs must already have been collected through ValueOf, or the dictionary lookup
            // throws KeyNotFoundException.
            int ret = _func(_data[leftID], _data[rightID]);
            if (ret == 0 && _subSorter != null)
                ret = _subSorter.Resolve(leftID, rightID);

            return ret; ;
        }
        
        /// <summary>
        /// This method is used when the sorter is used as a subsorter and will be called by an enclosing sorter
        /// </summary>
        public int Resolve(string leftID, string rightID)
        {
            // A sub-sorter computes a key only when the enclosing sorter finds a tie, and then
            // keeps it for later comparisons.
            if (!_instances.Contains(leftID))
            {
                ValueOf(leftID);
            }

            if (!_instances.Contains(rightID))
            {
                ValueOf(rightID);
            }

            return CompareInstanceData(leftID, rightID);
        }

    }
}
