using System;
using System.Collections.Generic;

#pragma warning disable 1591

namespace LANNENEX.Engine
{
	// wrapper for creating entity methods
	public class CEntityImplementation
	{		
		#region Constructors - keep these in-sync
		
		protected CEntityImplementation()
		{
		}

		public CEntityImplementation(CModel model, CEntityMethod method)
		{
			m_model = model;
			m_method = method;
			// The entity is found by the method's EntityName. It is null when no entity has that
			// name, and Implementation then falls back to DEFAULT.
			m_entity = Model.Snapshot.Entities.Find(new CModelFinder(Method.EntityName).FindEntity);
		}
		
		public CEntityImplementation(CModel model, CEntityMethod method, CEntity entity)
		{
			m_model = model;
			m_method = method;
			m_entity = entity;
		}

		#endregion

		#region Implementation specific model elements / Accessors

		/// <summary>Back-reference to the model
		/// </summary>
		private CModel m_model;

		/// <summary>
		/// The implementation target model object
		/// </summary>
		public CModel Model
		{
			get { return m_model; }
		}

		/// <summary>Back reference to the method
		/// </summary>
		private CEntityMethod m_method;

		/// <summary>
		/// The implementation target method object
		/// </summary>
		public CEntityMethod Method
		{
			get { return m_method; }
		}

		/// <summary>Back reference to the entity
		/// </summary>
		private CEntity m_entity;

		/// <summary>
		/// The implementation target entity object
		/// </summary>
		public CEntity Entity
		{
			get { return m_entity; }
		}

		/// <summary>Implementation specific matching parameter
		/// </summary>
		private CModelElement m_parameter;

		/// <summary>Implementation specific classificaiton
		/// </summary>
		private EEntityMethodImpl m_implements;

		public EEntityMethodImpl Implements
		{
			get { return m_implements; }
		}

		private string m_suggestedName = string.Empty;
		public string SuggestedName
		{
			get { return m_suggestedName; }
		}

		#endregion

		#region Implementation type test functions

		// comparisons for doing the 'tablevariant' selection and generating elements 
		public bool ImplementationOf(CRelation relation)
		{
			// Matches by name only, and only against what the last Implementation call chose.
			return m_parameter != null && m_parameter is CRelation && relation.Name == (m_parameter as CRelation).Name;
		}
		public bool ImplementationOf(CAttribute attribute)
		{
			return m_parameter != null && m_parameter is CAttribute && attribute.Name == (m_parameter as CAttribute).Name;
		}
		public bool ImplementationOf(CIndex index)
		{
			return m_parameter != null && m_parameter is CIndex && index.Name == (m_parameter as CIndex).Name;
		}

		#endregion
		
		// find the best match for the method from the entity
		public CEntityImplementation Implementation() 
		{
			// The order sets precedence: blob, then index, then unique attribute, then foreign
			// key. The first match wins and fixes both the kind and the suggested name.
			if (Entity != null) {
				// find element match
				CAttribute blob = MatchedBlob();
				if (blob != null) {
					m_parameter = blob;
					m_implements = EEntityMethodImpl.BLOB;
					m_suggestedName = Model.Naming.MethodNaming.EntityAttributeMethodName(Method.Operation, Method.EntityName, ((CAttribute)m_parameter).Name);
					return this;
				}
				
				CIndex index = MatchedIndex();
				if (index != null) {
					m_parameter = index;
					m_implements = EEntityMethodImpl.INDEXLIST;
					m_suggestedName = Model.Naming.MethodNaming.EntityIndexMethodName(Method.Operation, Method.EntityName, ((CIndex)m_parameter).Name);
					return this;
				}

				CAttribute attr = MatchedAttribute();
				if (attr != null) {
					m_parameter = attr;
					m_implements = EEntityMethodImpl.ATTRLIST;
					m_suggestedName = Model.Naming.MethodNaming.EntityAttributeMethodName(Method.Operation, Method.EntityName, ((CAttribute)m_parameter).Name);
					return this;
				}

				CRelation fk = MatchedForeignKey();
				if (fk != null) {
					m_parameter = fk;
					m_implements = EEntityMethodImpl.FKLIST;
					m_suggestedName = Model.Naming.MethodNaming.EntityNodeMethodName(Method.Operation, Method.EntityName, ((CRelation)m_parameter).FkName());
					return this;
				}
			}
			// Reached with no entity or no match. Any earlier parameter is cleared so the
			// ImplementationOf tests all fail.
			m_parameter = null;
			m_implements = EEntityMethodImpl.DEFAULT;
			m_suggestedName = Model.Naming.MethodNaming.EntityMethodName(Method.Operation, Method.EntityName);
			return this;
		}

