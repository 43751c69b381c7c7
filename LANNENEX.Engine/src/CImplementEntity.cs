/*
 * Generates the standard methods that expose one entity on one interface of a model. Implement
 * runs the generators in a fixed order: create, delete, get, set and list methods for the entity;
 * download and upload methods for blob attributes; filtered list methods by foreign key, unique
 * attribute and index; and finally the same five operations for relations that are entities and
 * involve this entity. Each generator first asks the model's method naming for the name it would
 * use and skips the method when Interface.NameIsFree reports that name taken, so a method whose
 * name already exists is not generated again.
 */
using System;

namespace LANNENEX.Engine
{
	/// <summary>
	/// A helper class for implementing entites in an interface
	/// </summary>
	public class CImplementEntity
	{
        #region Members

        private CModel m_model;
		private CInterface m_interface;
		private CEntity m_entity;

        #endregion Members

        #region Properties

        public CModel Model => m_model;
        public CInterface Interface => m_interface;
        public CEntity Entity => m_entity;

        #endregion Properties

        /// <summary>
        /// Creates default methods for CRUD operations and listing an entity
        /// </summary>
        public void Implement()
        {
            // Order matters only through names. Each step checks NameIsFree against methods
            // already on the interface, so a name taken by an earlier step makes a later step skip
            // its method.
            AddEntityDefaultMethods();
            AddEntityBlobMethods();
            AddEntityListByForeginKeyMethods();
            AddEntityListByUniqueAttributeMethods();
            AddEntityListByIndexMethods();
            AddRelationsDefaultMethods();
        }

		public CImplementEntity(CModel model, CInterface interf, CEntity entity)
		{
			m_model = model;
			m_interface = interf;
			m_entity = entity;
		}

		protected CImplementEntity()
		{
		}

		/// <summary>
		/// Creates default methods for CRUD operations and listing an entity
		/// </summary>
		protected void AddEntityDefaultMethods()
		{
			AddEntityDefaultMethod(EOperation.opNew);
			AddEntityDefaultMethod(EOperation.opDelete);
			AddEntityDefaultMethod(EOperation.opGet);
			AddEntityDefaultMethod(EOperation.opSet);
			AddEntityDefaultMethod(EOperation.opList);
		}

		/// <summary>
		/// The method is added only when the name the convention gives for this operation and
		/// entity is still free.
		/// </summary>
		protected void AddEntityDefaultMethod(EOperation op)
		{
			if (Interface.NameIsFree(Model.Naming.MethodNaming.EntityMethodName(op, Entity.Name)))
				Interface.AddEntityMethod(Model, op, Entity);
		}

		/// <summary>
		/// Creates Upload Download methods of blob attributes
		/// </summary>
		protected void AddEntityBlobMethods()
		{
			// Only non-deleted attributes whose data type is set and is dtBlob get methods.
			// Download and upload are checked separately, so one can be added without the other.
			foreach (CAttribute a in Entity.Attributes)
				if (!a.Deleted && a.DataType != null && a.DataType.Value == EDataType.dtBlob)
				{
					if (Interface.NameIsFree(Model.Naming.MethodNaming.EntityAttributeMethodName(EOperation.opDownload, Entity.Name, a.Name)))
						Interface.AddLargeAttributeMethod(Model, Entity, EOperation.opDownload, a);
					if (Interface.NameIsFree(Model.Naming.MethodNaming.EntityAttributeMethodName(EOperation.opUpload, Entity.Name, a.Name)))
						Interface.AddLargeAttributeMethod(Model, Entity, EOperation.opUpload, a);
				}
		}

        /// <summary>
        /// Creates default methods for conditional entity lists by foreign key
        /// </summary>
        protected void AddEntityListByForeginKeyMethods()
        {
            // Only non-deleted relations that are not entities themselves, and whose foreign-key
            // entity name equals this entity's name by string.CompareTo, get a method.
            foreach (CRelation relation in Model.Snapshot.Relations)
                if (!relation.Deleted && !relation.IsAnEntity() && relation.FkEntityName().CompareTo(Entity.Name) == 0)
                {
                    string baseMethodName = Model.Naming.MethodNaming.EntityNodeMethodName(EOperation.opList, Entity.Name, relation.FkName());
                    if (Interface.NameIsFree(baseMethodName))
                    {
                        // The method is created as a list method and then given a name the
                        // interface derives from baseMethodName.
                        CEntityMethod em = Interface.AddEntityMethod(Model, EOperation.opList, Entity);
                        em.Name = Interface.NewMethodName(baseMethodName);

                        CArgument id = em.AddArgumentRelation(Model, relation.Name, relation.FkName());
                        // For FkName customer and an argument named customerId, the text parsed is
                        // "customer".@id=@in."customerId", which filters rows by the referenced id
                        // passed in.
                        em.FilterBy = new Parser.CParser("\"" + relation.FkName() + "\".@id=@in.\"" + id.Name + "\"").RefactorTop();
                    }
                }
        }

