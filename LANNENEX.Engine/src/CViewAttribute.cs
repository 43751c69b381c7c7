/*
 * Models one column of a view, drawn from the view's own entity or through a named extender that
 * reaches another entity or another view. PostProcess is a format string for the displayed item.
 * Every property setter marks the element Dirty, and reading or writing XML clears it again. The
 * three rename handlers react to model events. Each first rewrites the PostProcess text tags. If
 * Name still equals the name SuggestName would produce, it fires a rename event for this view
 * attribute with the regenerated name, and only then stores the new reference. Type, entity and
 * source lookups follow the extender, recursing into the linked view's attribute when the extender
 * targets a view. CViewAttributeFinder holds one target and supplies predicates for List.Find over
 * view attributes.
 */
using System;
using System.Xml;

namespace LANNENEX.Engine
{
	// ----------------------------------------------------------------------------------------------------------------
	// CViewAttribute class, an attribute of a view.
	// ----------------------------------------------------------------------------------------------------------------
	public class CViewAttribute : CModelElement
	{
		private string					m_extendWithName = null;
		private string					m_attributeName = null;
		private string					m_postProcess = null;
		/// <summary>
		/// The empty-string default doubles as the "not yet read" marker in FromXML and as the
		/// required-field check after reading.
		/// </summary>
		private string					m_name = String.Empty;

		public string					Name				{ get { return m_name; } set { m_name = value; Dirty = true; } }
		public string					ExtendWithName		{ get { return m_extendWithName; } set { m_extendWithName = value; Dirty = true; } }
		public string					AttributeName		{ get { return m_attributeName; } set { m_attributeName = value; Dirty = true; } }
		/// <summary>
		/// A null field means the default "{0}", so the getter never returns null. Code that must
		/// tell "unset" from "set" reads m_postProcess directly.
		/// </summary>
		public string					PostProcess			{ get { return m_postProcess == null ? "{0}" : m_postProcess; } set { m_postProcess = value; Dirty = true; } }

		/// <summary>
		/// Local case, with ExtendWithName "Cust": AttributeName "Name" gives "CustName", no
		/// AttributeName gives "CustID", and with no extender the result is AttributeName or "ID".
		/// Non-local names are taken without the extender prefix: AttributeName, or "ID".
		/// </summary>
		public string					SuggestName(bool AttributeNameIsLocal)
		{
			if(AttributeNameIsLocal)
			{
				return (ExtendWithName == null || AttributeName == null) ?
					(ExtendWithName == null ? (AttributeName == null ? "ID" : AttributeName) : ExtendWithName + "ID") :
					(ExtendWithName + AttributeName);
			}
			else
			{
				return (AttributeName == null) ? "ID" : AttributeName;
			}
		}

		public override string ToString() { return Name; }

