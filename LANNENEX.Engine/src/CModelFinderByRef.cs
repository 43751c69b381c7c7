/*
 * Predicates for list searches that match by object reference against one stored model element
 * instead of by name. The direct predicates compare the candidate with the target using ==. The
 * container predicates (entity by attribute or index, view by view attribute or extender,
 * interface by method, diagram by draw element) search a child list with a second finder on the
 * same target. They pass when that search returns the target itself, which points a caller at the
 * parent holding a given child object.
 */
using System;

namespace LANNENEX.Engine
{
    //*****************************************************************************
    public class CModelFinderByRef
    {
        /// <summary>
        /// Target compared with == against each candidate; no name or Deleted test is involved.
        /// </summary>
        private CModelElement m_toFind;

        //*********************************************************************
        //	Find Attribute, CViewAttribute and ExtendWith
        public bool FindAttribute(CAttribute cmp)
        {
            return (cmp == m_toFind);
        }

        public bool FindIndex(CIndex cmp)
        {
            return (cmp == m_toFind);
        }

        public bool FindViewAttribute(CViewAttribute cmp)
        {
            return (cmp == m_toFind);
        }

        public bool FindExtendWith(CExtendWith cmp)
        {
            return (cmp == m_toFind);
        }

        public bool FindMethod(CMethod cmp)
        {
            return (cmp == m_toFind);
        }

        //*********************************************************************
        public bool FindRelationByNode(CRelation cmp)
        {
            // Matches a relation whose Node1 or Node2 is the target node object.
            return (cmp.Node1 == m_toFind || cmp.Node2 == m_toFind);
        }

        public bool FindEntityByAttribute(CEntity cmp)
        {
            // Searches the entity's Attributes with a finder on the same target; Find returns that
            // object when it is in the list, so the entity holding that exact attribute passes.
            return (cmp.Attributes.Find(new CModelFinderByRef(m_toFind).FindAttribute) == m_toFind);
        }

        public bool FindEntityByIndex(CEntity cmp)
        {
            return (cmp.Indexes.Find(new CModelFinderByRef(m_toFind).FindIndex) == m_toFind);
        }

        public bool FindViewByViewAttribute(CView cmp)
        {
            return (cmp.ViewAttributes.Find(new CModelFinderByRef(m_toFind).FindViewAttribute) == m_toFind);
        }

        public bool FindViewByExtendWith(CView cmp)
        {
            return (cmp.Extenders.Find(new CModelFinderByRef(m_toFind).FindExtendWith) == m_toFind);
        }

        public bool FindInterfaceByMethod(CInterface cmp)
        {
            return (cmp.Methods.Find(new CModelFinderByRef(m_toFind).FindMethod) == m_toFind);
        }

        //*********************************************************************
        //	Find Drawing Elements and Diagram
        public bool FindDiagram(CDiagram cmp)
        {
            return (cmp == m_toFind);
        }

        public bool FindDrawElement(CDraw cmp)
        {
            return (cmp == m_toFind);
        }

        public bool FindDiagramByDrawElement(CDiagram cmp)
        {
            // Same nested-search pattern over the diagram's DrawElements, pointing from a draw
            // element to its diagram.
            return (cmp.DrawElements.Find(new CModelFinderByRef(m_toFind).FindDrawElement) == m_toFind);
        }

        //*********************************************************************
        //	Find Text
        public bool FindText(CText cmp)
        {
            return (cmp == m_toFind);
        }

        public bool FindMember(CMember cmp)
        {
            return (cmp == m_toFind);
        }

        //*********************************************************************
        public CModelFinderByRef(CModelElement toFind)
        {
            m_toFind = toFind;
        }

        protected CModelFinderByRef()
        {
        }

    };	//*****************************************************************************

}
