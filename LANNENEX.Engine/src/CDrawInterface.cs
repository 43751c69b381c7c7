using System;
using System.Collections.Generic;
using System.Xml;
namespace LANNENEX.Engine
{
	/// <summary>
	/// drawable interface
	/// </summary>
	public class CDrawInterface : CDraw
	{
		private string    m_interfaceName = string.Empty;
		/// <summary>
		/// Name of the interface in this drawable element
		/// </summary>
		public string InterfaceName
		{
			// getter
			get { return m_interfaceName; }
			// setter
			set
			{
				m_interfaceName = value;
				this.Dirty = true;
			}
		}

		/// <summary>
		/// Construct this object from an XML DOM node
		/// </summary>
		/// <param name="reader">the reader to be used for callbacks</param>
		/// <param name="node">the DOM node to parse and construct from</param>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if (            node.Name.CompareTo("lannenex:drawInterface") != 0
				|| node.NodeType         != XmlNodeType.Element
				)
			{
				throw new CModelException(base.GetType().Name+
											 ": node isn't a lannenex:drawInterface element!"
											 );
			}

			//parse subelements
			foreach (XmlNode parse in node.ChildNodes)
			{
				if (parse.NodeType == XmlNodeType.Element)
				{
					switch (parse.Name)
					{
						case "lannenex:interfaceName":
							// A second lannenex:interfaceName is an error; this relies on the name
							// starting out empty.
							if (this.InterfaceName != string.Empty)
							{
								throw new CModelException(base.GetType().Name+
									": multiple occurances of "+parse.Name+
									" in "+node.Name+"!"
									);
							}
							this.InterfaceName = parse.InnerText;
							break;

						default:
							// Unrecognized children go to CDraw, which reads bounding box and
							// color and reports anything else.
							base.FromXML(reader, parse);
							break;
					}
				}
			}

			//check mandatory properties
			if (this.InterfaceName == string.Empty)
			{
				throw new CModelException(base.GetType().Name+
					": element lannenex:interfaceName missing or empty"
					);
			}

			// Parsing went through setters that marked the object dirty; freshly loaded state is
			// reset to clean.
			this.Dirty = false;
		}

		/// <summary>
		/// Write this at the current file position of the stream
		/// setting Dirty back to false
		/// </summary>
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:drawInterface");
			writer.WriteElementString("lannenex:interfaceName", this.InterfaceName);
			// Shared bounding box and color are written after the interface name, inside the same
			// element.
			base.ToXML(writer);
			writer.WriteEndElement();
			this.Dirty = false;
		}
		/// <summary>
		/// Write a document representation of this element to writer
		/// </summary>
    	public override void ToDocument(CHtmlWriter writer)
    	{
    		// Interfaces are looked up in Publish; a missing interface writes nothing.
    		CInterface interf = writer.Model.Publish.Interfaces.Find(
    		        new CModelFinder(this.InterfaceName).FindInterface
    		        );
    		if (interf != null)
    		{
    			interf.ToDocument(writer);
    		}
    	}

		/// <summary>
		/// handle interface renaming
		/// </summary>
		protected override void OnRenameInterfaceEvent(CModelEvent modelEvent)
		{
			CRenameInterfaceEvent e = (CRenameInterfaceEvent)modelEvent;

			// Compares against the old name, so only draws of the renamed interface follow the new
			// name.
			if ((e.Element as CInterface).Name.CompareTo(InterfaceName) == 0)
			{
				this.InterfaceName = e.NewName;
			}
		}
		      
        /// <summary>
        /// Copy interface, and add this draw obj.
        /// </summary>
    	public override void ToCopy(CModel model, List<CModelElement> copyList)
	    {
			CInterface interf = model.Publish.Interfaces.Find(
								new CModelFinder(this.InterfaceName).FindInterface
    		                    );
    		// A draw whose interface is missing is not copied at all.
    		if (interf != null)
    		{
    			interf.ToCopy(model, copyList);
    			AddToCopy(copyList, this);
    		}
	    }

		/// <summary>
		/// default ctor
		/// </summary>
		public CDrawInterface() : base(DefaultStyle())
		{
		}
		/// <summary>
		/// ctor with a style convention init
		/// </summary>
		public CDrawInterface(CStyleConvention style) : base(style??DefaultStyle())
		{
		}
		
		/// <summary>
		/// Return a default StyleConvention
		/// </summary>
		protected static CStyleConvention DefaultStyle()
		{
			return new CStyleConventions().Interface;
		}
	}
}
