/*
 * Defines a method that lists the rows of one named view. It reads and writes XML, renders HTML
 * documentation, and keeps its arguments and return set in step with the view through model
 * events. Renaming the view rewrites the text tags and regenerates the method's name if it still
 * matched the suggested name. Deleting a view attribute removes every return and argument bound to
 * it, firing a delete event for each. Renaming a view attribute renames the bound parameters whose
 * names were still the suggested ones. ChangeView clears the parameters and the filter and order
 * text before switching views, and Update fills the return set from the view's attributes.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace LANNENEX.Engine
{
	// ----------------------------------------------------------------------------------------------------------------
	// CViewMethod class, defines a method that lists information according to a view definition.
	// ----------------------------------------------------------------------------------------------------------------
	public class CViewMethod : CMethod
	{
		private string					m_viewName = String.Empty;

		public string					ViewName		{ get { return m_viewName; } set { m_viewName = value; Dirty = true; } }

		/// <summary>
		/// The name is derived only from ViewName through the model's naming rules, which is why
		/// the rename handler can detect a name that was never customised.
		/// </summary>
		public override string SuggestName(CModel model)
		{
			return model.Naming.MethodNaming.ViewMethodName(ViewName);
		}

		/// <summary>
		/// lannenex:ignoreFK is accepted but ignored. filterBy and orderBy are not checked for
		/// duplicates, so the last one read wins.
		/// </summary>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if(node.Name.CompareTo("lannenex:viewMethod") != 0 || node.NodeType != XmlNodeType.Element)
			{
				throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
			}
			foreach(XmlNode child in node.ChildNodes)
			{
				if(child.NodeType == XmlNodeType.Element)
				{
					switch(child.Name)
					{
						case "lannenex:ignoreFK":
							break;
						case "lannenex:viewName":
							// An empty ViewName means "not yet read", so a second
							// lannenex:viewName is rejected.
							if(ViewName != String.Empty) { throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!"); }
							ViewName = child.InnerText;
							break;
						case "lannenex:returnSet":
							ReturnSetFromXML(reader, child);
							break;
						case "lannenex:argumentList":
							ArgumentListFromXML(reader, child);
							break;
						case "lannenex:filterBy":
							FilterBy = child.InnerText;
							break;
						case "lannenex:orderBy":
							OrderBy = child.InnerText;
							break;
						case "lannenex:extendedQuery":
							ExtendedQuery = BoolInnerText(child);
							break;
						default:
							reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
							break;
					}
				}
			}
			// ViewName is the only required child element.
			if(ViewName == String.Empty)
			{
				throw new CModelException(GetType().Name + ": element lannenex:viewName missing or empty");
			}
			// This clears the dirty state that the setters set while reading.
			DirtyContainer(false);
		}

		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:viewMethod");
			writer.WriteElementString("lannenex:viewName", ViewName);
			ParameterListsToXML(writer);
			if(FilterBy != null) { writer.WriteElementString("lannenex:filterBy", FilterBy); }
			if(OrderBy != null) { writer.WriteElementString("lannenex:orderBy", OrderBy); }
			// Only a true value is written, so on reading an absent element leaves the default.
			if(ExtendedQuery) { writer.WriteElementString("lannenex:extendedQuery", ExtendedQuery.ToString()); }
			writer.WriteEndElement();
			DirtyContainer(false);
		}

		public override void ToDocument(CHtmlWriter writer)
		{
			CModelElement oldParent = writer.Parent;
			// writer.Parent is set to this method while its parts are rendered and restored
			// afterwards, so nested writers see the right parent.
			writer.Parent = this;
			writer.WriteLine("<div class=\"viewMethod\">");
			writer.WriteLine("<div class=\"viewMethodRef\">Lists view <a href=\"#view." + ViewName + "\">" + ViewName + "</a></div>");
			if(FilterBy != null) { writer.WriteLine("<div class=\"viewMethodFilter\">The result set is filtered by: " + writer.Encode(FilterBy) + "</div>"); }
			if(OrderBy != null) { writer.WriteLine("<div class=\"viewMethodOrder\">The result set is ordered by: " + OrderBy + "</div>"); }
			if(ExtendedQuery) { writer.WriteLine("<div class=\"viewMethodExtended\">This method supports run-time extension of the query!</div>"); }
			base.ToDocument(writer);
			writer.WriteLine("</div>");
			writer.Parent = oldParent;
		}

		public void ChangeView(CModel model, string newViewName)
		{
			// A null name, or the current name, changes nothing.
			if(newViewName != null && newViewName.CompareTo(ViewName) != 0)
			{
				// Deleting from the end keeps the indices of entries not yet visited valid while
				// the list shrinks. Each entry is deleted by name.
				for(int i = Arguments.Count - 1; i >= 0; --i)
				{
					DeleteArgument(model, Arguments[i].Name);
				}
				for(int i = ReturnSet.Count - 1; i >= 0; --i)
				{
					DeleteReturn(model, ReturnSet[i].Name);
				}
				// The filter and order text are cleared together with the parameters when the view
				// changes.
				FilterBy = null;
				OrderBy = null;
				ViewName = newViewName;
			}
		}

		protected override void OnRenameViewEvent(CModelEvent modelEvent)
		{
			if(((CView)modelEvent.Element).Name.CompareTo(ViewName) == 0)
			{
				// For example, renaming view "Order" to "Sale" renames the object tag and the
				// OrderID tags under both @out and @in to SaleID.
				TrySetText(ETTMStackOperation.RenameObject, ViewName, null, ((CRenameViewEvent)modelEvent).NewName);
				TrySetText(ETTMStackOperation.RenameTag, "@out", ViewName + "ID", ((CRenameViewEvent)modelEvent).NewName + "ID");
				TrySetText(ETTMStackOperation.RenameTag, "@in", ViewName + "ID", ((CRenameViewEvent)modelEvent).NewName + "ID");

				// Check automatic newName regeneration
				if(Name.CompareTo(SuggestName(modelEvent.Model)) == 0)
				{
					// ViewName must change before SuggestName is called again, because the
					// suggestion is computed from it. The rename event carries the new name before
					// Name is assigned.
					ViewName = ((CRenameViewEvent)modelEvent).NewName;
					modelEvent.Model.FireEvent(new CRenameMethodEvent(this, SuggestName(modelEvent.Model)));
					Name = SuggestName(modelEvent.Model);
				}
				else
				{
					ViewName = ((CRenameViewEvent)modelEvent).NewName;
				}
			}
		}

		protected override void OnDeleteViewAttributeEvent(CModelEvent modelEvent)
		{
			// The deleted attribute's owning view must exist, because the lookup result is
			// dereferenced. Only attributes of this method's view are handled.
			if(((CView)modelEvent.Model.Publish.Views.Find(
				new CModelFinderByRef(((CDeleteViewAttributeEvent)modelEvent).Element).FindViewByViewAttribute)).Name.CompareTo(ViewName) == 0)
			{
				TrySetText(ETTMStackOperation.DeleteTag, ((CView)modelEvent.Model.Publish.Views.Find(
					new CModelFinderByRef(((CDeleteViewAttributeEvent)modelEvent).Element).FindViewByViewAttribute)).Name, ((CViewAttribute)((CDeleteViewAttributeEvent)modelEvent).Element).Name, null);
				TrySetText(ETTMStackOperation.DeleteTag, null, ((CViewAttribute)((CDeleteViewAttributeEvent)modelEvent).Element).Name, null);

				CReturn ret = ReturnSet.Find(new CModelFinder(((CViewAttribute)((CDeleteViewAttributeEvent)modelEvent).Element).Name).FindReturnByAttribute);
				// The return set is searched again after each removal instead of enumerated,
				// because entries are removed inside the loop. Each return gets its tag deleted
				// and a delete event fired before it is removed.
				while(ret != null)
				{
					TrySetText(ETTMStackOperation.DeleteTag, "@out", ret.Name, null);
					modelEvent.Model.FireEvent(new CDeleteReturnEvent(ret));
					ReturnSet.Remove(ret);
					ret = ReturnSet.Find(new CModelFinder(((CViewAttribute)((CDeleteViewAttributeEvent)modelEvent).Element).Name).FindReturnByAttribute);
				}
				CArgument arg = Arguments.Find(new CModelFinder(((CViewAttribute)((CDeleteViewAttributeEvent)modelEvent).Element).Name).FindArgumentByAttribute);
				// Arguments bound to the deleted attribute are removed the same way, one search
				// per removal.
				while(arg != null)
				{
					TrySetText(ETTMStackOperation.DeleteTag, "@in", arg.Name, null);
					modelEvent.Model.FireEvent(new CDeleteArgumentEvent(arg));
					Arguments.Remove(arg);
					arg = Arguments.Find(new CModelFinder(((CViewAttribute)((CDeleteViewAttributeEvent)modelEvent).Element).Name).FindArgumentByAttribute);
				}
			}
		}

		protected override void OnRenameViewAttributeEvent(CModelEvent modelEvent)
		{
			if(((CView)modelEvent.Model.Publish.Views.Find(new CModelFinderByRef(((CRenameViewAttributeEvent)modelEvent).Element).FindViewByViewAttribute)).Name.CompareTo(ViewName) == 0)
			{
				TrySetText(ETTMStackOperation.RenameTag, ((CView)modelEvent.Model.Publish.Views.Find(new CModelFinderByRef(((CRenameViewAttributeEvent)modelEvent).Element).FindViewByViewAttribute)).Name, ((CViewAttribute)((CRenameViewAttributeEvent)modelEvent).Element).Name, ((CRenameViewAttributeEvent)modelEvent).NewName);
				TrySetText(ETTMStackOperation.RenameTag, null, ((CViewAttribute)((CRenameViewAttributeEvent)modelEvent).Element).Name, ((CRenameViewAttributeEvent)modelEvent).NewName);

				// A bound return is renamed only if its name still equals its suggested name and
				// the new name is not already used in the return set. Its AttributeName is updated
				// in every case.
				foreach(CReturn ret in ReturnSet)
				{
					if(ret.AttributeName != null && ret.AttributeName.CompareTo(((CViewAttribute)((CRenameViewAttributeEvent)modelEvent).Element).Name) == 0)
					{
						if(ret.Name.CompareTo(ret.SuggestName(((CRenameViewAttributeEvent)modelEvent).Model)) == 0)
						{
							string newRetName = SuggestedNewNameByAttribute(modelEvent.Model, (CParameter)ret, ((CRenameViewAttributeEvent)modelEvent).NewName);
							if(ReturnSet.Find(new CModelFinder(newRetName).FindReturn) == null)
							{
								TrySetText(ETTMStackOperation.RenameTag, "@out", ret.Name, newRetName);
								modelEvent.Model.FireEvent(new CRenameReturnEvent(ret, newRetName));
								ret.Name = newRetName;
							}
						}
						ret.AttributeName = ((CRenameViewAttributeEvent)modelEvent).NewName;
					}
				}
				// Arguments follow the same rule, checked against the other arguments for name
				// clashes.
				foreach(CArgument arg in Arguments)
				{
					if(arg.AttributeName != null && arg.AttributeName.CompareTo(((CViewAttribute)((CRenameViewAttributeEvent)modelEvent).Element).Name) == 0)
					{
						if(arg.Name.CompareTo(arg.SuggestName(((CRenameViewAttributeEvent)modelEvent).Model)) == 0)
						{
							string newArgName = SuggestedNewNameByAttribute(modelEvent.Model, (CParameter)arg, ((CRenameViewAttributeEvent)modelEvent).NewName);
							if(Arguments.Find(new CModelFinder(newArgName).FindArgument) == null)
							{
								TrySetText(ETTMStackOperation.RenameTag, "@in", arg.Name, newArgName);
								modelEvent.Model.FireEvent(new CRenameArgumentEvent(arg, newArgName));
								arg.Name = newArgName;
							}
						}
						arg.AttributeName = ((CRenameViewAttributeEvent)modelEvent).NewName;
					}
				}
			}
		}

		public override void SendEvent(CModelEvent modelEvent)
		{
			base.SendEvent(modelEvent);
		}

		public void AddAllMethodParameters(CModel model)
		{
			// The named view must exist, because it is enumerated directly. A return is requested
			// for every one of its attributes.
			CView view = model.Publish.Views.Find(new CModelFinder(ViewName).FindView);
			foreach(CViewAttribute viewAttr in view.ViewAttributes)
			{
				AddReturnAttribute(model, viewAttr.Name);
			}
		}

		public override bool ReturnsArray(CModel model)
		{
			// A view method always lists rows, so it always returns an array.
			return true;
		}

		public override void Update(CModel model)
		{
			AddAllMethodParameters(model);
		}

		public override void ToCopy(CModel model, List<CModelElement> copyList)
		{
			// The referenced view, not the method, is what gets passed on for copying; nothing
			// happens when the view is not found.
			CView view = model.Publish.Views.Find(new CModelFinder(ViewName).FindView);
			if(view != null)
			{
				view.ToCopy(model, copyList);
			}
		}

		public CViewMethod CopyTo(CViewMethod target)
		{
			// Common method data is copied first, then ViewName, and the target is marked clean
			// last because the ViewName setter sets Dirty.
			base.CopyTo(target);
			target.ViewName = ViewName;
			target.Dirty = false;
			return target;
		}
	}
}
