/*
 * Serializes a method argument as a lannenex:argument element wrapped around the content
 * CParameter reads and writes. It also finds the method that owns the argument in the model.
 */
namespace LANNENEX.Engine
{
	using System;
	using System.Xml;

	public class CArgument : CParameter
	{
		public CArgument()
		{
		}
		override
		public void FromXML(CXmlReader reader, XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:argument") != 0 || node.NodeType != XmlNodeType.Element)
				throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType.ToString() + " " + node.Name);

			base.FromXML(reader, node);
			Dirty = false;
		}
		override
		public void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:argument");
			base.ToXML(writer);
			writer.WriteEndElement();
			Dirty = false;
		}
		override
		public CModelElement GetParent(CModel model)
		{
			if (m_parent == null)
			{
				// Methods of every published interface are scanned for this exact instance. The
				// first match is cached; while none is found, each call searches again and returns
				// null.
				foreach (CInterface _interface in model.Publish.Interfaces)
				{
					foreach (CMethod method in _interface.Methods)
					{
						if (method.Arguments.Find(delegate(CArgument a){ return a == this; }) != null)
						{
							m_parent = method;
							return m_parent;
						}
					}
				}
			}
			return m_parent;
		}
		public CArgument CopyTo(CArgument target)
		{
			return (CArgument)base.CopyTo(target);
		}
	}
}
