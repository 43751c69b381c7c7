/*
 * Predicate object for list searches: an ID matches when string.CompareTo reports it equal to the
 * stored ID, and a null on either side does not match.
 */
using System;


namespace LANNENEX.Engine.Execute
{
    public class CFindInstance
    {
        private string _instanceID;

        public bool Find(string cmpID)
        {
            return (((cmpID != null) && (_instanceID != null)) && (cmpID.CompareTo(_instanceID) == 0));
        }

        public CFindInstance(string instanceID)
            : base()
        {
            _instanceID = instanceID;
        }
    }
}
