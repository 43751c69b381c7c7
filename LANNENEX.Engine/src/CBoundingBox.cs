/*
 * Holds the position and size of a drawn element on a diagram, stored as four integers and also
 * exposed as a Rectangle. FromXML and ToXML read and write the four values as lannenex:x, y, sizeX
 * and sizeY children of a lannenex:boundingBox element, and both clear the dirty flag that every
 * setter raises. GetParent finds the draw element that owns this box.
 */
using System;
using System.Xml;
using System.Drawing;

namespace LANNENEX.Engine
{
	public class CBoundingBox: CModelElement
	{
		#region MemberVariables
		private int m_x;
		private int m_y;
		private int m_sizeX;
		private int m_sizeY;
		#endregion

		#region Properties
		public int X { get { return m_x; } set { m_x = value; Dirty = true; } }
		public int Y { get { return m_y; } set { m_y = value; Dirty = true; } }
		public int SizeX { get { return m_sizeX; } set { m_sizeX = value; Dirty = true; } }
		public int SizeY { get { return m_sizeY; } set { m_sizeY = value; Dirty = true; } }

		/// <summary>
		/// The setter assigns the fields directly and raises Dirty once for all four values.
		/// </summary>
		public Rectangle Place 
		{ 
			get 
			{ 
				return new Rectangle(m_x, m_y, m_sizeX, m_sizeY); 
			} 

			set 
			{
				m_x = value.X;
				m_y = value.Y;
				m_sizeX = value.Width;
				m_sizeY = value.Height;
				Dirty = true;
			} 
		}
		#endregion

		#region Methods
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if (node.Name.CompareTo("lannenex:boundingBox") != 0 || node.NodeType != XmlNodeType.Element)
				throw new CModelException(GetType().Name + ": node isn't a lannenex:boundingBox element!");
			
			// Missing children keep their current values, and a repeated child overwrites the
			// earlier one because there is no duplicate check.
			foreach (XmlNode subNode in node.ChildNodes)
				if (subNode.NodeType == XmlNodeType.Element)
				{
					switch (subNode.Name)
					{
						case "lannenex:x": X = IntInnerText(subNode); break;
						case "lannenex:y": Y = IntInnerText(subNode); break;
						case "lannenex:sizeX": SizeX = IntInnerText(subNode); break;
						case "lannenex:sizeY": SizeY = IntInnerText(subNode); break;
						default: reader.Raise(GetType().Name + ": unknown element " + subNode.Name + " in " + node.Name + "!"); break;
					}
				}
			Dirty = false;
		}

		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:boundingBox");
			writer.WriteElementString("lannenex:x", X.ToString());
			writer.WriteElementString("lannenex:y", Y.ToString());
			writer.WriteElementString("lannenex:sizeX", SizeX.ToString());
			writer.WriteElementString("lannenex:sizeY", SizeY.ToString());
			writer.WriteEndElement();
			Dirty = false;
		}
		#endregion
        
		#region CModelElement overrides

		/// <summary>
		/// Searches each diagram of the model's presentation for the draw element whose BoundingBox
		/// is this very object. m_parent is overwritten with each diagram's result, so it stays
		/// null when nothing matches and the search runs again on the next call.
		/// </summary>
		public override CModelElement GetParent(CModel model)
		{
			if (m_parent == null)
			{
				foreach (CDiagram diagram in model.Presentation.Diagrams)
				{
					m_parent = diagram.DrawElements.Find(delegate ( CDraw d ) { return ReferenceEquals(d.BoundingBox, this); } );

					if (m_parent != null)
						return m_parent;
				}
			}

			return m_parent;
		}
		#endregion

		#region Constructors
		public CBoundingBox()
			: base()
		{
		}

		/// <summary>
		/// Copies through the setters, so the new box starts dirty.
		/// </summary>
		public CBoundingBox(CBoundingBox copyFrom)
		{
			X		= copyFrom.X;
			Y		= copyFrom.Y;
			SizeX	= copyFrom.SizeX;
			SizeY	= copyFrom.SizeY;			
		}
		#endregion
	}
}