		public void TrySetText(CModelEvent modelEvent, ETTVStackOperation op, string objectName, string attributeName, string newName)
		{
			// The top of the event's context stack must be the owning CView, because it is cast
			// directly. The current PostProcess goes in and the rewritten text replaces it.
			PostProcess = new CTextTagsInView((CView)modelEvent.Context.Peek()).TryExecuteString(new STTVStackItem(op, objectName, attributeName, newName), PostProcess);
		}

		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if(node.Name.CompareTo("lannenex:viewAttribute") != 0 || node.NodeType != XmlNodeType.Element)
			{
				throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
			}
			foreach(XmlNode child in node.ChildNodes)
			{
				if(child.NodeType == XmlNodeType.Element)
				{
					switch(child.Name)
					{
						case "lannenex:name":
							// The duplicate check relies on Name still being empty, so a first
							// lannenex:name with empty text does not block a second one.
							if(Name != String.Empty) { throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!"); }
							Name = child.InnerText;
							break;
						case "lannenex:extendWithName":
							if(ExtendWithName != null) { throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!"); }
							ExtendWithName = child.InnerText;
							break;
						case "lannenex:attributeName":
							if(AttributeName != null) { throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!"); }
							AttributeName = child.InnerText;
							break;
						case "lannenex:postProcess":
							// This checks the field, not the property, because the property never
							// reports null.
							if(m_postProcess != null) { throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!"); }
							PostProcess = child.InnerText;
							break;
						default:
							// Unknown children are reported through the reader instead of
							// throwing, so reading continues with the next child.
							reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
							break;
					}
				}
			}
			if(Name == String.Empty)
			{
				throw new CModelException(GetType().Name + ": element lannenex:name missing or empty");
			}
			// The setters above set Dirty, so it is cleared last to show the element matches its
			// XML.
			Dirty = false;
		}

		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:viewAttribute");
			writer.WriteElementString("lannenex:name", Name);
			if(ExtendWithName != null) { writer.WriteElementString("lannenex:extendWithName", ExtendWithName); }
			if(AttributeName != null) { writer.WriteElementString("lannenex:attributeName", AttributeName); }
			// Only an explicitly set PostProcess is written, so a default "{0}" stays absent from
			// the XML and reads back as unset.
			if(m_postProcess != null) { writer.WriteElementString("lannenex:postProcess", m_postProcess); }
			writer.WriteEndElement();
			Dirty = false;
		}

		public override void ToDocument(CHtmlWriter writer)
		{
			// With ExtendWithName "Cust" and no AttributeName, the item is "Cust.ID"; with neither
			// set it is just "ID".
			string attrItem = (ExtendWithName == null ? "" : ExtendWithName + ".") + (AttributeName == null ? "ID" : AttributeName);
			string attrLine = String.Format(PostProcess == null ? "{0}" : PostProcess, attrItem);
			// writer.Parent must be the owning CView, because DataType resolves the column through
			// that view.
			writer.WriteLine(attrLine + " <b>" + StringEDataType(DataType(writer.Model, (CView)writer.Parent)) + "</b>");
		}

		protected override void OnRenameAttributeEvent(CModelEvent modelEvent)
		{
			// The handler acts only when this refers by name to the renamed attribute and that
			// attribute belongs to the entity this view attribute resolves to.
			if(AttributeName != null && AttributeName.CompareTo(((CAttribute)modelEvent.Element).Name) == 0 &&
				EntityOfThisIsEntityOfAttribute(modelEvent.Model, (CAttribute)modelEvent.Element))
			{
				// The current element in XML is not yet modified.
				CView view = modelEvent.Model.Publish.Views.Find(new CModelFinderByRef(this).FindViewByViewAttribute);

				// The text tags are rewritten while the old names are still in place, so the tags
				// can still be matched.
				TrySetText(modelEvent, ETTVStackOperation.RenameTag, ExtendWithName, AttributeName, ((CRenameAttributeEvent)modelEvent).NewName);
				
				// Check automatic newName regeneration
				bool attrNameIsLocal = AttributeNameIsLocal(modelEvent.Model, view);
				// Example: ExtendWithName "Cust", AttributeName "Name", local, and Name
				// "CustName". A rename to "Title" temporarily swaps in "Title" to compute
				// "CustTitle", restores the old value, fires the rename event, then sets Name.
				// AttributeName is updated afterwards whether or not Name changed.
				if(Name.CompareTo(SuggestName(attrNameIsLocal)) == 0)
				{
					string oldName = AttributeName;
					AttributeName = ((CRenameAttributeEvent)modelEvent).NewName;
					string newName = SuggestName(attrNameIsLocal);
					AttributeName = oldName;
					modelEvent.Model.FireEvent(new CRenameViewAttributeEvent(this, newName));
					Name = newName;
				}
				AttributeName = ((CRenameAttributeEvent)modelEvent).NewName;
			}
		}

		protected override void OnRenameViewAttributeEvent(CModelEvent modelEvent)
		{
			// The handler matches when AttributeName equals the renamed view attribute's name and
			// the view reached through this extender is the view that holds that attribute.
			if(AttributeName != null && AttributeName.CompareTo(((CViewAttribute)modelEvent.Element).Name) == 0 &&
				ViewOfExtendWithIsViewOfViewAttribute(modelEvent.Model, (CViewAttribute)modelEvent.Element))
			{
				// The current element in XML is not yet modified.
				CView view = modelEvent.Model.Publish.Views.Find(new CModelFinderByRef(this).FindViewByViewAttribute);

				TrySetText(modelEvent, ETTVStackOperation.RenameTag, ExtendWithName, AttributeName, ((CRenameViewAttributeEvent)modelEvent).NewName);
				
				// Check automatic newName regeneration
				bool attrNameIsLocal = AttributeNameIsLocal(modelEvent.Model, view);
				if(Name.CompareTo(SuggestName(attrNameIsLocal)) == 0)
				{
					string oldName = AttributeName;
					AttributeName = ((CRenameViewAttributeEvent)modelEvent).NewName;
					string newName = SuggestName(attrNameIsLocal);
					AttributeName = oldName;
					modelEvent.Model.FireEvent(new CRenameViewAttributeEvent(this, newName));
					Name = newName;
				}
				AttributeName = ((CRenameViewAttributeEvent)modelEvent).NewName;
			}
		}

		protected override void OnRenameExtendWithEvent(CModelEvent modelEvent)
		{
			// For an extender rename the tag operation renames the object part only, so the
			// attribute name passed is null.
			if(ExtendWithName != null && ExtendWithName.CompareTo(((CExtendWith)modelEvent.Element).Name) == 0 &&
				ViewOfThisIsViewOfExtendWith(modelEvent.Model, (CExtendWith)modelEvent.Element))
			{
				// The current element in XML is not yet modified.
				CView view = modelEvent.Model.Publish.Views.Find(new CModelFinderByRef(this).FindViewByViewAttribute);

				TrySetText(modelEvent, ETTVStackOperation.RenameObject, ExtendWithName, null, ((CRenameExtendWithEvent)modelEvent).NewName);
				
				// Check automatic newName regeneration
				bool attrNameIsLocal = AttributeNameIsLocal(modelEvent.Model, view);
				if(Name.CompareTo(SuggestName(attrNameIsLocal)) == 0)
				{
					string oldName = ExtendWithName;
					ExtendWithName = ((CRenameExtendWithEvent)modelEvent).NewName;
					string newName = SuggestName(attrNameIsLocal);
					ExtendWithName = oldName;
					modelEvent.Model.FireEvent(new CRenameViewAttributeEvent(this, newName));
					Name = newName;
				}
				ExtendWithName = ((CRenameExtendWithEvent)modelEvent).NewName;
			}
		}

		/// <summary>
		/// The named extender must exist in the view, because its result is dereferenced. An
		/// extender that targets another view yields null here; its columns are reached through
		/// GetExtendWithView.
		/// </summary>
		public CEntity GetEntity(CModel model, CView view)
		{
			if(ExtendWithName != null)
			{
				CExtendWith extendWith = view.Extenders.Find(new CModelFinder(ExtendWithName).FindExtendWith);
				return extendWith.ViewName != null ? null: extendWith.GetEntity(model);
			}
			return model.Snapshot.Entities.Find(new CModelFinder(view.EntityName).FindEntity);
		}

		/// <summary>
		/// This returns a view only when the extender targets one; no extender, or an extender on
		/// an entity, gives null.
		/// </summary>
		public CView GetExtendWithView(CModel model, CView view)
		{
			if(ExtendWithName != null)
			{
				CExtendWith extendWith = view.Extenders.Find(new CModelFinder(ExtendWithName).FindExtendWith);
				return extendWith.ViewName != null ? extendWith.GetView(model) : null;
			}
			return null;
		}

		private bool EntityOfThisIsEntityOfAttribute(CModel model, CAttribute attribute)
		{
			CView view = model.Publish.Views.Find(new CModelFinderByRef(this).FindViewByViewAttribute);
			// This view attribute must be part of a published view; otherwise the check throws
			// instead of answering false.
			if(view == null) {throw new CModelException(GetType().Name + ": 'this' view attribute not found in model!");}
			CEntity entityOfAttribute = model.Snapshot.Entities.Find(new CModelFinderByRef(attribute).FindEntityByAttribute);
			// Entities are compared by reference.
			return GetEntity(model, view) == entityOfAttribute;
		}

		private bool ViewOfThisIsViewOfExtendWith(CModel model, CExtendWith extendWith)
		{
			// The lookup is by reference, so only this exact extender object in the view owning
			// this attribute counts.
			return model.Publish.Views.Find(new CModelFinderByRef(this).FindViewByViewAttribute).Extenders.Find(new CModelFinderByRef(extendWith).FindExtendWith) != null;
		}

		private bool ViewOfExtendWithIsViewOfViewAttribute(CModel model, CViewAttribute viewAttribute)
		{
			CView view = model.Publish.Views.Find(new CModelFinderByRef(this).FindViewByViewAttribute);
			CView viewOfExtendWith = GetExtendWithView(model, view);
			CView viewOfAttribute = model.Publish.Views.Find(new CModelFinderByRef(viewAttribute).FindViewByViewAttribute);
			// When this has no view-targeting extender the left side is null, and the result is
			// false unless the other lookup also found no view.
			return viewOfExtendWith == viewOfAttribute;
		}

		/// <summary>
		/// Determine the data type of the given property.
		/// </summary>
		public EDataType? DataType(CModel model, CView parentView)
		{
			// A missing AttributeName means the row's identity column, so the type is dtID.
			// Otherwise the entity path is tried first, then the linked view, recursing into that
			// view's attribute. The result is null when neither resolves, and dtUnknown when the
			// named column is absent.
			if(AttributeName == null) { return EDataType.dtID; }

			CEntity ent = GetEntity(model, parentView);
			if(ent != null)
			{
				CAttribute attr = ent.Attributes.Find(new CModelFinder(AttributeName).FindAttribute);
				if(attr == null) { return EDataType.dtUnknown; }
				return attr.DataType;
			}
			CView viewlink = GetExtendWithView(model, parentView);
			if(viewlink != null)
			{
				CViewAttribute viewattr = viewlink.ViewAttributes.Find(new CModelFinder(AttributeName).FindViewAttribute);
				if(viewattr == null) { return EDataType.dtUnknown; }
				return viewattr.DataType(model, viewlink);
			}
			return null;
		}

		/// <summary>
		/// This returns false only when the extender targets an existing view whose matching view
		/// attribute itself uses an extender. Every other case, including failed lookups, counts as
		/// local and gets the extender prefix in SuggestName.
		/// </summary>
		public bool AttributeNameIsLocal(CModel model, CView view)
		{
			if(ExtendWithName != null)
			{
				CExtendWith extendWith = view.Extenders.Find(new CModelFinder(ExtendWithName).FindExtendWith);
				if(extendWith != null && extendWith.ViewName != null)
				{
					CView viewOfExtendWith = model.Publish.Views.Find(new CModelFinder(extendWith.ViewName).FindView);
					if(viewOfExtendWith != null)
					{
						CViewAttribute viewAttributeOfExtendWith = viewOfExtendWith.ViewAttributes.Find(new CModelFinder(AttributeName).FindViewAttribute);
						if(viewAttributeOfExtendWith != null)
						{
							return (viewAttributeOfExtendWith.ExtendWithName == null);
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Determine the entity of the given attribute.
		/// The return value can be null if the attribute is attached to a view.
		/// </summary>
		public CEntity SourceEntity(CModel model, CView view)
		{
			// Without an extender the source is the view's own entity; otherwise the named
			// extender resolves it from AttributeName.
			if(ExtendWithName == null) {return model.Snapshot.Entities.Find(new CModelFinder(view.EntityName).FindEntity);}
			return view.Extenders.Find(new CModelFinder(ExtendWithName).FindExtendWith).SourceEntity(model, AttributeName);
		}

		/// <summary>
		/// Determine if the source entity of the given attribute is mandatory or not.
		/// </summary>
		public bool SourceEntityMandatory(CModel model, CView view)
		{
			// A column taken straight from the view's entity is always mandatory; through an
			// extender, the extender decides.
			if(ExtendWithName == null) {return true;}
			return view.Extenders.Find(new CModelFinder(ExtendWithName).FindExtendWith).SourceEntityMandatory(model, AttributeName);
		}

		/// <summary>
		/// Determine the attribute from which the given attribute is drawn.
		/// The return value can be null if the attribute is attached to a view.
		/// </summary>
		public CAttribute SourceAttribute(CModel model, CView view)
		{
			if(AttributeName != null)
			{
				CEntity ent = SourceEntity(model, view);
				if(ent != null)
				{
					// Without an extender the attribute is looked up by name in the source entity;
					// with one, the extender resolves it.
					if(ExtendWithName == null) {return ent.Attributes.Find(new CModelFinder(AttributeName).FindAttribute);}
					return view.Extenders.Find(new CModelFinder(ExtendWithName).FindExtendWith).SourceAttribute(model, AttributeName);
				}
			}
			return null;
		}

		public override CModelElement GetParent(CModel model)
		{
			// Overridden version
			if(m_parent == null)
			{
				// The first search scans published views for this exact instance and caches the
				// owner. If none is found the cache stays null, so the scan is repeated on the
				// next call.
				foreach(CView view in model.Publish.Views)
				{
					if(view.ViewAttributes.Find(va => va == this) != null)
					{
						m_parent = view;
						return m_parent;
					}
				}
			}
			return m_parent;
		}
	}

	// ----------------------------------------------------------------------------------------------------------------
	// CViewAttributeFinder class, finds the attribute or extender referenced by a view attribute and returns
	// a boolean.
	// ----------------------------------------------------------------------------------------------------------------
	public class CViewAttributeFinder
	{
		private CModel						m_model;
		private CView						m_view;
		private CAttribute					m_attribute;
		private CExtendWith					m_extendWith;
		/// <summary>
		/// Each constructor sets only the target its matching Find* predicate uses; the others stay
		/// null.
		/// </summary>
		private CViewAttribute				m_remoteViewAttribute;

		public CViewAttributeFinder(CModel model, CView view, CAttribute attribute)
		{
			m_model = model;
			m_view = view;
			m_attribute = attribute;
		}

		public CViewAttributeFinder(CModel model, CView view, CExtendWith extendWith)
		{
			m_model = model;
			m_view = view;
			// The extender is kept only if it belongs to the given view, so FindByExtendWith
			// returns false for an extender from any other view.
			if(m_view.Extenders.Find(new CModelFinderByRef(extendWith).FindExtendWith) != null)
			{
				m_extendWith = extendWith;
			}
		}

		public CViewAttributeFinder(CModel model, CView view, CViewAttribute remoteViewAttribute)
		{
			m_model = model;
			m_view = view;
			m_remoteViewAttribute = remoteViewAttribute;
		}

		public bool FindByAttribute(CViewAttribute cmp)
		{
			// A name match alone is not enough: the attribute must also be found by reference in
			// the entity that cmp resolves to. A cmp whose extender targets a view has no entity
			// and never matches.
			if(cmp.AttributeName != null && cmp.AttributeName.CompareTo(m_attribute.Name) == 0)
			{
				CEntity attrEntity = null;
				if(cmp.ExtendWithName != null)
				{
					if(m_view.Extenders.Find(new CModelFinder(cmp.ExtendWithName).FindExtendWith).ViewName == null)
					{
						attrEntity = m_view.Extenders.Find(new CModelFinder(cmp.ExtendWithName).FindExtendWith).GetEntity(m_model);
					}
				}
				else
				{
					attrEntity = m_model.Snapshot.Entities.Find(new CModelFinder(m_view.EntityName).FindEntity);
				}

				return attrEntity != null && attrEntity.Attributes.Find(new CModelFinderByRef(m_attribute).FindAttribute) != null;
			}
			return false;
		}

		public bool FindByViewAttribute(CViewAttribute cmp)
		{
			if(cmp.ExtendWithName != null)
			{
				// String == compares values, so this matches cmp entries that name the remote view
				// attribute, and only those reached through an extender.
				if(cmp.AttributeName == m_remoteViewAttribute.Name)
				{
					CExtendWith extenderSrc = m_view.Extenders.Find(new CModelFinder(cmp.ExtendWithName).FindExtendWith);
					if(extenderSrc.ViewName != null) // Always test implementation: difference between XML-attribute ::= 'null' vs ::= ''
					{
						CView viewSrc = m_model.Publish.Views.Find(new CModelFinder(extenderSrc.ViewName).FindView);
						if(viewSrc != null)
						{
							return viewSrc.ViewAttributes.Find(new CModelFinderByRef(m_remoteViewAttribute).FindViewAttribute) != null;
						}
					}
				}
			}
			return false;
		}

		public bool FindByExtendWith(CViewAttribute cmp)
		{
			// Matching is by extender name only, and only after the constructor accepted the
			// extender.
			return m_extendWith != null && cmp.ExtendWithName != null && cmp.ExtendWithName.CompareTo(m_extendWith.Name) == 0;
		}
	}
}
