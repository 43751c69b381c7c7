/*
 * Holds one search key and exposes predicate methods that test a model element against it, for use
 * as delegates in list searches such as Entities.Find(new CModelFinder(name).FindEntity). The
 * public constructor sets the key and every keyed predicate reads it; the shown callers build a
 * new finder for each key they look up. Most name matches use string.CompareTo equal to zero. The
 * entity, relation, attribute, index and specialization predicates also reject elements flagged
 * Deleted. A few predicates ignore the key and test only the shape of the element.
 */
using System;

namespace LANNENEX.Engine
{
	//*****************************************************************************
	public class CModelFinder
	{
		/// <summary>
		/// Search key read by the keyed predicates; only the public constructor assigns it and
		/// nothing changes it afterwards.
		/// </summary>
		private string m_toFind = string.Empty;


		//*********************************************************************
		//	Find Entity, Relation, Attribute, Specialization, View, Method, Interface and Diagram
		public bool FindEntity(CEntity cmp)
		{
			// Exact name match that also rejects elements marked Deleted, so a deleted entity
			// neither satisfies nor blocks a lookup by its name.
			return (cmp.Name.CompareTo(m_toFind) == 0 && !cmp.Deleted);
		}

		public bool FindRelation(CRelation cmp)
		{
			return (cmp.Name.CompareTo(m_toFind) == 0 && !cmp.Deleted);
		}

		public bool FindAttribute(CAttribute cmp)
		{
			return (cmp.Name.CompareTo(m_toFind) == 0 && !cmp.Deleted);
		}
        public bool FindAttributeNoCase(CAttribute cmp)
        {
            // Both sides are lower-cased before comparing, so with key "price" an attribute named
            // "Price" matches here but not in FindAttribute; deleted attributes are still skipped.
            return (cmp.Name.ToLower().CompareTo(m_toFind.ToLower()) == 0 && !cmp.Deleted);
        }

        public bool FindSpecialization(CSpecialization cmp)
		{
			return (cmp.Name.CompareTo(m_toFind) == 0 && !cmp.Deleted);
		}

		public bool FindIndex(CIndex cmp)
		{
			return (cmp.Name.CompareTo(m_toFind) == 0 && !cmp.Deleted);
		}

		public bool FindIndexColumnByAttribute(CIndexColumn cmp)
		{
			// Matches an index column by the name of the attribute it references, not by a name of
			// its own.
			return (cmp.AttributeName.CompareTo(m_toFind) == 0 && !cmp.Deleted);
		}

		public bool FindSpecializationBySubEntity(CSpecialization cmp)
		{
			// The key is compared with the sub-entity name here and with the super-entity name in
			// the next predicate; FindSpecializationByEntity accepts either.
			return (cmp.SubEntity.CompareTo(m_toFind) == 0 && !cmp.Deleted);
		}

		public bool FindSpecializationBySuperEntity(CSpecialization cmp)
		{
			return (cmp.SuperEntity.CompareTo(m_toFind) == 0 && !cmp.Deleted);
		}

		public bool FindView(CView cmp)
		{
			// Views, methods, interfaces and diagrams are matched by name alone, with no Deleted
			// test.
			return (cmp.Name.CompareTo(m_toFind) == 0);
		}

		public bool FindMethod(CMethod cmp)
		{
			return (cmp.Name.CompareTo(m_toFind) == 0);
		}

		public bool FindInterface(CInterface cmp)
		{
			return (cmp.Name.CompareTo(m_toFind) == 0);
		}

		public bool FindDiagram(CDiagram cmp)
		{
			return (cmp.Name.CompareTo(m_toFind) == 0);
		}

		//*********************************************************************
		//	Find Return, Argument and ExtendWith
		public bool FindReturn(CReturn cmp)
		{
			return (cmp.Name.CompareTo(m_toFind) == 0);
		}

		public bool FindReturnByAttribute(CReturn cmp)
		{
			// A return with no attribute has a null AttributeName and is rejected before CompareTo
			// would be called on it.
			if (cmp.AttributeName == null)
				return false;

			return (cmp.AttributeName.CompareTo(m_toFind) == 0);
		}

		public bool FindReturnByID(CReturn cmp)
		{
			// Ignores the key: true for any ID return that names no relation, node or
			// specialization.
			return (cmp.IsID && cmp.RelationName == null && cmp.NodeName == null && cmp.SpecializationName == null);
		}

		public bool FindReturnByRelation(CReturn cmp)
		{
			// Requires IsID and a non-null RelationName equal to the key; the null test runs first
			// so CompareTo is never called on null. The node and specialization variants follow
			// the same pattern.
			return (cmp.IsID && cmp.RelationName != null && cmp.RelationName.CompareTo(m_toFind) == 0);
		}

