/*
 * Binds a model method to one entity and one operation. It loads and saves the method as
 * lannenex:entityMethod XML and writes its HTML description. It fills the argument and return
 * lists from the entity's attributes, specializations and relations. Its event handlers keep those
 * lists, the method text and the method name in step when model elements are renamed or deleted.
 * Each handler first checks that the event concerns EntityName and otherwise does nothing. A
 * method whose Name still equals the name CEntityImplementation suggests is treated as generated
 * and is renamed together with its source element.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{
    /////////////////////////////////////////////////////////////////////////
    // Entity Method
    //

    public class CEntityMethod : CMethod
    {
        // Implementation
        private string m_entityName						= string.Empty;
		/// <summary>
		/// Like the empty m_entityName, opUnknown marks "not read yet": FromXML throws on a second
		/// operation element only while this value has been replaced.
		/// </summary>
		private EOperation m_operation					= EOperation.opUnknown;

        // Construction
        public CEntityMethod()
        {
        }

        // Methods
        public string EntityName
        {
            get
            {
                return m_entityName;
            }
            // Every assignment marks the element Dirty, even one that repeats the current value.
            // FromXML assigns through this setter and clears the flag when loading ends.
            set
            {
                m_entityName				= value;
                Dirty						= true;
            }
        }

        public EOperation Operation
        {
            get
            {
                return m_operation;
            }
            set
            {
                // Marks the element Dirty the same way as EntityName, so a changed operation
                // counts as unsaved.
                m_operation					= value;
                Dirty						= true;
            }
        }

		/// <summary>
		/// Builds a CEntityImplementation for this method and returns its SuggestedName. The event
		/// handlers compare Name with this value to decide whether the method still carries its
		/// generated name and should follow a rename.
		/// </summary>
		public override string SuggestName(CModel model)
		{
			return (new CEntityImplementation(model, this)).Implementation().SuggestedName;
		}

        /// <summary>
        /// Passes the entity object to CEntityImplementation explicitly. OnRenameEntityEvent calls
        /// it after EntityName has already been set to the new name.
        /// </summary>
        protected string SuggestName(CModel model, CEntity entity)
        {
            return (new CEntityImplementation(model, this, entity)).Implementation().SuggestedName;
        }

		public override void FromXML(CXmlReader reader, XmlNode node)
        {
            // Parse the XML sub-tree to populate this CEntityMethod, noting that the supplied 
            // XmlReader can be used to raise name resolution errors without throwing exceptions
			if(node.Name.CompareTo("lannenex:entityMethod") != 0 || node.NodeType != XmlNodeType.Element)
			{
				// A wrong element name or a non-element node stops the load with an exception.
				// Unknown children are only reported through reader.Raise further down.
				throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
			}
			foreach(XmlNode childNode in node.ChildNodes)
			{
				// Text, whitespace and comment children are skipped, so formatting inside the
				// element does not matter.
				if(childNode.NodeType != XmlNodeType.Element) continue;
				switch(childNode.Name)
				{
					case "lannenex:ignoreFK" :
						// Obsolete, exists in legacy models and is ignored
						break;
					case "lannenex:entityName" :
						// An empty EntityName means no entityName element has been read yet, so a
						// second occurrence throws. An element with empty text leaves the name
						// empty, and the check after the loop then throws.
						if(EntityName != string.Empty)
							throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " in " + node.Name + "!");
						EntityName = childNode.InnerText;
						break;
					case "lannenex:operation" :
						if(Operation != EOperation.opUnknown)
							throw new CModelException(GetType().Name + ": multiple occurances of " + childNode.Name + " in " + node.Name + "!");
						// A second lannenex:operation throws only if the first one set a value
						// other than opUnknown.
						Operation = EOperationInnerText(childNode);
						break;
					case "lannenex:returnSet" :
						// Return and argument lists are parsed by the base class with the same
						// reader, so name resolution problems are reported there without aborting.
						ReturnSetFromXML(reader, childNode);
						break;
					case "lannenex:argumentList" :
						ArgumentListFromXML(reader, childNode);
						break;
					case "lannenex:filterBy" :
						// filterBy and orderBy have no duplicate check, so a later occurrence
						// overwrites an earlier one.
						FilterBy = childNode.InnerText;
						break;
					case "lannenex:orderBy" :
						OrderBy = childNode.InnerText;
						break;
					case "lannenex:extendedQuery" :
						ExtendedQuery = BoolInnerText( childNode );
						break;
					default :
						// An unknown child is reported and skipped, and parsing continues with the
						// next sibling.
						reader.Raise(GetType().Name + ": unknown element " + childNode.Name + " in " + node.Name + "!");
						break;
				}
			}
            // Verify that mandatory attributes were found in the source XML
            if(this.EntityName == string.Empty)
            {
                // Only entityName is mandatory. A method with no operation element loads with
                // opUnknown.
                throw new CModelException(this.GetType().Name+ ": element lannenex:entityName missing or empty");
            }

            // Not Dirty - the version of this was loaded from persistent storage (it is the current definition)
            DirtyContainer(false);
        }

        public override void ToXML(CXmlWriter  writer)
        {
            // Write start element
			writer.WriteStartElement("lannenex:entityMethod");

            // write child elements
			writer.WriteElementString("lannenex:entityName", EntityName);
			// Children are written in a fixed order: entityName, operation, parameter lists, then
			// the optional elements. FromXML accepts them in any order.
			writer.WriteElementString("lannenex:operation", TextEOperation(Operation));
			ParameterListsToXML(writer);

			// A null FilterBy is omitted entirely, while an empty string is written as an empty
			// element and reads back as empty text.
			if(FilterBy != null)
			{
				writer.WriteElementString("lannenex:filterBy", FilterBy);
			}

			if(OrderBy != null)
			{
				writer.WriteElementString("lannenex:orderBy", OrderBy);
			}

			// extendedQuery is written only when true, so a false value and a missing element load
			// the same way.
			if(ExtendedQuery)
			{
				writer.WriteElementString( "lannenex:extendedQuery", ExtendedQuery.ToString() );
			}

			writer.WriteEndElement();

            // Not Dirty - the persisted version is now the current definition
            DirtyContainer(false);
        }

		public override void ToDocument(CHtmlWriter writer)
		{
            CModelElement parent = writer.Parent;
            writer.Parent = this;
            writer.WriteLine( "<div class=\"entitiyMethod\">" );
            // Links to an anchor named "entity." followed by EntityName. For example, entity Order
            // gives href "#entity.Order".
            writer.WriteLine( "<div class=\"entityMethodOperation\">Performs a " + TextEOperation( Operation ) + "-operation on entity <a href=\"#entity." + EntityName + "\">" + EntityName + "</a></div>" );
			if( FilterBy != null )
			{
				// The filter expression is passed through writer.Encode before it goes into the
				// HTML.
				writer.WriteLine( "<div class=\"entityMethodFilter\">The result set is filtered by: " + writer.Encode( FilterBy ) + "</div>" );
			}

			if( OrderBy != null )
			{
				writer.WriteLine( "<div class=\"entityMethodOrder\">The result set is ordered by: " + OrderBy + "</div>" );
			}
            
			if( ExtendedQuery )
			{
				writer.WriteLine( "<div class=\"entityMethodExtended\">This method support run-time extension of the query!</div>" );
			}

			// The base output, including the parameter lists, is written inside this method's div,
			// before the closing tag.
			base.ToDocument( writer );
            writer.WriteLine( "</div>" );
            writer.Parent = parent;
		}

        /// <summary>
        /// A null name, or a name equal to the current EntityName, leaves the method untouched.
        /// </summary>
        public void ChangeEntity(CModel model, string newEntityName)
        {
            if(newEntityName != null && newEntityName.CompareTo(this.EntityName) != 0)
			{
                // Arguments are deleted by name from the last index down to 0, so each removal
                // cannot shift an item that has not been visited yet. Returns are handled the same
                // way.
                for( int index = this.Arguments.Count - 1;  0 <= index;  --index )
			    {
                    DeleteArgument( model, this.Arguments[ index ].Name );
			    }
                
                for( int index = this.ReturnSet.Count - 1; 0 <= index; --index )
			    {
                    DeleteReturn( model, this.ReturnSet[ index ].Name );
			    }
			    
			    // The filter and order texts are cleared together with the parameters, and the
			    // entity name is switched only after all of them are gone.
			    FilterBy = null;
			    OrderBy = null;            

                this.EntityName = newEntityName;
            }
        }

		public override void SendEvent(CModelEvent modelEvent)
		{
			base.SendEvent ( modelEvent );
		}

        #region implement virtual events, method only

        protected override void OnRenameEntityEvent(CModelEvent modelEvent)
		{
			// The event's Element still carries the old entity name, so the match against
			// EntityName is made before anything is renamed.
			CRenameEntityEvent renameEvent		= (CRenameEntityEvent)modelEvent;
			CEntity entity						= (CEntity)modelEvent.Element;

			if(entity.Name.CompareTo(EntityName) == 0)
			{
				TrySetText(ETTMStackOperation.RenameObject, EntityName, null, renameEvent.NewName);
				// Tags built from the entity name plus "ID" are renamed on both the output and
				// input side. For example, renaming Customer to Client turns CustomerID into
				// ClientID under "@out" and "@in".
				TrySetText(ETTMStackOperation.RenameTag, "@out", entity.Name+"ID", renameEvent.NewName+"ID");
				TrySetText(ETTMStackOperation.RenameTag, "@in", entity.Name+"ID", renameEvent.NewName+"ID");

				// The suggestion is computed while EntityName is still the old name, which tells
				// whether Name was generated for the old entity.
				if(Name.CompareTo(SuggestName(modelEvent.Model)) == 0)
				{
					EntityName							= renameEvent.NewName;
					// The rename event is fired before Name is assigned, so listeners receive the
					// method while it still has its old name. The new name is then computed again
					// for the same entity.
					modelEvent.Model.FireEvent(new CRenameMethodEvent(this, SuggestName(modelEvent.Model, entity)));
					Name								= SuggestName(modelEvent.Model, entity);
				}
				else
				{
					EntityName							= renameEvent.NewName;
				}
			}
		}
		
		protected override void OnDeleteAttributeEvent(CModelEvent modelEvent)
		{
			CDeleteAttributeEvent deleteEvent	= (CDeleteAttributeEvent)modelEvent;
			CAttribute attribute				= (CAttribute)modelEvent.Element;
			// The owning entity comes from the event's Parent rather than from the attribute
			// itself.
			CEntity entity						= deleteEvent.Parent as CEntity;

			if(entity.Name.CompareTo(EntityName) == 0)
			{
				// The attribute's tag is removed both with the entity name as qualifier and
				// unqualified.
				TrySetText(ETTMStackOperation.DeleteTag, entity.Name, attribute.Name, null);
				TrySetText(ETTMStackOperation.DeleteTag, null, attribute.Name, null);

				// Each pass looks up the first return bound to the attribute, removes its "@out"
				// tag, fires a delete event and removes it from the list. The loop repeats the
				// lookup instead of using foreach, because the list changes while it runs.
				// Arguments follow the same pattern after all returns are gone.
				CReturn returnSetArg				= ReturnSet.Find(new CModelFinder(attribute.Name).FindReturnByAttribute);
				while(returnSetArg != null)
				{
					TrySetText(ETTMStackOperation.DeleteTag, "@out", returnSetArg.Name, null);
					modelEvent.Model.FireEvent(new CDeleteReturnEvent(returnSetArg));
					ReturnSet.Remove(returnSetArg);
					returnSetArg						= ReturnSet.Find(new CModelFinder(attribute.Name).FindReturnByAttribute);
				}
				
				CArgument argumentListArg			= Arguments.Find(new CModelFinder(attribute.Name).FindArgumentByAttribute);
				while(argumentListArg != null)
				{
					TrySetText(ETTMStackOperation.DeleteTag, "@in", argumentListArg.Name, null);
					modelEvent.Model.FireEvent(new CDeleteArgumentEvent(argumentListArg));
					Arguments.Remove(argumentListArg);
					argumentListArg						= Arguments.Find(new CModelFinder(attribute.Name).FindArgumentByAttribute);
				}
			}
		}

		protected override void OnRenameIndexEvent(CModelEvent modelEvent)
		{
			CRenameIndexEvent renameEvent		= (CRenameIndexEvent)modelEvent;
			CIndex index						= (CIndex)renameEvent.Element;
			// The entity is found by searching the snapshot for the entity that owns the renamed
			// index.
			CEntity entity						= renameEvent.Model.Snapshot.Entities.Find(
				new CModelFinderByRef(index).FindEntityByIndex
				);

			if(entity.Name.CompareTo(EntityName) == 0)
			{
				CEntityImplementation suggested		= (new CEntityImplementation(modelEvent.Model, this)).Implementation();

				// If this method was generated for the index, rename it as well
				if(suggested.ImplementationOf(index) && Name.CompareTo(suggested.SuggestedName) == 0)
				{
					// The method is renamed only when it implements this index and still has its
					// suggested name. The new name comes from the model's naming rules, built from
					// operation, entity and new index name.
					string newMethodName = modelEvent.Model.Naming.MethodNaming.EntityIndexMethodName(this.Operation, EntityName, renameEvent.NewName);
                    modelEvent.Model.FireEvent(new CRenameMethodEvent(this, newMethodName));
					Name = newMethodName;
				}
			}
		}

		protected override void OnRenameAttributeEvent(CModelEvent modelEvent)
		{
			CRenameAttributeEvent renameEvent		= (CRenameAttributeEvent)modelEvent;
			CAttribute attribute					= (CAttribute)renameEvent.Element;
			CEntity entity							= renameEvent.Parent as CEntity;

			if(entity.Name.CompareTo(EntityName) == 0)
			{
				// The suggestion is taken before any parameter is changed, so it reflects the
				// attribute's old name.
				CEntityImplementation suggested		= (new CEntityImplementation(modelEvent.Model, this)).Implementation();

				// If this method was generated for the attribute, rename it as well
				if(suggested.ImplementationOf(attribute) && Name.CompareTo(suggested.SuggestedName) == 0)
				{
					string newMethodName = modelEvent.Model.Naming.MethodNaming.EntityAttributeMethodName(this.Operation, EntityName, renameEvent.NewName);
                    modelEvent.Model.FireEvent(new CRenameMethodEvent(this, newMethodName));
					Name = newMethodName;
				}

				// The attribute tag is renamed both with the entity name as qualifier and
				// unqualified, as in OnDeleteAttributeEvent.
				TrySetText(ETTMStackOperation.RenameTag, entity.Name, attribute.Name, renameEvent.NewName);
				TrySetText(ETTMStackOperation.RenameTag, null, attribute.Name, renameEvent.NewName);

				foreach(CReturn returnSetArg in ReturnSet)
				{
					if(returnSetArg.AttributeName != null && returnSetArg.AttributeName.CompareTo(attribute.Name) == 0)
					{
						// Only a return whose name still equals its own suggestion is treated as
						// generated and renamed. A hand-named return keeps its name.
						if(returnSetArg.Name.CompareTo(returnSetArg.SuggestName(renameEvent.Model)) == 0)
						{
							// If we must change the Arg's name
							string suggestedReturnArgName			= SuggestedNewNameByAttribute(modelEvent.Model, returnSetArg, renameEvent.NewName);
							// Make sure the new name is unique
							if(ReturnSet.Find(new CModelFinder(suggestedReturnArgName).FindReturn) == null)
							{
								TrySetText(ETTMStackOperation.RenameTag, "@out", returnSetArg.Name, suggestedReturnArgName);
								modelEvent.Model.FireEvent(new CRenameReturnEvent(returnSetArg, suggestedReturnArgName));
								returnSetArg.Name							= suggestedReturnArgName;
							}
						}
						// The attribute link is updated for every matching return, whether or not
						// its name changed.
						returnSetArg.AttributeName					= renameEvent.NewName;
					}
				}
				
				foreach(CArgument argumentListArg in Arguments)
				{
					if(argumentListArg.AttributeName != null && argumentListArg.AttributeName.CompareTo(attribute.Name) == 0)
					{
						// Arguments follow the same rules as returns: they are renamed only if
						// generated and only when the new name is unused, and their attribute link
						// is always updated.
						if(argumentListArg.Name.CompareTo(argumentListArg.SuggestName(renameEvent.Model)) == 0)
						{
							// If we must change the Arg's name
							string suggestedArgumentArgName		= SuggestedNewNameByAttribute(modelEvent.Model, argumentListArg, renameEvent.NewName);

							// Make sure the new name is unique
							if(Arguments.Find(new CModelFinder(suggestedArgumentArgName).FindArgument) == null)
							{
								TrySetText(ETTMStackOperation.RenameTag, "@in", argumentListArg.Name, suggestedArgumentArgName);
								modelEvent.Model.FireEvent(new CRenameArgumentEvent(argumentListArg, suggestedArgumentArgName));
								argumentListArg.Name					= suggestedArgumentArgName;
							}
						}
						argumentListArg.AttributeName					= renameEvent.NewName;
					}
				}
			}
		}

		protected override void OnDeleteSpecializationEvent(CModelEvent modelEvent)
		{
			CDeleteSpecializationEvent deleteEvent	= (CDeleteSpecializationEvent)modelEvent;
			CSpecialization specialization			= (CSpecialization)deleteEvent.Element;

			// This applies only when this method's entity is the sub-entity of the deleted
			// specialization. The "@id" tag under the super-entity name is then removed.
			if(specialization.SubEntity.CompareTo(EntityName) == 0)
			{				
				TrySetText(ETTMStackOperation.DeleteTag, specialization.SuperEntity, "@id", null);

				// Cascade delete all arguments/returns having the specialization
				CReturn returnSetItem				= this.ReturnSet.Find(new CModelFinder(specialization.Name).FindReturnBySpecialization);
				// Returns and then arguments bound to the specialization are removed one at a
				// time, with a delete event each and a fresh lookup after each removal.
				while(returnSetItem != null)
				{
					TrySetText(ETTMStackOperation.DeleteTag, "@out", returnSetItem.Name, null);
					modelEvent.Model.FireEvent(new CDeleteReturnEvent(returnSetItem));
					this.ReturnSet.Remove(returnSetItem);
					returnSetItem						= this.ReturnSet.Find(new CModelFinder(specialization.Name).FindReturnBySpecialization);
				}

				CArgument argumentListItem			= this.Arguments.Find(new CModelFinder(specialization.Name).FindArgumentBySpecialization);
				while(argumentListItem != null)
				{
					TrySetText(ETTMStackOperation.DeleteTag, "@in", argumentListItem.Name, null);
					modelEvent.Model.FireEvent(new CDeleteArgumentEvent(argumentListItem));
					this.Arguments.Remove(argumentListItem);
					argumentListItem					= this.Arguments.Find(new CModelFinder(specialization.Name).FindArgumentBySpecialization);
				}
			}
		}

		protected override void OnDeleteRelationEvent(CModelEvent modelEvent)
		{
			CDeleteRelationEvent deleteEvent	= (CDeleteRelationEvent)modelEvent;
			CRelation relation					= (CRelation)deleteEvent.Element;

			// This applies only when this method's entity is the foreign-key side of the deleted
			// relation. The "@id" tag under the foreign-key name is then removed.
			if(relation.FkEntityName().CompareTo(EntityName) == 0)
			{				
				TrySetText(ETTMStackOperation.DeleteTag, relation.FkName(), "@id", null);

				// Cascade delete all arguments/returns refering to the deleted relation					
				CReturn returnSetItem				= this.ReturnSet.Find(new CModelFinder(relation.Name).FindReturnByRelation);
				// Parameters bound to the relation are removed by the same repeat-lookup loop as
				// in OnDeleteSpecializationEvent.
				while(returnSetItem != null)
				{
					TrySetText(ETTMStackOperation.DeleteTag, "@out", returnSetItem.Name, null);
					modelEvent.Model.FireEvent(new CDeleteReturnEvent(returnSetItem));
					this.ReturnSet.Remove(returnSetItem);
					returnSetItem						= this.ReturnSet.Find(new CModelFinder(relation.Name).FindReturnByRelation);
				}

				CArgument argumentListItem			= this.Arguments.Find(new CModelFinder(relation.Name).FindArgumentByRelation);
				while(argumentListItem != null)
				{
					TrySetText(ETTMStackOperation.DeleteTag, "@in", argumentListItem.Name, null);
					modelEvent.Model.FireEvent(new CDeleteArgumentEvent(argumentListItem));
					this.Arguments.Remove(argumentListItem);
					argumentListItem					= this.Arguments.Find(new CModelFinder(relation.Name).FindArgumentByRelation);
				}
			}
		}
		
		protected override void OnRenameSpecializationEvent(CModelEvent modelEvent)
		{
			CRenameSpecializationEvent renameEvent	= (CRenameSpecializationEvent)modelEvent;
			CSpecialization specialization			= (CSpecialization)renameEvent.Element;

			// A specialization rename only updates the stored specialization names on parameters.
			// No text, tag or parameter name changes.
			if(specialization.SubEntity.CompareTo(EntityName) == 0)
			{
				foreach(CReturn returnItem in ReturnSet)
				{
					if(returnItem.SpecializationName != null && returnItem.SpecializationName.CompareTo(specialization.Name) == 0)
					{
						returnItem.SpecializationName = renameEvent.NewName;
					}
				}
				
				foreach(CArgument argumentItem in Arguments)
				{
					if(argumentItem.SpecializationName != null && argumentItem.SpecializationName.CompareTo(specialization.Name) == 0)
					{
						argumentItem.SpecializationName = renameEvent.NewName;
					}
				}
			}
		}

		protected override void OnRenameRelationEvent(CModelEvent modelEvent)
		{
			CRenameRelationEvent renameEvent	= (CRenameRelationEvent)modelEvent;
			CRelation relation					= (CRelation)renameEvent.Element;

			// A relation rename likewise only updates the stored relation names on returns and
			// arguments.
			if(relation.FkEntityName().CompareTo(EntityName) == 0)
			{
				foreach(CReturn returnItem in ReturnSet)
				{
					if(returnItem.RelationName != null && returnItem.RelationName.CompareTo(relation.Name) == 0)
					{
						returnItem.RelationName = renameEvent.NewName;
					}
				}
				
				foreach(CArgument argumentItem in Arguments)
				{
					if(argumentItem.RelationName != null && argumentItem.RelationName.CompareTo(relation.Name) == 0)
					{
						argumentItem.RelationName = renameEvent.NewName;
					}
				}	
			}
		}
		
		protected override void OnRenameNodeEvent(CModelEvent modelEvent)
		{
			CRenameNodeEvent renameEvent		= (CRenameNodeEvent)modelEvent;
			CNode node							= (CNode)renameEvent.Element;
			// The renamed node belongs to the relation carried as the event's Parent, and
			// node.Name is still the old name.
			CRelation relation					= (CRelation)renameEvent.Parent;

			if(relation.FkEntityName().CompareTo(EntityName) == 0)
			{
				CEntityImplementation suggested		= (new CEntityImplementation(renameEvent.Model, this)).Implementation();

				// If this method was generated for the relation, rename it as well
				if(Name.CompareTo(suggested.SuggestedName) == 0 && suggested.ImplementationOf(relation))
				{
					// If the foreign-key node is renamed, the name is built from EntityName and
					// the new node name. Otherwise the new name takes the entity position and the
					// foreign-key name the last one.
					string newMethodName	= (relation.FkName() == node.Name) ? 
						modelEvent.Model.Naming.MethodNaming.EntityNodeMethodName(Operation, EntityName, renameEvent.NewName) :
						modelEvent.Model.Naming.MethodNaming.EntityNodeMethodName(Operation, renameEvent.NewName, relation.FkName());

                    modelEvent.Model.FireEvent(new CRenameMethodEvent(this, newMethodName));
					Name = newMethodName;
				}

				// Text and parameters change only when the foreign-key node itself is renamed.
				// Renaming the other node affects at most the method name above.
				if(relation.FkName() == node.Name)
				{
					TrySetText(ETTMStackOperation.RenameObject, relation.FkName(), "@id", renameEvent.NewName);
					
					foreach(CReturn returnItem in ReturnSet)
					{
						// A return must match both the relation and the old node name. It is then
						// renamed with the same generated-name and uniqueness rules used for
						// attributes.
						if(returnItem.RelationName != null && returnItem.NodeName != null && returnItem.RelationName.CompareTo(relation.Name) == 0 && returnItem.NodeName.CompareTo(node.Name) == 0)
						{
							if(returnItem.Name.CompareTo(returnItem.SuggestName(renameEvent.Model)) == 0)
							{
								// If we must change the Arg's name
								string suggestedReturnArgName			= SuggestedNewNameByRelation(modelEvent.Model, returnItem, relation.Name, renameEvent.NewName);

								// Make sure the new name is unique
								if(ReturnSet.Find(new CModelFinder(suggestedReturnArgName).FindReturn) == null)
								{
									TrySetText(ETTMStackOperation.RenameTag, "@out", returnItem.Name, suggestedReturnArgName);
									modelEvent.Model.FireEvent(new CRenameReturnEvent(returnItem, suggestedReturnArgName));
									returnItem.Name							= suggestedReturnArgName;
								}
							}
							returnItem.NodeName							= renameEvent.NewName;
						}
					}
					
					foreach(CArgument argumentItem in Arguments)
					{
						// Arguments are matched on relation and node and renamed under the same
						// rules as returns.
						if(argumentItem.RelationName != null && argumentItem.NodeName != null && argumentItem.RelationName.CompareTo(relation.Name) == 0 && argumentItem.NodeName.CompareTo(node.Name) == 0)
						{
							if(argumentItem.Name.CompareTo(argumentItem.SuggestName(renameEvent.Model)) == 0)
							{
								// If we must change the Arg's name
								string suggestedArgumentArgName		= SuggestedNewNameByRelation(modelEvent.Model, argumentItem, relation.Name, renameEvent.NewName);

								// Make sure the new name is unique
								if(Arguments.Find(new CModelFinder(suggestedArgumentArgName).FindArgument) == null)
								{
									TrySetText(ETTMStackOperation.RenameTag, "@in", argumentItem.Name, suggestedArgumentArgName);
									modelEvent.Model.FireEvent(new CRenameArgumentEvent(argumentItem, suggestedArgumentArgName));
									argumentItem.Name					= suggestedArgumentArgName;
								}
							}
							argumentItem.NodeName						= renameEvent.NewName;
						}
					}	
				}
			}
		}
		#endregion

		public void AddMethodGetByRelationParameters(CModel model, CRelation relation)
		{
			// Relations whose foreign-key entity is another entity add nothing. Otherwise the
			// method gets the relation as an argument plus the ID and the full return set.
			if(relation.FkEntityName() == EntityName)
			{
				AddArgumentRelation(
					model, 
					relation.Name, 
					relation.FkName()
					);
				AddReturnID (model);
				AddAttributesToMethodReturnSet(model);
				AddSpecializationsToMethodReturnSet(model);
				AddRelationsToMethodReturnSet(model);
			}
		}

		/// <summary>
		/// Fills parameters according to the operation. opNew returns the ID and takes required
		/// attributes and relations. opGet takes the ID and returns everything. opDelete takes only
		/// the ID. opSet takes the ID plus all attributes and relations. opList returns everything.
		/// opUpload, opDownload and opUnknown add nothing here.
		/// </summary>
		public void AddAllMethodParameters(CModel model)
		{
			switch(Operation)
			{
				case EOperation.opNew :
					AddReturnID (model);
					AddAttributesToMethodArguments(model, true);
					AddSpecializationsToMethodArguments(model);
					AddRelationsToMethodArguments(model, true);
					break;
				case EOperation.opGet :
					AddArgumentID (model);
					AddReturnID (model);
					AddAttributesToMethodReturnSet(model);
					AddSpecializationsToMethodReturnSet(model);
					AddRelationsToMethodReturnSet(model);
					break;
				case EOperation.opDelete :
					AddArgumentID (model);
					break;
				case EOperation.opSet :
					AddArgumentID (model);
					AddAttributesToMethodArguments(model, false);
					AddSpecializationsToMethodArguments(model);
					AddRelationsToMethodArguments(model, false);
					break;
				case EOperation.opUpload :
				case EOperation.opDownload :
					break;
				case EOperation.opList :
					AddReturnID (model);
					AddAttributesToMethodReturnSet(model);
					AddSpecializationsToMethodReturnSet(model);
					AddRelationsToMethodReturnSet(model);
					break;
			}
		}

		/// <summary>
		/// opNew ignores the given attributes and fills parameters as AddAllMethodParameters does.
		/// get, set and list use exactly the listed attributes. Download and upload read
		/// attributes[0], so an empty array throws IndexOutOfRangeException.
		/// </summary>
		public void AddSpecificMethodParameters(CModel model, params CAttribute[] attributes)
		{
			EOperation operation				= Operation;
			switch(operation)
			{
				case EOperation.opNew :
					AddReturnID (model);
					AddAttributesToMethodArguments(model, true);
					AddSpecializationsToMethodArguments(model);
					AddRelationsToMethodArguments(model, true);
					break;
				case EOperation.opGet :
					AddArgumentID (model);
					AddReturnID (model);
					foreach(CAttribute attr in attributes)
					{
						AddReturnAttribute(model, attr.Name);
					}
					break;
				case EOperation.opDelete :
					AddArgumentID (model);
					break;
				case EOperation.opSet :
					AddArgumentID (model);
					foreach(CAttribute atr in attributes)
					{
						AddArgumentAttribute(model, atr.Name);
					}
					break;
				case EOperation.opList :
					AddReturnID (model);
					foreach(CAttribute attr in attributes)
					{
						AddReturnAttribute(model, attr.Name);
					}
					break;
				case EOperation.opDownload :
					AddArgumentID (model);
					AddReturnAttribute(model, attributes[0].Name);
					break;
				case EOperation.opUpload :
					AddArgumentID (model);
					AddArgumentAttribute(model, attributes[0].Name);
					break;
			}
		}

		protected void AddAttributesToMethodReturnSet(CModel model)
		{
			// EntityName must name an entity in the snapshot; a null result would fail at the
			// loop. Deleted attributes and blob attributes are never added to the return set.
			CEntity entity						= model.Snapshot.Entities.Find(new CModelFinder(EntityName).FindEntity);
			foreach(CAttribute attribute in entity.Attributes)
			{
				if(attribute.Deleted) continue;
				if(attribute.DataType != EDataType.dtBlob)
				{
					AddReturnAttribute(model, attribute.Name);
				}
			}
		}

		protected void AddSpecializationsToMethodReturnSet(CModel model)
		{
			CEntity entity						= model.Snapshot.Entities.Find(new CModelFinder(EntityName).FindEntity);
			foreach(CSpecialization specialization in model.Snapshot.Specializations.FindAll(new CModelFinder(EntityName).FindSpecializationBySubEntity))
			{
				AddReturnSpecialization(model, specialization.Name);
			}
		}

		protected void AddRelationsToMethodReturnSet(CModel model)
		{
			foreach( CRelation relation in model.Snapshot.Relations.FindAll(new CModelFinder(EntityName).FindRelationByFKEntity) )
			{
				AddReturnRelation(model, relation.Name, relation.FkName());
			}
		}

		protected void AddAttributesToMethodArguments(CModel model, bool mandatoryOnly)
		{
			CEntity entity						= model.Snapshot.Entities.Find(new CModelFinder(EntityName).FindEntity);
			foreach(CAttribute attribute in entity.Attributes)
			{
				if(attribute.Deleted) continue;
				if(attribute.DataType != EDataType.dtBlob)
				{
					// With mandatoryOnly set, an attribute is kept only if it must be unique, or
					// if it must exist and has no default. For example, a required attribute with
					// default "0" is left out for opNew, while a unique one is always included.
					if(mandatoryOnly && !(attribute.MustBeUnique == true || (attribute.MustExist == true && attribute.DefaultValue == null)))
					{
						continue;
					}

					AddArgumentAttribute(model, attribute.Name);
				}
			}
		}

		protected void AddSpecializationsToMethodArguments(CModel model)
		{
			foreach(CSpecialization specialization in model.Snapshot.Specializations.FindAll(new CModelFinder(EntityName).FindSpecializationBySubEntity))
			{
				AddArgumentSpecialization(model, specialization.Name);
			}
		}

		protected void AddRelationsToMethodArguments(CModel model, bool mandatoryOnly)
		{
			foreach( CRelation relation in model.Snapshot.Relations.FindAll(new CModelFinder(EntityName).FindRelationByFKEntity) )
			{
				// With mandatoryOnly set, only relations whose foreign key is mandatory become
				// arguments.
				if(mandatoryOnly && !relation.FKMandatory())
				{
					continue;
				}

				AddArgumentRelation(model, relation.Name, relation.FkName());
			}
		}

		/// <summary>
		/// For opUpload it returns the first argument whose source attribute is a blob. For
		/// opDownload it returns the first such return. Any other operation, or no blob parameter,
		/// yields null.
		/// </summary>
		public CParameter FindLargeParameter(CModel model)
		{
			if( Operation == EOperation.opUpload )
			{
				foreach( CArgument parameter in Arguments )
				{
					CAttribute attribute = parameter.SourceAttribute( model, this );
					// DataType is nullable, so a parameter whose attribute has no data type is
					// never taken as the large one.
					if( attribute != null && attribute.DataType.HasValue && attribute.DataType == EDataType.dtBlob )
					{
						return parameter;
					}
				}
			}
			else if( Operation == EOperation.opDownload )
			{
				foreach( CReturn parameter in ReturnSet )
				{
					CAttribute attribute = parameter.SourceAttribute( model, this );
					if( attribute != null && attribute.DataType.HasValue && attribute.DataType == EDataType.dtBlob )
					{
						return parameter;
					}
				}
			}
			return null;
		}

		public override bool ReturnsArray(CModel model)
		{
			// A list operation always returns an array. Other operations defer to the base class.
			if (Operation == EOperation.opList){ return true;}
			return base.ReturnsArray(model);
		}

		// Method has alot of interdependencies and so can be updated incrementally
		public override void Update(CModel model)
		{
			// Add any parameters from the update model
			AddAllMethodParameters(model);

			// Remove any invalid items
			CEntity entity						= model.Snapshot.Entities.Find(new CModelFinder(EntityName).FindEntity);
			// After missing parameters are added, the loop walks forward and steps i back after
			// each deletion, so the item that moved into slot i is examined next. Each
			// attribute-bound argument must resolve to an attribute of the entity.
			for(int i = 0; i < Arguments.Count; i++)
			{
				if(Arguments[i].AttributeName != null)
				{
					CAttribute attribute		= entity.Attributes.Find(new CModelFinder(Arguments[i].AttributeName).FindAttribute);

					if(Operation == EOperation.opNew)
					{
						// For opNew, an attribute argument is dropped when its attribute is
						// neither unique nor required. Unlike AddAttributesToMethodArguments, a
						// required attribute with a default is kept.
						if(attribute.MustBeUnique != true && attribute.MustExist != true)
						{
							DeleteArgument(model, Arguments[i]);
							i--;
							continue;
						}
					}
					
					// get and delete keep no attribute-bound arguments at all.
					if(Operation == EOperation.opGet || Operation == EOperation.opDelete)
					{
						DeleteArgument(model, Arguments[i]);
						i--;
					}
				}
			}

			for(int i = 0; i < ReturnSet.Count; i++)
			{
				if(ReturnSet[i].AttributeName != null)
				{
					// set, delete and new keep no attribute-bound returns, again stepping i back
					// after each removal.
					if(Operation == EOperation.opSet || Operation == EOperation.opDelete || Operation == EOperation.opNew)
					{
						DeleteReturn(model, ReturnSet[i]);
						i--;
					}
				}
			}
		}

		public override void ToCopy(CModel model, List<CModelElement> copyList)
		{
			// Copying the method copies its source entity. If no entity with that name exists,
			// nothing is added to the list.
			CEntity sourceEntity				= model.Snapshot.Entities.Find(new CModelFinder(EntityName).FindEntity);
			if(sourceEntity != null)
			{
				sourceEntity.ToCopy(model, copyList);
			}
		}

		/*
		 * This copies all Entity Method data from this instance to the specified target instance.
		 */
		public CEntityMethod CopyTo(
			CEntityMethod target
			)
		{
			// Entity
			base.CopyTo(target);

			// Entity Method
			target.EntityName               = this.EntityName;
			// Both assignments go through setters that set Dirty, so the flag is cleared
			// afterwards.
			target.Operation                = this.Operation;

            // Clearing the flag last leaves the freshly copied target unmarked.
            target.Dirty                    = false;

			return (target);
		}
    }
}
