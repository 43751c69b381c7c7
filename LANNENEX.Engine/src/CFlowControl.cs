using System.Xml;

namespace LANNENEX.Engine
{
	/// <summary>
	/// A flow control for a call, making the internal calls part of a flow
	/// </summary>
	public class CFlowControl : CModelElement
    {
        #region Members

        private string m_sourceDataset = string.Empty;
		private string m_sourceMember = string.Empty;
		private EFlowControl m_type;

		#endregion Members

		#region Properties

		/// <summary>
		/// The source dataset for flow control
		/// </summary>
		public string SourceDataset
		{
			get { return m_sourceDataset; }
			set { m_sourceDataset = value; Dirty = true; }
		}

		/// <summary>
		/// The source member for flow control
		/// </summary>
		public string SourceMember
		{
			get { return m_sourceMember; }
			set { m_sourceMember = value; Dirty = true; }
		}

		/// <summary>
		/// The flow control type
		/// </summary>
		public EFlowControl Type
		{
			get { return m_type; }
			set { m_type = value; Dirty = true; }
		}
		#endregion Properties

		#region Miscellaneous

		/// <summary>
		/// Goes through the setters, so a reset always marks the element dirty.
		/// </summary>
		public void Reset()
		{
			Type = EFlowControl.None;
			SourceDataset = string.Empty;
			SourceMember = string.Empty;
		}

		/// <summary>
		/// Tells if this flow control is valid: flow control cannot be none
		/// </summary>
		/// <returns></returns>
		public bool IsValid()
		{
			// All three parts are needed; a flow control missing any of them counts as none.
			return Type != EFlowControl.None && !string.IsNullOrEmpty(SourceDataset) && !string.IsNullOrEmpty(SourceMember);
		}

		public override string ToString()
		{
			return Type.ToString() + " " + (SourceDataset ?? string.Empty) + "." + (SourceMember ?? string.Empty);
		}
		#endregion Miscellaneous

		#region Serialisation

		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:flowControl") != 0 || node.NodeType != XmlNodeType.Element)
				throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);

			foreach (XmlNode child in  node.ChildNodes)
				if (child.NodeType == XmlNodeType.Element)
					switch (child.Name)
					{
						case "lannenex:flowControlType":
							// Duplicate checks rely on the starting values (None and empty), so a
							// repeated empty value or None slips through.
							if (Type != EFlowControl.None)
								throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
							Type = EFlowControlInnerText(child);
							break;
						
						case "lannenex:sourceDatasetName":
							if (!string.IsNullOrEmpty(SourceDataset))
								throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
							SourceDataset = child.InnerText;
							break;

						case "lannenex:sourceMemberName":
							if (!string.IsNullOrEmpty(SourceMember))
								throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
							SourceMember = child.InnerText;
							break;

						// Unknown elements are ignored silently here, unlike the other readers,
						// which raise them.
						default:
							break;
					}

			// A partial flow control read from XML is cleared completely rather than kept half
			// set.
			if (!IsValid())
				Reset();

			Dirty = false;
		}

		public override void ToXML(CXmlWriter writer)
		{
			if (IsValid())
			{
				writer.WriteStartElement("lannenex:flowControl");
				writer.WriteElementString("lannenex:flowControlType", Type.ToString());
				writer.WriteElementString("lannenex:sourceDatasetName", SourceDataset);
				writer.WriteElementString("lannenex:sourceMemberName", SourceMember);
				writer.WriteEndElement();
			}
			Dirty = false; // Also satisfied if this flow control will not be saved, because it is not valid!
		}

		#endregion Serialisation

		#region Navigation methods

		/// <summary>
		/// Retrieves the parent of this flow control.
		/// </summary>
		/// <param name="model">The model that owns this flow control</param>
		/// <returns>The parent of this flow control. This is a call to a method within a map composition.</returns>
		public override CModelElement GetParent(CModel model)
		{
			if (m_parent == null)
				foreach (CInterface i in model.Publish.Interfaces)
					foreach (CComposedMethod cm in i.Methods.FindAll((CMethod m) => { return m is CComposedMethod; }))
					{
						// Only calls inside composed methods are searched; if nothing matches,
						// m_parent stays null and lookup runs again next time.
						m_parent = cm.Composition.Calls.Find((CCall c) => { return c.FlowControl == this; });
						if (m_parent != null)
							return m_parent;
					}
			return m_parent;
		}

		#endregion

		/// <summary>
		/// Copies this model to the target model.
		/// </summary>
		/// <param name="target">The model to copy to.</param>
		/// <returns></returns>
		public CFlowControl CopyTo(CFlowControl target)
		{
			target.SourceDataset = SourceDataset;
			target.SourceMember = SourceMember;
			target.Type = Type;
			// The copy counts as unmodified even though the setters above have just marked it
			// dirty.
			target.Dirty = false;
			return target;
		}
	}
}