		public bool FindReturnByNode(CReturn cmp)
		{
			return (cmp.IsID && cmp.NodeName != null && cmp.NodeName.CompareTo(m_toFind) == 0);
		}

		public bool FindReturnBySpecialization(CReturn cmp)
		{
			return (cmp.IsID && cmp.SpecializationName != null && cmp.SpecializationName.CompareTo(m_toFind) == 0);
		}

		public bool FindArgumentByAttribute(CArgument cmp)
		{
			if (cmp.AttributeName == null)
				return false;

			return (cmp.AttributeName.CompareTo(m_toFind) == 0);
		}

		public bool FindArgument(CArgument cmp)
		{
			return (cmp.Name.CompareTo(m_toFind) == 0);
		}

		public bool FindArgumentByID(CArgument cmp)
		{
			// Ignores the key, mirroring FindReturnByID: any ID argument with no relation, node or
			// specialization reference matches.
			return (cmp.IsID && cmp.RelationName == null && cmp.NodeName == null && cmp.SpecializationName == null);
		}

		public bool FindArgumentByRelation(CArgument cmp)
		{
			return (cmp.IsID && cmp.RelationName != null && cmp.RelationName.CompareTo(m_toFind) == 0);
		}

		public bool FindArgumentByNode(CArgument cmp)
		{
			return (cmp.IsID && cmp.NodeName != null && cmp.NodeName.CompareTo(m_toFind) == 0);
		}

		public bool FindArgumentBySpecialization(CArgument cmp)
		{
			return (cmp.IsID && cmp.SpecializationName != null && cmp.SpecializationName.CompareTo(m_toFind) == 0);
		}

		public bool FindExtendWith(CExtendWith cmp)
		{
			return (cmp.Name.CompareTo(m_toFind) == 0);
		}


		//*********************************************************************
		//	Find ViewAttribute
		public bool FindViewAttribute(CViewAttribute cmp)
		{
			return (cmp.Name.CompareTo(m_toFind) == 0);
		}

		public bool FindViewIDAttribute(CViewAttribute cmp)
		{
			// Ignores the key and matches view attributes that reference neither an attribute nor
			// an extender.
			return (cmp.AttributeName == null && cmp.ExtendWithName == null);
		}

		public bool FindViewAttributeByExtender(CViewAttribute cmp)
		{
			// The null test guards CompareTo; view attributes without an extender never match.
			return (cmp.ExtendWithName != null && cmp.ExtendWithName.CompareTo(m_toFind) == 0);
		}


		//*********************************************************************
		//	Find Relations and Specializations
		public bool FindRelationByEntity(CRelation cmp)
		{
			// Matches when either end names the key entity, e.g. key Order matches a
			// Customer–Order relation from both sides; deleted relations are skipped.
			return ((cmp.Node1.EntityName.CompareTo(m_toFind) == 0 || cmp.Node2.EntityName.CompareTo(m_toFind) == 0) && !cmp.Deleted);
		}

		public bool FindRelationByFKEntity(CRelation cmp)
		{
			// Compares the entity name returned by FkEntityName() with the key.
			return (cmp.FkEntityName().CompareTo(m_toFind) == 0 && !cmp.Deleted);
		}

		public bool FindSpecializationByEntity(CSpecialization cmp)
		{
			return ((cmp.SubEntity.CompareTo(m_toFind) == 0 || cmp.SuperEntity.CompareTo(m_toFind) == 0) && !cmp.Deleted);
		}


		//*********************************************************************
		//	Find Views and Methods
		public bool FindViewByEntity(CView cmp)
		{
			return (cmp.EntityName.CompareTo(m_toFind) == 0);
		}

		public bool FindMethodByEntity(CMethod cmp)
		{
			// Tests the exact runtime class name, so only objects whose class is named
			// CEntityMethod reach the cast; a derived class reports a different name and is
			// rejected.
			if (cmp.GetType().Name != "CEntityMethod")
				return false;

			return (((CEntityMethod)cmp).EntityName.CompareTo(m_toFind) == 0);
		}

		public bool FindMethodByRelation(CMethod cmp)
		{
			if (cmp.GetType().Name != "CRelationMethod")
				return false;

			return (((CRelationMethod)cmp).RelationName.CompareTo(m_toFind) == 0);
		}

		public bool FindMethodByView(CMethod cmp)
		{
			if (cmp.GetType().Name != "CViewMethod")
				return false;

			return (((CViewMethod)cmp).ViewName.CompareTo(m_toFind) == 0);
		}


