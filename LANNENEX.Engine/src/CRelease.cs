using System;
using System.Xml;

namespace LANNENEX.Engine
{
	/// <summary>
	/// This class describes a release point
	/// </summary>
	public class CRelease : CEvolution
	{
		string m_comment;

		/// <summary>
		/// Get or set the comment of this element
		/// </summary>
		public string Comment
		{ 
			get { return m_comment; }
			set { m_comment = value; Dirty = true;}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public CRelease()
		{
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		public CRelease(CRelease copyFrom) : base(copyFrom)
		{
			Comment = copyFrom.Comment;
		}

		/// <summary>
		/// Initialize this element from the XML
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="node"></param>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:release") != 0 || node.NodeType != XmlNodeType.Element)
			{
				throw new CModelException(GetType().Name + ": node of wrong type: "
					+ node.NodeType.ToString() + " " + node.Name);
			}

			base.FromXML(reader, node);
			// process specific elements
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element)
				{
					switch (child.Name)
					{
						// These elements have no case of their own here and are left to
						// base.FromXML; listing them stops them being raised as unknown.
						case "lannenex:sequenceNumber":
							break;
						case "lannenex:timeStamp":
							break;
						case "lannenex:majorVersion":
							break;
						case "lannenex:minorVersion":
							break;
						case "lannenex:comment":
							Comment = child.InnerText;
							break;
						default:  // unknown element
							reader.Raise(GetType().Name + ": unknown element " + child.Name
								+ " in " + node.Name + "!");
							break;
					}
				}
			}
			// Clears the flag that setting Comment raised during the read.
			Dirty = false;
		}

		/// <summary>
		/// Write this element to XML
		/// </summary>
		/// <param name="writer"></param>
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:release");
			base.ToXML(writer);
			// A null comment writes no element; an empty string still writes one.
			if (Comment != null)
			{
				writer.WriteElementString("lannenex:comment", Comment);
			}
			writer.WriteEndElement();
			Dirty = false;
		}

		/// <summary>
		/// Make this evolution operation
		/// </summary>
		/// <param name="modelBeforeChange"></param>
		public override void Evolve(CModel modelBeforeChange)
		{
			// A release changes no model content; it only fires an event, which
			// CSnapshot.OnReleaseEvent counts.
			modelBeforeChange.FireEvent(new CReleaseEvent(this));
		}

		public override string ToString()
		{
			return "Release point - " + (Comment ?? string.Empty);
		}
	}
}
