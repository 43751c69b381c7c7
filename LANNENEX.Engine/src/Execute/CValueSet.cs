/*
 * Evaluates one or more column expressions for a set of instance IDs and can order the IDs by one
 * or more sort keys. A CEnumerator column source is split into its flattened columns. A
 * CEnumerator order-by is split the same way into sort keys, each wrapped in a CSorter unless it
 * already is one, and chained so later keys break ties left by earlier ones. Keys given as column
 * numbers read their values from the columns through a callback. Run fills one dictionary per
 * column; Sort evaluates its keys itself.
 */
using System;
using System.Collections.Generic;

namespace LANNENEX.Engine.Execute
{
    public class CValueSet
    {
        private IDataSource[] _columnDataSources;
        /// <summary>
        /// One dictionary per column, keyed by instance ID, at the same index as that column's data
        /// source.
        /// </summary>
        private Dictionary<String, String>[] _instances;

        private CSorter _sorter = null;

        public int Columns
        {
            get { return _columnDataSources.Length; }
        }

        public Dictionary<String, String> ColumnInstance(int index)
        {
            return _instances[index];
        }

        public IDataSource ColumnDataSource(int index)
        {
            return _columnDataSources[index];
        }

        public void Run(List<String> set)
        {
            // Evaluates one column at a time across the whole set. A repeated ID, or a second Run
            // with overlapping IDs, throws on Dictionary.Add.
            for (int i = 0; i < _columnDataSources.Length; i++)
            {
                foreach (string instanceID in set)
                {
                    _instances[i].Add(instanceID, _columnDataSources[i].ValueOf(instanceID));
                }
            }
        }

        public List<String> Sort(List<String> set)
        {
            // With no order-by, the input list is returned as it is.
            if (_sorter == null)
                return set;

            foreach (String instanceID in set)
            {
                // Feeds every ID to the head sorter; sub-sorters gather their keys only on ties. A
                // sorter accepts each ID only once, so a second Sort over the same IDs throws.
                _sorter.ValueOf(instanceID); 
            }

            return _sorter.Sorted;
        }

        // call back delegate for @columnX sorts
        private string ValueCallback(int columnIndex, string instanceID)
        {
            // Reads the column's data source directly, not the values stored by Run.
            return _columnDataSources[columnIndex].ValueOf(instanceID);
        }
         
        public CValueSet(IDataSource columnDataSource) :
            base()
        {
            InitColumns(columnDataSource);
        }

        public CValueSet(IDataSource columnDataSource, IDataSource orderByDataSource) :
            base()
        {
            InitColumns(columnDataSource);
            InitOrderBy(orderByDataSource);
        }

        private void InitColumns(IDataSource columnDataSource)
        {
            // The type is checked by class name, so only a CEnumerator is split into columns.
            if (columnDataSource.GetType().Name.CompareTo("CEnumerator") != 0)
            {
                _columnDataSources = new IDataSource[1];
                _columnDataSources[0] = columnDataSource;
            }
            else
            {
                CEnumerator enumerator = (CEnumerator)columnDataSource;
                // GetDataSources already flattens nested enumerators, so a list of three
                // expressions gives three columns.
                _columnDataSources = enumerator.GetDataSources().ToArray();
            }

            _instances = new Dictionary<String, String>[_columnDataSources.Length];
            for (int i = 0; i < _columnDataSources.Length; i++)
            {
                _instances[i] = new Dictionary<string, string>();
            }
        }

        private void InitOrderBy(IDataSource orderByDataSource)
        {
            if (orderByDataSource != null)
            {
                List<IDataSource> _orderByDataSources = null;

                // sort by data sources could be single or multiple (enumerated)
                if (orderByDataSource.GetType().Name.CompareTo("CEnumerator") == 0)
                {
                    _orderByDataSources = ((CEnumerator)orderByDataSource).GetDataSources();
                }
                else
                {
                    _orderByDataSources = new List<IDataSource>();
                    _orderByDataSources.Add(orderByDataSource);
                }

                foreach (IDataSource dataSource in _orderByDataSources)
                {
                    CSorter sorter = null;

                    // An existing CSorter keeps its direction; a plain expression gets an
                    // ascending sorter.
                    if (dataSource.GetType().Name.CompareTo("CSorter") != 0)
                        sorter = new CSorter(dataSource);
                    else
                        sorter = (CSorter)dataSource;

                    // setup any call back for @columnX sorts
                    if (sorter.RequiresValueCallback)
                    {
                        // Reached only for a constant column number of 1 or more; 0 or a negative
                        // number gives an index below zero, and the constant itself becomes the
                        // key.
                        sorter.ValueCallback = new DataSourceValueCallback(ValueCallback);
                        // The index is zero-based, so with 3 columns the numbers 1 to 3 pass and 4
                        // throws.
                        if (sorter.CallbackColumn >= _columnDataSources.Length)
                            throw new CValueSetOutOfRangeException(GetType().Name + ": cannot sort a set having " + _columnDataSources.Length.ToString() + " columns using column " + sorter.CallbackColumn.ToString() + "!");
                        
                        // Column values are compared by the column's type, not by the integer type
                        // of the constant.
                        sorter.CallbackValueType = _columnDataSources[sorter.CallbackColumn].ValueType;
                    }

                    // The first key becomes the head; each later key is appended to its
                    // tie-breaking chain.
                    if (_sorter == null)
                        _sorter = sorter;
                    else
                        _sorter.SubSorter = sorter;
                }
            }
        }

    }
}