		//*********************************************************************
		//	Find DrawEntities, DrawViews and DrawInterfaces, ExtendWiths
		public bool FindDrawByEntity(CDraw cmp)
		{
			if (cmp.GetType().Name != "CDrawEntity")
				return false;

			return (((CDrawEntity) cmp).EntityName.CompareTo(m_toFind) == 0);
		}

		public bool FindDrawByView(CDraw cmp)
		{
			if (cmp.GetType().Name != "CDrawView")
				return false;

			return (((CDrawView) cmp).ViewName.CompareTo(m_toFind) == 0);
		}

		public bool FindDrawByInterface(CDraw cmp)
		{
			if (cmp.GetType().Name != "CDrawInterface")
				return false;

			return (((CDrawInterface) cmp).InterfaceName.CompareTo(m_toFind) == 0);
		}

		public bool FindExtendWithByRelation(CExtendWith cmp)
		{
			// Extenders not tied to a relation have a null RelationName and are rejected before
			// comparing; the specialization and view variants below do the same.
			if (cmp.RelationName == null)
				return false;

			return (cmp.RelationName.CompareTo(m_toFind) == 0);
		}

		public bool FindExtendWithBySpecialization(CExtendWith cmp)
		{
			if (cmp.SpecializationName == null)
				return false;

			return (cmp.SpecializationName.CompareTo(m_toFind) == 0);
		}

		public bool FindExtendWithByRemoteView(CExtendWith cmp)
		{
			if (cmp.ViewName == null)
				return false;

			return (cmp.ViewName.CompareTo(m_toFind) == 0);
		}

		//*********************************************************************
		//	Find Evolutions and Instances
		public bool FindEvolutionByType(CEvolution cmp)
		{
			// Here the key is a class name: new CModelFinder("CNewEntity").FindEvolutionByType
			// matches evolutions whose exact runtime type is CNewEntity.
			return (cmp.GetType().Name.CompareTo(m_toFind) == 0);
		}

		public bool FindEntityByInstance(CEntity cmp)
		{
			// True when the key is contained in the element's Instances collection, using that
			// collection's own Contains test.
			return cmp.Instances.Contains(m_toFind);
		}

		public bool FindRelationByInstance(CRelation cmp)
		{
			return cmp.Instances.Contains(m_toFind);
		}

		//*********************************************************************
		//	Find Diagram Text and Text
		public bool FindDrawByText(CDraw cmp)
		{
			if (cmp.GetType().Name != "CDrawText")
				return false;

			// Only drawn text elements are considered; they match when their TextRef equals the
			// key.
			return (((CDrawText)cmp).TextRef.CompareTo(m_toFind) == 0);
		}

		public bool FindText(CText cmp)
		{
			return (cmp.TextID.CompareTo(m_toFind) == 0);
		}

		public bool FindTextByEntity(CText cmp)
		{
			// True when at least one link has type Entity and a name equal to the key under string
			// ==; the other FindTextBy predicates differ only in the link type.
			return (cmp.Links.FindAll(tl => tl.type == ETextLink.Entity && tl.name == m_toFind).Count > 0);
		}

		public bool FindTextByView(CText cmp)
		{
			return (cmp.Links.FindAll(tl => tl.type == ETextLink.View && tl.name == m_toFind).Count > 0);
		}

		public bool FindTextByInterface(CText cmp)
		{
			return (cmp.Links.FindAll(tl => tl.type == ETextLink.Interface && tl.name == m_toFind).Count > 0);
		}

		public bool FindTextByRelation(CText cmp)
		{
			return (cmp.Links.FindAll(tl => tl.type == ETextLink.Relation && tl.name == m_toFind).Count > 0);
		}

		public bool FindTextBySpecialization(CText cmp)
		{
			return (cmp.Links.FindAll(tl => tl.type == ETextLink.Specialization && tl.name == m_toFind).Count > 0);
		}

		public bool FindTextUnrelated(CText cmp)
		{
			// Ignores the key and matches texts that carry no links at all.
			return (cmp.Links.Count == 0);
		}

		//*********************************************************************
		//	Find Application and Member
		public bool FindApplication(CApplication cmp)
		{
			// A null Name is rejected before CompareTo; FindMember uses the same guard.
			if (cmp.Name == null)
				return false;

			return (cmp.Name.CompareTo(m_toFind) == 0);
		}

		public bool FindMember(CMember cmp)
		{
			if (cmp.Name == null)
				return false;

			return (cmp.Name.CompareTo(m_toFind) == 0);
		}



		//*********************************************************************
		public CModelFinder(string toFind)
		{
			m_toFind = toFind;
		}

		protected CModelFinder()
		{
		}

	};	//*****************************************************************************

}
