using System;
using System.Collections.Generic;
using System.Net;
using System.Xml;
namespace LANNENEX.Engine
{
	/// <summary>
	/// A diagram rendering graphics visible to the user
	/// </summary>
	public class CDiagram : CModelElement
	{
		private string                m_name        = string.Empty;
		private List<CDraw>           m_drawElements= new List<CDraw>();
		/// <summary>
		/// Count of draw elements at the last load or save; DirtyContainer compares against it to
		/// notice additions and removals.
		/// </summary>
		private int                   _nDrawElements= 0;
		private EDrawingMode?         m_mode        = null;
		/// <summary>
		/// the diagram name to be used to reference it
		/// </summary>
		public string Name
		{
			// getter
			get { return m_name; }
			// setter
			set
			{
				m_name = value;
				this.Dirty = true ;
			}
		}
		/// <summary>
		/// get/set the collection of draw elements that this diagram consists of
		/// </summary>
		public List<CDraw> DrawElements
		{
			get { return m_drawElements; }
			// This setter does not mark the diagram dirty; a changed count is still caught by
			// IsDirty through DirtyContainer.
			set { m_drawElements = value; }
		}
		/// <summary>
		/// how are things drawn
		/// </summary>
		public EDrawingMode? Mode
		{
			// getter
			get { return this.m_mode; }
			// setter
			set
			{
				m_mode = value;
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
			CDraw child;
			if (            node.Name.CompareTo("lannenex:diagram") != 0
				|| node.NodeType         != XmlNodeType.Element
				)
			{
				throw new CModelException(base.GetType().Name+
											 ": node isn't a lannenex:diagram element!"
											 );
			}

			//parse subelements
			foreach (XmlNode parse in node.ChildNodes)
			{
				if (parse.NodeType == XmlNodeType.Element)
				{
					switch (parse.Name)
					{
						case "lannenex:name":
							if (this.Name != string.Empty)
							{
								throw new CModelException(base.GetType().Name+
									": multiple occurances of "+parse.Name+
									" in "+node.Name+"!"
									);
							}
							this.Name = parse.InnerText;
							break;
						case "lannenex:drawEntity":
							child = new CDrawEntity();
							// Each child is added to the list before it parses, so it is already
							// in the diagram even if its FromXML throws.
							this.DrawElements.Add(child);
							child.FromXML(reader, parse);
							break;
						case "lannenex:drawView":
							child = new CDrawView();
							this.DrawElements.Add(child);
							child.FromXML(reader, parse);
							break;
						case "lannenex:drawInterface":
							child = new CDrawInterface();
							this.DrawElements.Add(child);
							child.FromXML(reader, parse);
							break;
						case "lannenex:drawText":
							child = new CDrawText();
							this.DrawElements.Add(child);
							child.FromXML(reader, parse);
							break;
						// lannenex:drawingMode may occur only once; lannenex:drawingModeX below may
						// override it afterwards.
						case "lannenex:drawingMode":
							if (this.Mode != null)
							{
								throw new CModelException(base.GetType().Name+
									": multiple occurances of "+parse.Name+
									" in "+node.Name+"!"
									);
							}
							this.Mode = (EDrawingMode)Enum.Parse(typeof(EDrawingMode), parse.InnerText);
							break;
						// This element carries RDB, which ToXML writes as ERD under
						// lannenex:drawingMode; an unknown value is only reported, so the ERD fallback
						// stays.
						case "lannenex:drawingModeX":
							try
							{
								this.Mode = (EDrawingMode)Enum.Parse(typeof(EDrawingMode), parse.InnerText);
							}
							catch (Exception )
							{
								reader.Raise(base.GetType().Name+
											 ": unknown enum  "+parse.InnerText+
								             " in "+node.Name+"!"
								             );
							}
							break;
							
						default:
							reader.Raise(base.GetType().Name+": unknown element "+
								parse.Name+" in "+node.Name+"!"
							    );
							break;
					}
				}
			}

			//check mandatory properties
			if (this.Name == string.Empty)
			{
				throw new CModelException(base.GetType().Name+
					": element lannenex:name missing or empty"
					);
			}
			
			// Resets dirty and records the loaded element count as the new baseline.
			DirtyContainer(false);
		}

		/// <summary>
		/// Write an XML node in the stream representing this object,
		/// setting Dirty back to false
		/// </summary>
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:diagram");

			writer.WriteElementString("lannenex:name", this.Name);
			foreach (CDraw draw in this.DrawElements)
			{
				draw.ToXML(writer);
			}

			if (this.Mode != null)
			{
				// RDB is written as ERD here and the real value goes in lannenex:drawingModeX, so a
				// reader that cannot parse RDB in lannenex:drawingMode still gets a valid mode.
				writer.WriteElementString("lannenex:drawingMode",
				                          ( (this.Mode == EDrawingMode.RDB)
				                                  ? EDrawingMode.ERD.ToString()
				                                  : this.Mode.ToString()
				                          ));

				if (this.Mode == EDrawingMode.RDB)
					writer.WriteElementString("lannenex:drawingModeX", this.Mode.ToString());
			}
			writer.WriteEndElement();
			DirtyContainer(false);
		}
		/// <summary>
		/// Write a document representation of this element to writer
		/// </summary>
	    public override void ToDocument(CHtmlWriter writer)
	    {
    		CModelElement tParent = writer.Parent;
    		writer.Parent = this;
	    	
			Dictionary<String, List<CDraw>> selDraw = new Dictionary<String,List<CDraw>>();
			selDraw.Add("texts", new List<CDraw>());
			selDraw.Add("entities", new List<CDraw>());
			selDraw.Add("views", new List<CDraw>());
			selDraw.Add("interfaces", new List<CDraw>());
			
			foreach (CDraw draw in this.DrawElements)
			{
				// Draws are grouped by kind so each kind is rendered as one block; a draw of any
				// other type is left out of the HTML.
				if (draw is CDrawText)
				{selDraw["texts"].Add(draw); continue;}
				if (draw is CDrawEntity)
				{selDraw["entities"].Add(draw); continue;}
				if (draw is CDrawView)
				{selDraw["views"].Add(draw); continue;}
				if (draw is CDrawInterface)
				{selDraw["interfaces"].Add(draw); continue;}
			}

    		writer.WriteLine("<div class=\"diagram\">");
    		// Under the model, the diagram renders as a link table into the anchors that the
    		// per-diagram rendering below writes.
    		if (tParent is CModel)
			{
				//render all text from this diagram
				foreach (CDraw text in selDraw["texts"])
				{
					CText drawText = (text as CDrawText).GetText(writer.Model.Documentation);
					// Only texts without links are shown as free notes; linked texts are expected
					// to appear with the element they belong to.
					if (drawText != null && drawText.Links.Count == 0)
					{
						writer.WriteLine("<div class=\"diagramTextLabel\">"+WebUtility.HtmlEncode(drawText.Title)+"</div>");
						drawText.ToDocument(writer);
					}
				}

				writer.WriteLine("<div class=\"diagramItemLabel\">Items</div>");
				writer.WriteLine("<table cellpadding=\"0\" cellspacing=\"0\">");
				foreach (CDraw entity in selDraw["entities"])
				{
    				writer.WriteLine("<tr><td>Entity <a href=\"#entity."+WebUtility.HtmlEncode((entity as CDrawEntity).EntityName)+"\">"
				    	                        + WebUtility.HtmlEncode((entity as CDrawEntity).EntityName)+"</a></td></tr>");
				}
				foreach (CDraw view in selDraw["views"])
				{
    				writer.WriteLine("<tr><td>View <a href=\"#view."+WebUtility.HtmlEncode((view as CDrawView).ViewName)+"\">"
				    	                        + WebUtility.HtmlEncode((view as CDrawView).ViewName)+"</a></td></tr>");
				}
				foreach (CDraw interf in selDraw["interfaces"])
				{
					writer.WriteLine("<tr><td>Interface <a href=\"#interface."+WebUtility.HtmlEncode((interf as CDrawInterface).InterfaceName)+"\">"
                                                    + WebUtility.HtmlEncode((interf as CDrawInterface).InterfaceName)+"</a></td></tr>");
				}
				writer.WriteLine("</table>");
			}
			else
			{

				writer.WriteLine("<div class=\"diagramHeader\">Diagram "+WebUtility.HtmlEncode(this.Name)+"</div>");

				//render all text from this diagram
				foreach (CDraw text in selDraw["texts"])
				{
					CText drawText = (text as CDrawText).GetText(writer.Model.Documentation);
					if (drawText != null && drawText.Links.Count == 0)
					{
						writer.WriteLine("<div class=\"diagramTextLabel\">"+WebUtility.HtmlEncode(drawText.Title)+"</div>");
						drawText.ToDocument(writer);
					}
				}
    			 
				if (selDraw["entities"].Count > 0)
				{
					writer.WriteLine("<div class=\"diagramItemLabel\">Entities</div>");
					foreach (CDraw entity in selDraw["entities"])
					{
    					writer.WriteLine("<div class=\"diagramItem\"><a name=\"entity."+WebUtility.HtmlEncode((entity as CDrawEntity).EntityName)+"\">"
					    	                        + WebUtility.HtmlEncode((entity as CDrawEntity).EntityName)+"</a></div>");
						  writer.Model.Snapshot.Entities.Find(
						    	                        new CModelFinder((entity as CDrawEntity).EntityName).FindEntity
						      	                        ).ToDocument(writer);
					}
				}
				if (selDraw["views"].Count > 0)
				{
					writer.WriteLine("<div class=\"diagramItemLabel\">Views</div>");
					foreach (CDraw view in selDraw["views"])
					{
    					writer.WriteLine("<div class=\"diagramItem\"><a name=\"view."+WebUtility.HtmlEncode((view as CDrawView).ViewName)+"\">"
					    	                        + WebUtility.HtmlEncode((view as CDrawView).ViewName)+"</a></div>");
						// Views and interfaces are looked up in Publish, entities in Snapshot.
						writer.Model.Publish.Views.Find(
						    	                 new CModelFinder((view as CDrawView).ViewName).FindView
						      	                ).ToDocument(writer);
					}
				}
				if (selDraw["interfaces"].Count > 0)
				{
					writer.WriteLine("<div class=\"diagramItemLabel\">Interfaces</div>");
					foreach (CDraw interf in selDraw["interfaces"])
					{
    					writer.WriteLine("<div class=\"diagramItem\"><a name=\"interface."+WebUtility.HtmlEncode((interf as CDrawInterface).InterfaceName)+"\">"
					    	                        + WebUtility.HtmlEncode((interf as CDrawInterface).InterfaceName)+"</a></div>");
						writer.Model.Publish.Interfaces.Find(
						    	                new CModelFinder((interf as CDrawInterface).InterfaceName).FindInterface 
						      	                ).ToDocument(writer);
					}
				}
			}

			writer.WriteLine("</div>");

    		writer.Parent = tParent;
	    }
	    