        /// <summary>
        /// Creates default methods for conditional entity lists by unique attributes
        /// </summary>
        protected void AddEntityListByUniqueAttributeMethods()
        {
            foreach (CAttribute att in Entity.Attributes)
                if (!att.Deleted && att.DataType != null && att.DataType.Value != EDataType.dtBlob && att.MustBeUnique != null && att.MustBeUnique.Value)
                {
                    string baseMethodName = Model.Naming.MethodNaming.EntityAttributeMethodName(EOperation.opList, Entity.Name, att.Name);
                    if (Interface.NameIsFree(baseMethodName))
                    {
                        CEntityMethod em = Interface.AddEntityMethod(Model, EOperation.opList, Entity);
                        em.Name = Interface.NewMethodName(baseMethodName);

                        // When no argument comes back, the method is kept without a filter.
                        CArgument arg = em.AddArgumentAttribute(Model, att.Name);
                        if (arg != null)
                            em.FilterBy = new Parser.CParser("\"" + att.Name + "\"=@in.\"" + arg.Name + "\"").RefactorTop();
                    }
                }
        }

        /// <summary>
        /// Creates default methods for entity lists based on indexes
        /// </summary>
        protected void AddEntityListByIndexMethods()
        {
            foreach (CIndex idx in Entity.Indexes)
                if (!idx.Deleted)
                {
                    string baseMethodName = Model.Naming.MethodNaming.EntityIndexMethodName(EOperation.opList, Entity.Name, idx.Name);
                    if (Interface.NameIsFree(baseMethodName))
                    {
                        CEntityMethod em = Interface.AddEntityMethod(Model, EOperation.opList, Entity);
                        em.Name = Interface.NewMethodName(baseMethodName);

                        // Conditions from each usable column are joined with " and ", for example
                        // "code"=@in."code" and "owner".@id=@in."owner".
                        string args = string.Empty;
                        foreach (CIndexColumn c in idx.Columns)
                            if (!c.Deleted)
                            {
                                // A column with an attribute name is treated as an attribute, and
                                // its foreign key is used only when no attribute name is set.
                                if (!string.IsNullOrEmpty(c.AttributeName))
                                {
                                    CArgument arg = em.AddArgumentAttribute(Model, c.AttributeName);
                                    if (arg != null)
                                        args += (!string.IsNullOrEmpty(args) ? " and " : "") + "\"" + c.AttributeName + "\"=@in.\"" + arg.Name + "\"";
                                }
                                else
                                    if (!string.IsNullOrEmpty(c.FkName))
                                    {
                                        CArgument arg = em.AddArgumentRelation(Model, c.RelationName, c.FkName);
                                        if (arg != null)
                                            args += (!string.IsNullOrEmpty(args) ? " and " : "") + "\"" + c.FkName + "\".@id=@in.\"" + arg.Name + "\"";
                                    }
                            }

                        // When no column produced an argument, the list method stays unfiltered.
                        if (!string.IsNullOrEmpty(args))
                            em.FilterBy = new Parser.CParser(args).RefactorTop();
                    }
                }
        }

        /// <summary>
        /// Creates default methods for CRUD operations and listing a relation
        /// </summary>
        protected void AddRelationsDefaultMethods()
		{
			// Only non-deleted relations that are entities and relate to this entity get their
			// five methods.
			foreach (CRelation relation in Model.Snapshot.Relations)
				if (!relation.Deleted && relation.EntityRelated(Entity) && relation.IsAnEntity())
				{
					AddRelationDefaultMethod(EOperation.opNew, relation);
					AddRelationDefaultMethod(EOperation.opDelete, relation);
					AddRelationDefaultMethod(EOperation.opGet, relation);
					AddRelationDefaultMethod(EOperation.opSet, relation);
					AddRelationDefaultMethod(EOperation.opList, relation);
				}
		}

		protected void AddRelationDefaultMethod(EOperation op, CRelation relation)
		{
			// The method is added only when the name the convention gives for this operation and
			// relation is still free.
			if (Interface.NameIsFree(Model.Naming.MethodNaming.RelationMethodName(op, relation.Name)))
				Interface.AddRelationMethod(Model, op, relation);
		}
	}
}
