using System;
using System.Xml;

namespace LANNENEX.Engine
{
	public class CCustomDataType : CModelElement
	{
		/// <summary>Construct a standard CCustomDataType.
		/// </summary>
		public CCustomDataType()
		{
		}

		/// <summary>Make a copy of a CCustomDataType.
		/// </summary>
		public CCustomDataType(CCustomDataType copyFrom)
		{
			DataTypeAlias = copyFrom.DataTypeAlias;
			DataType = copyFrom.DataType;
			DataSize = copyFrom.DataSize;
			// Copied last, because each setter above marks the copy dirty. This restores the
			// source's state.
			Dirty = copyFrom.Dirty;
		}

		private string m_dataTypeAlias = string.Empty;


		/// <summary>Get/Set the external type/class name
		/// </summary>
		/// <value>external type/class name of the attribute</value>
		public string DataTypeAlias
		{
			get { return m_dataTypeAlias; }
			set 
			{ 
				m_dataTypeAlias = value; 
				Dirty = true;
			}
		}

		/// <summary>
		/// Backing field for DataType.
		/// </summary>
		private EDataType m_dateType;

		/// <summary>Get/Set the Data Type
		/// </summary>
		/// <value>set the attribute data type for getting or setting data</value>
		public EDataType DataType
		{
			get { return m_dateType; }
			set 
			{ 
				m_dateType = value; 
				Dirty = true;
			}
		}

		private int? m_dataSize;

		/// <summary>Get/Set the Data Size
		/// </summary>
		/// <value>the size in bytes for the inner type, or null</value>
		public int? DataSize
		{
			get { return m_dataSize; }
			set 
			{ 
				m_dataSize = value; 
				Dirty = true;
			}
		}
		#region Compare and equal

		public bool IsEqual(CCustomDataType cmp)
		{
			// Compares values only. Dirty state and parent are ignored.
			return DataTypeAlias == cmp.DataTypeAlias 
						&& DataType == cmp.DataType 
						&& DataSize == cmp.DataSize;
		}

		#endregion

		#region XML Read/Write functions

		/// <summary>
		/// Read the element from the currently set XmlNode's InnerXml
		/// </summary>
		/// <exception cref="LANNENEX.Engine.CModelException">in response to any errors</exception>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			// Rejects anything other than a lannenex:customDataType element. Names are compared with
			// their prefix, so a different prefix fails.
			if (node.Name.CompareTo("lannenex:customDataType") != 0 || node.NodeType != XmlNodeType.Element) 
				throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);
			// process the child tags
			foreach (XmlNode child in node.ChildNodes) {
				// Text, whitespace and comment nodes are skipped.
				if (child.NodeType == XmlNodeType.Element) {
					switch (child.Name) {
						case "lannenex:dataTypeAlias":
							// A repeated child element simply overwrites the earlier value. No
							// duplicate check is made here.
							DataTypeAlias = child.InnerText;
							break;
						case "lannenex:dataType":
							DataType = EDataTypeInnerText(child);
							break;
						case "lannenex:dataSize":
							DataSize = IntInnerText(child);
							break;
						default:
							// Unknown children are passed to the reader rather than thrown here,
							// so the reader decides whether they are fatal.
							reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
							break;
					}
				}
			}
			// The setters called while reading set Dirty, so it is cleared once reading ends.
			Dirty = false; // even if we can't write it back, we've updated it
		}
		
		/// <summary>
		/// Write the element to the stream, sythesise the node type and attributes as necessary.
		/// </summary>
		/// <exception cref="LANNENEX.Engine.CModelException">in response to any errors</exception>
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:customDataType");
			writer.WriteElementString("lannenex:dataTypeAlias", DataTypeAlias);
			writer.WriteElementString("lannenex:dataType", StringEDataType(DataType));
			// dataSize is written only when set. On reading, an absent tag leaves DataSize null,
			// so null round-trips.
			if (DataSize != null)
				writer.WriteElementString("lannenex:dataSize", ((int)DataSize).ToString());
			writer.WriteEndElement();
			Dirty = false;
		}

		public override void ToDocument(CHtmlWriter  writer) 
		{
		}

		#endregion

		#region Change Tracking

		public override bool IsDirty ()
		{
			return base.IsDirty ();
		}

		#endregion

		public override CModelElement GetParent(CModel model) 
		{
			if (m_parent == null) {
				// Matches by reference, not by IsEqual. An equal copy is not taken as a member of
				// the naming list.
				if (model.Naming.CustomDataTypes.Find(
					delegate(CCustomDataType c) { return c == this; }) != null) 
				{
					m_parent = model.Naming;
					return m_parent;
				}
			}
			// If the type is not found, the result is null and is searched again on the next call.
			return m_parent;
		}
	}
}
