#region Using statements

using System;
using System.Xml;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;


#endregion

namespace LANNENEX.Engine
{	
	/// <summary>
	/// This class defines source code styling conventions.
	/// </summary>
	/// <remarks>
	/// The following types are supported:
	/// - Entity
	/// - View
	/// - Interface
	/// - Text
	/// The following properties are currently supportewd. More than one can be speified:
	/// - Border color
	/// - Fill color
	/// - Resize to fit columns
	/// - Primary key on left-most column
	/// </remarks>
	public class CStyleConventions : CModelElement
	{
		#region Member attributes

		/// <summary>
		/// Defaults for a new model; the first colour is passed before black, and the entity style
		/// takes two extra false flags.
		/// </summary>
		CEntityStyleConvention m_entity = new CEntityStyleConvention("lannenex:entityStyle",        Color.PowderBlue, Color.Black, false, false);
		CStyleConvention       m_view =   new CStyleConvention      ("lannenex:viewStyle",          Color.DarkKhaki,  Color.Black);
		CStyleConvention       m_interface =   new CStyleConvention("lannenex:interfaceStyle",     Color.SandyBrown, Color.Black);
		CStyleConvention       m_text =   new CStyleConvention      ("lannenex:textStyle",          Color.LightGoldenrodYellow, Color.Black);
		CDrawingStyle		   m_drawingStyle = new CDrawingStyle(EDrawingMode.ERD);

		#endregion

		#region Properties

		/// <summary>
		/// Style convention for entity class or table
		/// </summary>
		[Category("Basic objects")]
		[Description("Entity style settings")]
		public CEntityStyleConvention Entity
		{					
			get
			{								
				return m_entity;
			}
			// Replacing a whole style marks this container dirty; changes inside a style are
			// reported through IsDirty instead.
			set
			{
				m_entity = value;
				Dirty = true;
			}
		}

		
		/// <summary>
		/// Style convention for view class or table
		/// </summary>
		[Category("Basic objects")]
		[Description("View style settings")]
		public CStyleConvention View
		{					
			get
			{								
				return m_view;
			}
			set
			{
				m_view = value;
				Dirty = true;
			}
		}

		
		/// <summary>
		/// Style convention for interface class or table
		/// </summary>
		[Category("Basic objects")]
		[Description("Interface style settings")]
		public CStyleConvention Interface
		{					
			get
			{								
				return m_interface;
			}
			set
			{
				m_interface = value;
				Dirty = true;
			}
		}
	
		/// <summary>
		/// Style convention for text class or table
		/// </summary>
		[Category("Basic objects")]
		[Description("Text box style settings")]
		public CStyleConvention Text
		{					
			get
			{								
				return m_text;
			}
			set
			{
				m_text = value;
				Dirty = true;
			}
		}

		/// <summary>
		/// Style convention for drawing
		/// </summary>
		[Category("Basic objects")]
		[Description("Drawing style settings")]
		public CDrawingStyle DrawingStyle
		{					
			get
			{								
				return m_drawingStyle;
			}
			set
			{
				m_drawingStyle = value;
				Dirty = true;
			}
		}


		#endregion

		#region Methods