		// find the matching blob in the entity
		protected CAttribute MatchedBlob() 
		{
			// entity download with a blob return value named for an attribute
			if (Method.Operation == EOperation.opDownload && Method.ReturnSet.Count == 1 && !string.IsNullOrEmpty(Method.ReturnSet[0].AttributeName)) {
				return Entity.Attributes.Find(delegate(CAttribute a) {
					return !a.Deleted && a.DataType.HasValue && a.DataType.Value == EDataType.dtBlob 
										&& a.Name == Method.ReturnSet[0].AttributeName;});
			}
			// entity upload with an arg blob named for an attribute
			if (Method.Operation == EOperation.opUpload && Method.Arguments.Count == 2 && !string.IsNullOrEmpty(Method.Arguments[1].AttributeName)) {
				return Entity.Attributes.Find(delegate(CAttribute a) {
					return !a.Deleted && a.DataType.HasValue && a.DataType.Value == EDataType.dtBlob 
										&& a.Name == Method.Arguments[1].AttributeName;});
			}
			// no matches
			return null;
		}

		// find an index that matches
		protected CIndex MatchedIndex() 
		{
			if (Method.Operation == EOperation.opList) {
				List<CIndex> indexesLst = Entity.Indexes.FindAll(delegate(CIndex cmp) { return !cmp.Deleted; });
				foreach (CIndex index in indexesLst) {
					List<CIndexColumn> columns = index.Columns.FindAll(delegate(CIndexColumn cmp) { return !cmp.Deleted; });
					// An index can only match when its non-deleted columns equal the argument
					// count, in number and in order.
					if (columns.Count != Method.Arguments.Count)
						continue; // next index
					// Despite its name, this flag is set when a column differs. An index is
					// returned only when every column agrees positionally on attribute, FK name
					// and relation name.
					bool match = false;
					for (int col = 0; col < columns.Count; col++) {
						if (columns[col].AttributeName != Method.Arguments[col].AttributeName
							|| columns[col].FkName != Method.Arguments[col].NodeName
							|| columns[col].RelationName != Method.Arguments[col].RelationName) {
							match = true;
							break;  // break from index compare when mismatch is found - no need to continue
						}
					}
					if (!match)
						return index; // return the found index
				}
			}
			// nothing found
			return null;
		}

		// find the matching attribute
		protected CAttribute MatchedAttribute() 
		{
			// entity list with an arg attribute named for an attribute that must be unique, must exist, and no BLOB named for an attribute
			if (Method.Operation == EOperation.opList && Method.Arguments.Count == 1 && !string.IsNullOrEmpty(Method.Arguments[0].AttributeName)) {
				// Only non-deleted, non-blob attributes that are both unique and required can be a
				// single-argument list key. An unset flag counts as false.
				List<CAttribute> lst = Entity.Attributes.FindAll(delegate(CAttribute a) {
					return !a.Deleted && a.MustBeUnique.HasValue && a.MustBeUnique.Value && a.MustExist.HasValue && a.MustExist.Value 
										&& a.DataType.HasValue && a.DataType.Value != EDataType.dtBlob;});
				foreach (CAttribute attr in lst) {
					if (attr.Name == Method.Arguments[0].AttributeName)
						return attr;
				}
			}
			// no matches
			return null;
		}

		// find the matching relation fk
		protected CRelation MatchedForeignKey() 
		{
			if (Method.Operation == EOperation.opList && Method.Arguments.Count == 1 && !string.IsNullOrEmpty(Method.Arguments[0].RelationName) && !string.IsNullOrEmpty(Method.Arguments[0].NodeName)) {
				List<CRelation> lst = Model.Snapshot.Relations.FindAll(delegate(CRelation r) {
					// Only non-entity relations whose FK points at this entity. The argument must
					// name both the relation and its FK node.
					return !r.Deleted && !r.IsAnEntity() && r.FkEntityName().CompareTo(Entity.Name) == 0;});
				foreach (CRelation rel in lst) {
					if (rel.Name == Method.Arguments[0].RelationName && rel.FkName() == Method.Arguments[0].NodeName)
						return rel;
				}
			}
			// no matching relation
			return null;
		}
	}
}
