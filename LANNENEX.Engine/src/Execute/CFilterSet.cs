/*
 * Narrows a list of instance IDs to the ones for which a boolean expression yields '1'.
 */
using System;
using System.Collections.Generic;


namespace LANNENEX.Engine.Execute
{
    public class CFilterSet
    {
        private IDataSource _filter;

        public List<string> Filter(List<string> set)
        {
            return Filter(_filter, set);
        }

        public static List<String> Filter(IDataSource filter, List<string> set)
        {
            // A null filter returns the input list itself, not a copy.
            if (filter != null)
            {
                List<string> ret = new List<string>();
                // A filter that is not boolean leaves ret empty, so every ID is dropped rather
                // than kept.
                if (filter.ValueType == EDataType.dtBool)
                {
                    foreach (String instanceID in set)
                    {
                        if (filter.ValueOf(instanceID) == "1")
                            ret.Add(instanceID);
                    }
                }
                return ret;
            }

            return set;
        }

        public CFilterSet(IDataSource filter) : base()
        {
            _filter = filter;
        }
    }
}