		/// <summary>
		/// Search for draw elements associated to a entity being deleted, and
		/// delete them also
		/// </summary>
		protected override void OnDeleteEntityEvent(CModelEvent modelEvent)
		{
			CEntity entity = (CEntity)(modelEvent as CDeleteEntityEvent).Element;
			CDrawEntity drawEnt = (CDrawEntity)
				DrawElements.Find(
				     new CModelFinder(entity.Name).FindDrawByEntity
				 );
			// Find returns only the first match, so the search repeats until every draw of the
			// deleted entity is gone.
			while (drawEnt != null)
			{
				DrawElements.Remove(drawEnt);
				drawEnt = (CDrawEntity)
				    DrawElements.Find(
    				     new CModelFinder(entity.Name).FindDrawByEntity
    				 );
			}
		}
    	/// <summary>
    	///  deal with view deletion by deleting any draws of it
    	/// </summary>
    	protected override void OnDeleteViewEvent(CModelEvent modelEvent)
		{
			CView view = (CView)(modelEvent as CDeleteViewEvent).Element;
			CDrawView drawView = (CDrawView)
				DrawElements.Find(
				     new CModelFinder(view.Name).FindDrawByView
				 );
			// Repeats until every draw of the deleted view is removed.
			while (drawView != null)
			{
				DrawElements.Remove(drawView);
				drawView = (CDrawView)
				    DrawElements.Find(
    				     new CModelFinder(view.Name).FindDrawByView
    				 );
			}
		}
    	/// <summary>
    	///  deal with interface deletion by deleting any draws of it
    	/// </summary>
    	protected override void OnDeleteInterfaceEvent(CModelEvent modelEvent)
		{
			CInterface intf = (CInterface)(modelEvent as CDeleteInterfaceEvent).Element;
			CDrawInterface drawIntf = (CDrawInterface)
				DrawElements.Find(
				     new CModelFinder(intf.Name).FindDrawByInterface
				 );
			// Repeats until every draw of the deleted interface is removed.
			while (drawIntf != null)
			{
				DrawElements.Remove(drawIntf);
				drawIntf = (CDrawInterface)
				    DrawElements.Find(
    				     new CModelFinder(intf.Name).FindDrawByInterface
    				 );
			}
		}

