using System;
using System.Xml;

namespace LANNENEX.Engine
{
	/// <summary>Meta-data describing a member of one or more datasets
	/// <para>
	/// A member is a field in a dataset and in general it comes from a member field of some data store. However
	/// for calculated output there may be no source :: member meta-data. 
	/// </para>
	/// </summary>
	public class CMember : CModelElement
	{
		/// <summary>
		/// Empty means not yet read. FromXML relies on this to detect a duplicate name.
		/// </summary>
		private string m_name = string.Empty;

		/// <summary>Get/Set the data member name
		/// </summary>
		/// <value>the data member name</value>
		public string Name
		{
			get { return m_name; }
			set 
			{ 
				m_name = value; 
				Dirty = true;
			}
		}

		/// <summary>
		/// Null means unset. FromXML relies on null to detect duplicates, and ToXML writes the
		/// source only when both this and SourceMember are set.
		/// </summary>
		private string m_sourceDataset;

		/// <summary>Get/Set the name of a dataset for this member
		/// <para>
		/// If a dataset name is not supplied, then the <c>sourceMemberName</c> attribute must also be null.
		/// </para>
		/// </summary>
		/// <value>the data member name</value>
		public string SourceDataset
		{
			get { return m_sourceDataset; }
			set 
			{ 
				m_sourceDataset = value; 
				Dirty = true;
			}
		}

		private string m_sourceMember;

		/// <summary>Get/Set the name of a member (field) in the source store
		/// <para>
		/// If a member name is not supplied, then the <c>sourceDataset</c> attribute must also be null.
		/// </para>
		/// </summary>
		/// <value>the source data attribute name</value>
		public string SourceMember
		{
			get { return m_sourceMember; }
			set 
			{ 
				m_sourceMember = value; 
				Dirty = true;
			}
		}

		/// <summary>
		/// Debugging aid, enables a <c>ToString</c> on the member
		/// </summary>
		/// <returns>the name of the member</returns>
		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Suggest a member name for this stored member, to assist entity and method naming.
		/// </summary>
		public string SuggestName()
		{
			// Example: dataset "Order" and member "Id" give "OrderId". If either is missing, the
			// generic "member" is returned.
			if (SourceMember == null || SourceDataset == null)
				return "member";
			return SourceDataset + SourceMember;
		}

		/// <summary>
		/// Read the element from the currently set XmlNode's InnerXml
		/// </summary>
		/// <exception cref="LANNENEX.Engine.CModelException">in response to any errors</exception>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:member") != 0 || node.NodeType != XmlNodeType.Element)
				throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element)
				{
					switch (child.Name)
					{
						case "lannenex:name":
							// A repeated child is an error. An empty first name is not caught here
							// but by the check after the loop.
							if (Name != string.Empty)
								throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
							Name = child.InnerText;
							break;
						case "lannenex:sourceDatasetName":
							if (SourceDataset != null)
								throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
							SourceDataset = child.InnerText;
							break;							
						case "lannenex:sourceMemberName":
							if (SourceMember != null)
								throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
							SourceMember = child.InnerText;
							break;
						default:
							reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
							break;
					}
				}
			}
			// A name is required. An empty tag counts as missing.
			if (Name == string.Empty)
				throw new CModelException(GetType().Name + ": element lannenex:name missing or empty");
			// Setters called during reading set Dirty, so it is cleared here.
			Dirty = false; // even if we can't write it back, we've updated it
		}
		
		/// <summary>
		/// Write the element to the stream, sythesise the node type and attributes as necessary.
		/// </summary>
		/// <exception cref="LANNENEX.Engine.CModelException">in response to any errors</exception>
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:member");
			writer.WriteElementString("lannenex:name", Name);
			// The source pair is written together or not at all. A member with only one of them
			// set loses it on writing.
			if (SourceDataset != null && SourceMember != null) {
				writer.WriteElementString("lannenex:sourceDatasetName", SourceDataset);
				writer.WriteElementString("lannenex:sourceMemberName", SourceMember);
			}
			writer.WriteEndElement();
			Dirty = false;
		}

		/// <inheritdoc/>
		/// <remarks>This function find methods within the model interfaces and their compositions.</remarks>
		public override CModelElement GetParent(CModel model) 
		{
			if (m_parent == null) {
				foreach (CInterface intrface in model.Publish.Interfaces) {
					// Only composed methods are searched. A cast is safe because of the FindAll
					// filter.
					foreach (CComposedMethod method in intrface.Methods.FindAll(delegate(CMethod m) { return m is CComposedMethod;})) {

						// find input 
						m_parent = method.Composition.Input.Members.Find(
							new CModelFinderByRef(this).FindMember);

						// Parents are checked in order: input, output, then each call dataset. The
						// first dataset holding this exact instance wins.
						if (method.Composition.Input.Members.Find(
							new CModelFinderByRef(this).FindMember) != null) {
							m_parent = method.Composition.Input;
							return m_parent;
						}

						// find output
						if (method.Composition.Output.Members.Find(
							new CModelFinderByRef(this).FindMember) != null) {
							m_parent = method.Composition.Output;
							return m_parent;
						}

						// find call members
						foreach (CCall call in method.Composition.Calls) {
							if (call.Dataset.Members.Find(
								new CModelFinderByRef(this).FindMember) != null) {
								m_parent = call.Dataset;
								return m_parent;
							}
						}
					}
				}
			}
			// Null when the member is in no composed method. The search is then repeated on the
			// next call.
			return m_parent;
		}

		#region Copy and Equality

		/// <summary>
		/// Descendant copy to allow copy and equal functions in the base
		/// <para>This copies the name, sourceDataset and sourceMember fields</para>
		/// </summary>
		/// <param name="target">copy to this target</param>
		/// <returns>the target</returns>
		public CMember CopyTo(CMember target) 
		{
			target.Name = Name;
			target.SourceDataset = SourceDataset;
			target.SourceMember = SourceMember;
			// Reset after the setters above marked the target dirty, so a fresh copy reads as
			// unchanged.
			target.Dirty = false;
			return (CMember)target;
		}		

		#endregion
	}
}
