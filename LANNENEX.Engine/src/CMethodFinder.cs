/*
 * Holds an operation and a name, and exposes predicates shaped for List<CMethod>.Find or FindAll,
 * so callers can pick one method of a given kind out of an interface's method list. Each predicate
 * first checks the method's exact runtime type name, then casts and compares the stored fields.
 */
using System;

namespace LANNENEX.Engine
{
    /// <summary>
    /// This class is used to enumerate methods by operation and entities.
    /// </summary>
    public class CMethodFinder
    {
        EOperation m_operation = EOperation.opUnknown;
        string m_name = string.Empty;
        CMethodFinder() { }
        public CMethodFinder(EOperation operation, string name)
        {
            m_operation = operation;
            m_name = name;
        }
        /// <summary>
        /// Sets the operation to list, though FindByView compares only the view name.
        /// </summary>
        public CMethodFinder(string viewName)
        {
            m_operation = EOperation.opList;
            m_name = viewName;
        }
        public bool FindByEntity(CMethod cmp)
        {
            // Compares the exact type name, so a subclass of CEntityMethod is not matched.
            if (cmp.GetType().Name.CompareTo("CEntityMethod") == 0)
            {
                CEntityMethod ent = (CEntityMethod)cmp;
                return ent.Operation == m_operation && ent.EntityName.CompareTo(m_name) == 0;
            }
            return false;
        }
        public bool FindByView(CMethod cmp)
        {
            return cmp.GetType().Name.CompareTo("CViewMethod") == 0 &&
                ((CViewMethod)cmp).ViewName.CompareTo(m_name) == 0;
        }
        public bool FindByRelation(CMethod cmp)
        {
            if (cmp.GetType().Name.CompareTo("CRelationMethod") == 0)
            {
                CRelationMethod ent = (CRelationMethod)cmp;
                // Both the operation and the relation name must match.
                return ent.Operation == m_operation && ent.RelationName.CompareTo(m_name) == 0;
            }
            return false;
        }
    }
}