    	/// <summary>
    	///  deal with text deletion by deleting any draws of it
    	/// </summary>
    	protected override void OnDeleteTextEvent(CModelEvent modelEvent)
		{
			CText text = (CText)(modelEvent as CDeleteTextEvent).Element;
			CDrawText drawText = (CDrawText)
				DrawElements.Find(
				     new CModelFinder(text.TextID).FindDrawByText
				 );
			// Texts are matched by TextID, not title; repeats until no draw of the text remains.
			while (drawText != null)
			{
				DrawElements.Remove(drawText);
				drawText = (CDrawText)
				    DrawElements.Find(
    				     new CModelFinder(text.TextID).FindDrawByText
    				 );
			}
		}

		protected void AddLinesTo(CModel model, CDraw drawElement)
		{
		}

	    /// <summary>
	    /// Add a draw element to this diagram, and satisfy the _integrity principle_
	    /// </summary>
	    public void AddDrawElement(CModel model, CDraw drawElement)
	    {
	    	// The check is by reference, so the same draw object is never added twice, while an
	    	// equal copy still can be.
	    	if (DrawElements.Find(
	    	        new CModelFinderByRef(drawElement).FindDrawElement
	    	        ) == null)
    		{
	    		DrawElements.Add(drawElement);
	    	}
	    }
	    
