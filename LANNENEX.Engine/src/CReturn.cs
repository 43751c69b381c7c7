using System;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{
	/// <summary>
	/// Represents a return parameter in a service or function
	/// </summary>
	public class CReturn : CParameter
	{
		/// <summary>
		/// Initializing this element from the XML
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="node"></param>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:return") != 0 || node.NodeType != XmlNodeType.Element)
			{
				throw new CModelException(GetType().Name + ": node of wrong type: "
					+ node.NodeType.ToString() + " " + node.Name);
			}

			base.FromXML(reader, node);
			Dirty = false;
		}

		/// <summary>
		/// Write this element to XML
		/// </summary>
		/// <param name="writer"></param>
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:return");
			base.ToXML(writer);
			writer.WriteEndElement();
			Dirty = false;
		}

		/// <summary>
		/// Get the parent object. 
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		public override CModelElement GetParent(CModel model)
		{
			// The parent is looked up once by searching every published method for this exact
			// instance, compared by reference, and then cached.
			if (m_parent == null)
			{
				foreach (CInterface anInterface in model.Publish.Interfaces)
				{
					foreach (CMethod method in anInterface.Methods)
					{
						if (method.ReturnSet.Find((CReturn r) => { return (object)r == (object)this; }) != null)
						{
							m_parent = method;
							return m_parent;
						}
					}
				}
			}
			// Returns null if no published method holds this return; nothing is cached then, so
			// the next call searches again.
			return m_parent;
		}
		/// <summary>
		/// Copy the contents of this class to the target
		/// </summary>
		/// <param name="target"></param>
		/// <returns></returns>
		public CReturn CopyTo(CReturn target)
		{
			return (CReturn)base.CopyTo(target);
		}
	}
}