		/// <summary>
		/// Default constructor
		/// </summary>
		public CStyleConventions()
		{

		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="copyFrom">Source</param>
		public CStyleConventions(CStyleConventions copyFrom)
		{
			// Deep copies so that editing the copy's styles leaves the source's styles unchanged.
			Entity = new CEntityStyleConvention(copyFrom.Entity);
			View = new CStyleConvention(copyFrom.View);
			Interface = new CStyleConvention(copyFrom.Interface);
			Text = new CStyleConvention(copyFrom.Text);
			DrawingStyle = new CDrawingStyle(copyFrom.DrawingStyle);
			// Set after the property assignments, because each of them sets Dirty to true.
			Dirty = copyFrom.Dirty;
		}

		/// <summary>
		/// Indicates if this instance of the convention is equal to another in terms of implementation
		/// </summary>
		/// <param name="cmp">Object to compare to</param>
		/// <returns>true if equal implementation</returns>
		public bool IsEqual(CStyleConventions cmp)
		{
			// Each style must not be null; IsEqual is called on this instance's members without a
			// null check.
			return 
				cmp != null &&
				Entity.IsEqual(cmp.Entity) &&
				View.IsEqual(cmp.View) &&
				Interface.IsEqual(cmp.Interface) &&
				Text.IsEqual(cmp.Text) &&
				DrawingStyle.IsEqual(cmp.DrawingStyle);
		}
		#endregion
		#region Overrides of CModelElement

		/// <summary>
		/// Indicate that this object or one if its children is dirty
		/// </summary>
		/// <returns>true if dirty</returns>
		public override bool IsDirty()
		{
			// Also dirty when any child style changed, even though this object's own flag is
			// clear.
			return
				base.IsDirty() ||
				Entity.IsDirty() ||
				View.IsDirty() ||
				Interface.IsDirty() ||
				Text.IsDirty() ||
				DrawingStyle.IsDirty();
		}

		/// <summary>
		/// Fiill this instance with data from XML
		/// </summary>
		/// <param name="reader">Reader to perform the creation, including exception handling</param>
		/// <param name="node">Xml node defining the model element</param>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if(node.Name.CompareTo("lannenex:styles") != 0 || node.NodeType != XmlNodeType.Element)
				throw new CModelException(GetType().Name + ": node of wrong type: " + node.NodeType + " " + node.Name);

			foreach(XmlNode child in node.ChildNodes)
			{
				if(child.NodeType == XmlNodeType.Element)
				{
					switch(child.Name)
					{
						case "lannenex:entityStyle":
							// Loads into the existing child objects, so a style missing from the
							// XML keeps its constructor defaults.
							Entity.FromXML(reader, child);
							break;
						case "lannenex:viewStyle":
							View.FromXML(reader, child);
							break;
						case "lannenex:interfaceStyle":
							Interface.FromXML(reader, child);
							break;
						case "lannenex:textStyle":
							Text.FromXML(reader, child);
							break;
						case "lannenex:drawingStyle":
							DrawingStyle.FromXML(reader, child);
							break;
						default:
							reader.Raise(GetType().Name + ": unknown element " + child.Name + " in " + node.Name + "!");
							break;
					}
				}
			}

			// Only clears this object's own flag; the children clear theirs in their own FromXML.
			Dirty = false;
		}

		/// <summary>
		/// Write information stored in properties to an XML writer
		/// </summary>
		/// <param name="writer">Xml writer to perform the writing operation</param>
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:styles");
		
			Entity.ToXML(writer);
			View.ToXML(writer);
			Interface.ToXML(writer);
			Text.ToXML(writer);
			DrawingStyle.ToXML(writer);

			writer.WriteEndElement();

			Dirty = false;
		}

		/// <summary>
		/// Write information stored in properties to a document
		/// </summary>
		/// <param name="writer">Document to perform the writing operation</param>
		public override void ToDocument(CHtmlWriter writer)
		{
			Dictionary<string, string> table = new Dictionary<string, string>();
			
			// Relies on each style's ToString for the text shown.
			table.Add("Entity", Entity.ToString());
			table.Add("View", View.ToString());
			table.Add("Interface", Interface.ToString());
			table.Add("Text", Text.ToString());
			writer.WriteKeyValueTable(@"<div class=""namingConventionsLabel"">Color conventions</div>", table);

			// The same dictionary is reused for the second table, so it must be cleared first.
			table.Clear();
			table.Add("Drawing style", DrawingStyle.ToString());
			writer.WriteKeyValueTable(@"<div class=""namingConventionsLabel"">Drawing conventions</div>", table);
        }

		/// <summary>
		/// Get parent in a safe manner. If not in hierarchy, the parent will be added.
		/// </summary>
		/// <param name="model">Root of the model hierarchy</param>
		/// <returns>Parent if found</returns>
		public override CModelElement GetParent(CModel model)
		{
			if(m_parent == null)
			{
				// A style object that is not the one held by the model's naming settings has no
				// known parent.
				if(model.Naming.Style == this)
				{
					m_parent = model.Naming;
				}
				else
				{
					throw new NotImplementedException();
				}
			}
			return m_parent;
		}
		#endregion
	}
}