	    /// <summary>
	    /// Delete a draw element from this diagram
	    /// </summary>
	    public void DeleteDrawElement(CModel model, CDraw drawElement)
	    {
	    	// Removal is by reference; a draw not in this diagram is ignored.
	    	if (DrawElements.Find(
	    	        new CModelFinderByRef(drawElement).FindDrawElement
	    	        ) != null)
    		{
	    		DrawElements.Remove(drawElement);
	    	}
	    }
	    
		/// <summary>
		/// recursively map onto all objects in this element a model event
		/// </summary>
		/// <remarks>
		/// Overridden to use the public DrawElements
		/// </remarks>
		public override void SendEvent( CModelEvent modelEvent )
		{
			// Only the draw elements get the event; this diagram's own handlers such as
			// OnDeleteEntityEvent are not called from here.
			foreach (CDraw draw in this.DrawElements)
			{
				draw.OnEvent(modelEvent);
			}
		}
		/// <summary>
		/// static method that compares two diagrams by their Name
		/// </summary>
		public static int CompareByName(CDiagram left, CDiagram right)
		{
			return left.Name.CompareTo(right.Name);
		}
		
		/// <summary>
		/// default ctor
		/// </summary>
		public CDiagram()
		{
		}
		/// <summary>
		/// a ctor that initialises the Name
		/// </summary>
		public CDiagram(string name)
		{
			this.Name = name;
		}

		/// <summary>
		/// tell our parent if we are its child
		/// </summary>
		public override CModelElement GetParent(CModel model)
		{
			// The parent is cached on first success; a diagram not found in Presentation.Diagrams
			// gets null and is searched again on the next call.
			if (m_parent == null && model.Presentation.Diagrams.Find(
			        new CModelFinderByRef(this).FindDiagram
			        ) != null)
			{
				m_parent = model.Presentation;
				return m_parent;
			}
			return m_parent;
		}
    	
    	/// <inheritdoc />
    	public override bool IsDirty()
    	{
    		foreach (CDraw child in this.DrawElements)
    		{
	    		if (child.IsDirty()) return true;
	    	}

    		// Children are checked first; the container is dirty if its own flag is set or the
    		// element count differs from the last baseline.
    		return DirtyContainer(null);
    	}
		/// <summary>
		/// did the container change in our last update, set flags accordingly
		/// </summary>
		/// <returns> wether anything in this instance or its children will have to be updated </returns>
		private bool DirtyContainer(bool? dirty)
		{
			// A null argument only queries and can raise the flag; a value sets the flag and
			// records the current count as the baseline.
			if (dirty == null)
			{
				if ( _nDrawElements != this.DrawElements.Count)
				{ this.Dirty = true; }
			}
			else
			{
				_nDrawElements = this.DrawElements.Count;
				this.Dirty = dirty ?? false;
			}
			return this.Dirty;
		}
	}
}
