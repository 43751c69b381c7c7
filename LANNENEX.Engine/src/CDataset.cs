using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{
	public class CDataset : CModelElement
    {
        #region Members

        private string m_name = string.Empty;
		private System.Collections.Generic.List<CMember> m_members = new System.Collections.Generic.List<CMember>();
		/// <summary>
		/// Member count recorded at the last load, save or copy; IsDirty compares it with the
		/// current count so that added or removed members are noticed.
		/// </summary>
		int _nMembers;

		#endregion Members

		#region Properties

		/// <summary>
		/// The name of the dataset
		/// </summary>
		public string Name
		{
			get { return m_name; }
			set { m_name = value; Dirty = true; }
		}

		public System.Collections.Generic.List<CMember> Members
		{
			get { return m_members; }
			set { m_members = value; Dirty = true; }
		}
		#endregion Properties

		#region Miscellaneous

		public override string ToString()
		{
			return Name;
		}
		#endregion

		#region The serializing methods

		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:dataset") != 0 || node.NodeType != XmlNodeType.Element)
				throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);

			foreach (XmlNode child in  node.ChildNodes)
				if (child.NodeType == XmlNodeType.Element)
					switch (child.Name)
					{
						case "lannenex:name":
							// Name starts empty, so a second lannenex:name raises an error; an empty
							// first name is not caught here but by the check after the loop.
							if (Name != string.Empty)
								throw new CModelException(GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!");
							Name = child.InnerText;
							break;

						case "lannenex:member":
							CMember member = new CMember();
							// The member is added before it is parsed, so a member that fails to
							// parse stays in the list.
							Members.Add(member);
							member.FromXML(reader, child);
							break;

						default:
							reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
							break;
					}
			if (Name == string.Empty)
				throw new CModelException(GetType().Name + ": element lannenex:name missing or empty");

			DirtyContainer(false);
		}

		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:dataset");
			writer.WriteElementString("lannenex:name", Name);

			foreach (CMember m in Members)
				m.ToXML(writer);

			writer.WriteEndElement();
			DirtyContainer(false);
		}
		#endregion The serializing methods

		#region Navigation methods
		
		/// <summary>
		/// Retrieves the parent of this dataset.
		/// </summary>
		/// <param name="model">The model that owns this dataset</param>
		/// <returns>The parent of this dataset. This is most typically a method, as datasets are the input and output of exposed methods.
		/// It may also be a call to a method, if the dataset belongs to an internal method, for instance created by a map composition.</returns>
		public override CModelElement GetParent(CModel model)
		{
			// The parent is either the composition whose input or output this is, or the call that
			// owns this dataset. The result is cached in m_parent.
			if (m_parent == null)
				foreach (CInterface i in model.Publish.Interfaces)
					foreach (CComposedMethod cm in i.Methods.FindAll((CMethod m) => { return m is CComposedMethod; }))
					{
						if (cm.Composition.Input == this || cm.Composition.Output == this)
						{
							m_parent = cm.Composition;
							return m_parent;
						}
						else
						{
							m_parent = cm.Composition.Calls.Find((CCall c) => { return c.Dataset == this; });
							if (m_parent != null)
								return m_parent;
						}
					}
			return m_parent;
		}

		#endregion Navigation methods

		public override bool IsDirty()
		{
			foreach (CMember member in Members)
				if (member.IsDirty())
					return true;
			return DirtyContainer(null);
		}

		/// <summary>
		/// Passing null only checks: the flag is raised if the member count changed. Passing a
		/// value sets Dirty and records the current member count.
		/// </summary>
		bool DirtyContainer(bool? dirty)
		{
			if (dirty == null)
			{
				if (_nMembers != Members.Count)
					Dirty = true;
			}
			else
			{
				_nMembers = Members.Count;
				Dirty = dirty ?? false;
			}
			return Dirty;
		}

		/// <summary>
		/// Copies this dataset into the target dataset.
		/// </summary>
		/// <param name="target">The dataset to copy to.</param>
		/// <returns></returns>
		public CDataset CopyTo(CDataset target)
		{
			target.Name = Name;
			// The source's recorded count is copied even though members are appended to whatever
			// the target already holds, so a non-empty target reports dirty.
			target._nMembers = _nMembers;
			foreach (CMember m in Members)
				target.Members.Add(m.CopyTo(new CMember()));
			target.Dirty = false;
			return target;
		}
	}
}
