using System.Xml;
namespace LANNENEX.Engine
{
	/// <summary>
	/// a drawable diagram item
	/// </summary>
	public class CDraw : CModelElement
	{
    	private CColor       m_colors      = new CColor();
		private CBoundingBox m_boundingBox = new CBoundingBox();
    	private bool         m_selected    = false; 
    	
		/// <summary>
		/// Get whether this element is selected 
		/// </summary>
    	public bool Selected
	    {
    		get { return m_selected; }
    		set { m_selected = value; }
	    }
    	
		/// <summary>
		/// get/set BoundingBox
		/// </summary>
		public CBoundingBox BoundingBox
		{
			get { return m_boundingBox; }
			set
			{
				m_boundingBox = value;
				this.Dirty = true;
			}
		}
		/// <summary>
		/// get/set colors
		/// </summary>
		public CColor Colors
		{
			get { return m_colors; }
			set
			{
				m_colors = value;
				this.Dirty = true;
			}
		}

		/// <inheritdoc />
    	public override bool IsDirty()
    	{
    		// Bounding box and colors are owned sub-objects, so their changes count as changes of
    		// the draw.
    		return (    this.Dirty
    				 || this.BoundingBox.IsDirty()
    				 || this.Colors.IsDirty()
    				 );
    	}
    	
		/// <summary>
		/// Fill this object from XML
		/// </summary>
		/// <param name="reader">the reader with which to parse</param>
		/// <param name="node">the XML node with which to parse</param>
		/// <remarks>
		/// override this function with a switch to construct according to the node name!
		/// </remarks>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			// Called once per child element by subclasses for names they do not know; it handles
			// only the shared bounding box and color.
			switch (node.Name)
			{
				case "lannenex:boundingBox":
					this.BoundingBox.FromXML(reader, node);
					break;

				case "lannenex:color":
					this.Colors.FromXML(reader, node);
					break;

				default:
					reader.Raise(base.GetType().Name+": unknown element "+
						node.Name+"!"
					    );
					break;
			}
		}

		/// <summary>
		/// Write this at the current file position of the stream
		/// setting Dirty back to false
		/// </summary>
		public override void ToXML(CXmlWriter writer)
		{
			// Writes only the shared children; subclasses wrap this in their own start and end
			// element.
			this.BoundingBox.ToXML(writer);
			this.Colors.ToXML(writer);
		}

		/// <summary>
		/// tell our parent if we are its child
		/// </summary>
		public override CModelElement GetParent(CModel model)
		{
			if ( m_parent == null )
			{
				// Scans all diagrams and caches the first one holding this exact object.
				foreach (CDiagram draw in model.Presentation.Diagrams)
				{
					if (draw.DrawElements.Find(delegate (CDraw d)
					                           {return d == this;}
					                          )!=null
					    )
					{ m_parent = draw; return m_parent;}
				}
			}
			return m_parent;
		}
		/// <summary>
		/// default ctor
		/// </summary>
		protected CDraw()
		{
		}
		/// <summary>
		/// default ctor with a style convention init
		/// </summary>
		public CDraw(CStyleConvention style)
		{
    		// Only colors come from the style; the bounding box keeps its default.
    		m_colors = new CColor(style.BgColor, style.TextColor);
		}
	}
}
