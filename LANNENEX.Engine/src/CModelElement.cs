/*
 * Abstract base for model elements, combining a dirty flag, XML read and write hooks, HTML export,
 * copy-list collection and event dispatch. An event enters through OnEvent, which skips the
 * element the event concerns and picks a protected hook by the event's runtime class name. It then
 * pushes itself onto the event's context stack while SendEvent forwards the event, and pops
 * afterwards. Every hook is empty by default, so a subclass overrides only the events it reacts
 * to. The helper methods wrap CDataConverter for reading XML inner text and for writing
 * comma-joined lists.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{
	#region model element
	/// <summary>
	/// Summary description for CModelElement.
	/// </summary>
	public abstract class CModelElement
	{
		/// <summary>
		/// Set by Touch and reported by IsDirty. Nothing in this class clears it, so resetting it
		/// is left to subclasses through the protected Dirty property.
		/// </summary>
		protected bool m_dirty = false;
		/// <summary>
		/// Starts null. Parent lookup for events goes through the abstract GetParent(model), as
		/// CModelEvent.Parent does.
		/// </summary>
		protected CModelElement m_parent = null;

		// abstract methods
		public abstract CModelElement GetParent(CModel model);

		// attributes
		protected bool Dirty { get { return m_dirty; } set { m_dirty = value; } }

		// notifications
		public void Touch()
		{
			// Touch only raises the flag. IsDirty is virtual, so a subclass can widen what counts
			// as dirty.
			Dirty = true;
		}

		// interface
		public virtual bool IsDirty()
		{
			return Dirty;
		}

		/// <summary>
		/// Both XML hooks default to no-ops, so an element that does not override them is neither
		/// read from nor written to XML.
		/// </summary>
		public virtual void FromXML(CXmlReader reader, XmlNode node)
		{
		}

		public virtual void ToXML(CXmlWriter writer)
		{
		}

		/// <summary>
		/// Called by OnEvent after the matching hook, while this element is on top of Context. The
		/// default forwards nothing, so propagation stops at this element unless a subclass
		/// overrides it.
		/// </summary>
		public virtual void SendEvent(CModelEvent modelEvent)
		{
		}

		// dispatch events
		protected virtual void OnRenameEntityEvent(CModelEvent modelEvent)
		{
		}
		protected virtual void OnRenameRelationEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnRenameSpecializationEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnRenameViewEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnRenameInterfaceEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnRenameDiagramEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnRenameNodeEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnRenameAttributeEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnRenameViewAttributeEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnRenameMethodEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnRenameReturnEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnRenameArgumentEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnRenameExtendWithEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnRenameApplicationEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnRenameMemberEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnRenameIndexEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnDeleteEntityEvent(CModelEvent modelEvent)
		{
		}
		protected virtual void OnDeleteRelationEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnDeleteSpecializationEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnDeleteViewEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnDeleteInterfaceEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnDeleteDiagramEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnDeleteAttributeEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnDeleteMethodEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnDeleteReturnEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnDeleteArgumentEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnDeleteExtendWithEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnDeleteViewAttributeEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnDeleteApplicationEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnDeleteMemberEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnRelinkNodeEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnRelinkExtendWithEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnChangeCardinality(CModelEvent modelEvent)
		{
		}
		protected virtual void OnCheckEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnSnapshotEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnReleaseEvent(CModelEvent modelEvent)
		{
		}
		protected virtual void OnDeleteInstanceEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnDeleteTextEvent(CModelEvent modelEvent) 
		{
		}
		protected virtual void OnNewInputMemberEvent(CModelEvent modelEvent)
		{
		}
		protected virtual void OnNewArgumentEvent(CModelEvent modelEvent)
		{
		}
		protected virtual void OnNewReturnEvent(CModelEvent modelEvent)
		{
		}
		protected virtual void OnResortedArgumentListEvent(CModelEvent modelEvent)
		{
		}
		protected virtual void OnEditAttributeEvent(CModelEvent modelEvent)
		{
		}
		protected virtual void OnChangeCallPostProcess(CModelEvent modelEvent) 
		{ 
		}

		/// <summary>
		/// The element the event is about is compared by reference and skipped entirely: no hook,
		/// no push and no forwarding. Dispatch relies on the exact runtime class name rather than
		/// type checks, so a subclass of a listed event under a new name falls to the default case
		/// and throws.
		/// </summary>
		public void OnEvent(CModelEvent modelEvent)
		{
			// don't notify yourself
			if(this == modelEvent.Element)
				return;
			// send event
			switch(modelEvent.GetType().Name)
			{
				// Example: a CRenameEntityEvent reaching this element calls its
				// OnRenameEntityEvent here. The element is then pushed onto Context, and SendEvent
				// passes the same event object on.
				case "CRenameEntityEvent":
					OnRenameEntityEvent(modelEvent);
					break;
				case "CRenameRelationEvent":
					OnRenameRelationEvent(modelEvent);
					break;
				case "CRenameSpecializationEvent":
					OnRenameSpecializationEvent(modelEvent);
					break;
				case "CRenameViewEvent":
					OnRenameViewEvent(modelEvent);
					break;
				case "CRenameInterfaceEvent":
					OnRenameInterfaceEvent(modelEvent);
					break;
				case "CRenameDiagramEvent":
					OnRenameDiagramEvent(modelEvent);
					break;
				case "CRenameNodeEvent":
					OnRenameNodeEvent(modelEvent);
					break;
				case "CRenameAttributeEvent":
					OnRenameAttributeEvent(modelEvent);
					break;
				case "CRenameViewAttributeEvent":
					OnRenameViewAttributeEvent(modelEvent);
					break;
				case "CRenameMethodEvent":
					OnRenameMethodEvent(modelEvent);
					break;
				case "CRenameReturnEvent":
					OnRenameReturnEvent(modelEvent);
					break;
				case "CRenameArgumentEvent":
					OnRenameArgumentEvent(modelEvent);
					break;
				case "CRenameExtendWithEvent":
					OnRenameExtendWithEvent(modelEvent);
					break;
				case "CRenameApplicationEvent":
					OnRenameApplicationEvent(modelEvent);
					break;
				case "CRenameMemberEvent":
					OnRenameMemberEvent(modelEvent);
					break;
				case "CRenameIndexEvent":
					OnRenameIndexEvent(modelEvent);
					break;
				case "CDeleteEntityEvent":
					OnDeleteEntityEvent(modelEvent);
					break;
				case "CDeleteRelationEvent":
					OnDeleteRelationEvent(modelEvent);
					break;
				case "CDeleteSpecializationEvent":
					OnDeleteSpecializationEvent(modelEvent);
					break;
				case "CDeleteViewEvent":
					OnDeleteViewEvent(modelEvent);
					break;
				case "CDeleteInterfaceEvent":
					OnDeleteInterfaceEvent(modelEvent);
					break;
				case "CDeleteDiagramEvent":
					OnDeleteDiagramEvent(modelEvent);
					break;
				case "CDeleteAttributeEvent":
					OnDeleteAttributeEvent(modelEvent);
					break;
				case "CDeleteMethodEvent":
					OnDeleteMethodEvent(modelEvent);
					break;
				case "CDeleteReturnEvent":
					OnDeleteReturnEvent(modelEvent);
					break;
				case "CDeleteArgumentEvent":
					OnDeleteArgumentEvent(modelEvent);
					break;
				case "CDeleteExtendWithEvent":
					OnDeleteExtendWithEvent(modelEvent);
					break;
				case "CDeleteViewAttributeEvent":
					OnDeleteViewAttributeEvent(modelEvent);
					break;
				case "CDeleteApplicationEvent":
					OnDeleteApplicationEvent(modelEvent);
					break;
				case "CDeleteMemberEvent":
					OnDeleteMemberEvent(modelEvent);
					break;
				case "CRelinkNodeEvent":
					OnRelinkNodeEvent(modelEvent);
					break;
				case "CRelinkExtendWithEvent":
					OnRelinkExtendWithEvent(modelEvent);
					break;
				// CChangeCardinality and CChangedCallPostProcess are matched by their own class
				// names, which lack the Event suffix, so these strings must match those classes
				// exactly.
				case "CChangeCardinality":
					OnChangeCardinality(modelEvent);
					break;
				case "CCheckEvent":
					OnCheckEvent(modelEvent);
					break;
				case "CSnapshotEvent":
					OnSnapshotEvent(modelEvent);
					break;
				case "CReleaseEvent":
					OnReleaseEvent(modelEvent);
					break;
				case "CDeleteInstanceEvent":
					OnDeleteInstanceEvent(modelEvent);
					break;
				case "CDeleteTextEvent":
					OnDeleteTextEvent(modelEvent);
					break;
				case "CNewInputMemberEvent":
					OnNewInputMemberEvent(modelEvent);
					break;
				case "CNewArgumentEvent":
					OnNewArgumentEvent(modelEvent);
					break;
				case "CNewReturnEvent":
					OnNewReturnEvent(modelEvent);
					break;
				case "CResortedArgumentListEvent":
					OnResortedArgumentListEvent(modelEvent);
					break;
				case "CEditAttributeEvent":
					OnEditAttributeEvent(modelEvent);
					break;
				case "CChangedCallPostProcess":
					OnChangeCallPostProcess(modelEvent);
					break;
				default:
					// An unlisted event type throws a CModelException naming this element's class
					// and the event's class. This happens before Context is touched, so no push or
					// pop occurs for it.
					throw new CModelException(GetType().Name + " unknown event " + modelEvent.GetType().Name + "!");
			}
			// The push comes after the hook runs. During the hook, Context holds only the elements
			// that forwarded the event so far; during SendEvent, this element is on top.
			modelEvent.Context.Push(this);
			SendEvent(modelEvent);
			// The pop restores the stack for the next receiver. If SendEvent throws, this line is
			// not reached and the element stays on the stack.
			modelEvent.Context.Pop();
		}

		// html export methods
		public virtual void ToDocument(CHtmlWriter writer)
		{
			writer.WriteLine("<p>not implemented!</p>");
		}
		public string Document(CModel model, string title, string cssUrl)
		{
			CHtmlWriter writer = new CHtmlWriter(model);;
			writer.WriteHead(title, cssUrl);
			ToDocument(writer);
			writer.WriteTail();
			string s = writer.ToString();
		    writer.Close();
			writer.Dispose();
			return s;
		}

		// mega model export methods
		public virtual void ToCopy(CModel model, List<CModelElement> copyList)
		{
			// The default copy adds only this element. Overrides can gather related elements
			// through AddToCopy, which ignores null and elements already listed, so the list never
			// holds duplicates.
			AddToCopy(copyList, this);
		}
		protected void AddToCopy(List<CModelElement> copyList, CModelElement add)
		{
			// Contains uses Equals, which by default compares references, and scans the list on
			// every add.
			if(add != null && !copyList.Contains(add))
				copyList.Add(add);
		}
		// helper methods
		protected bool BoolInnerText(XmlNode n)
		{
			// The inner text is lowercased first, so "True" and "TRUE" reach the converter as
			// "true". BoolText passes its string through unchanged.
			return CDataConverter.BoolText(n.InnerText.ToLower());
		}
		protected bool BoolText(string t)
		{
			return CDataConverter.BoolText(t);
		}
		protected EDataType EDataTypeInnerText(XmlNode n)
		{
			return CDataConverter.EDataTypeInnerText(n);
		}
		protected EFlowControl EFlowControlInnerText(XmlNode n)
		{
			return CDataConverter.EFlowControlInnerText(n);
		}
		protected string StringEDataType(EDataType? dt)
		{
			return CDataConverter.StringEDataType(dt);
		}
		protected int IntInnerText(XmlNode n)
		{
			return CDataConverter.IntInnerText(n);
		}
		protected List<string> ListFromInnerText(XmlNode n)
		{
			// Null and empty entries are dropped from the converter's list, mirroring
			// WriteElementFromList, which skips them on output.
			return new List<string>(CDataConverter.ListFromInnerText(n).FindAll(delegate(string s){return !String.IsNullOrEmpty(s);}));
		}
		protected void WriteElementFromList(CXmlWriter writer, string elementName, List<string>values)
		{
			// Nothing is written for an empty list, or one holding only empty strings, because the
			// start element is emitted inside the loop at i == 0. Example: ["a","","b"] filters to
			// ["a","b"]; i=0 opens the element and writes "a" and ",", then i=1 writes "b" and
			// closes, giving a,b.
			List<string> list = new List<string>(values.FindAll(delegate(string s){return !String.IsNullOrEmpty(s);}));
			for(int i =0;i < list.Count;i++)
			{
				if(i == 0)
					writer.WriteStartElement(elementName);
				writer.WriteString(list[i]);
				// The last item closes the element instead of adding a comma, so a one-item list
				// opens, writes and closes in a single pass.
				if(i != list.Count - 1)
					writer.WriteString(",");
				else
					writer.WriteEndElement();
			}
		}
		protected bool IsValidName(string name)
		{
			// Rejects null, empty and whitespace-only names; for example, "  " trims to empty. The
			// name is not trimmed or checked any further.
			return !String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(name.Trim());
		}
	}
	#endregion
}
