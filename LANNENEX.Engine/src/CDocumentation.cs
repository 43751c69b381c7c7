using System;
using System.Collections.Generic;
using System.Net;
using System.Xml;
namespace LANNENEX.Engine
{
	/// <summary>
	/// Documentation elements, i.e. CText objects
	/// </summary>
	public class CDocumentation : CModelElement
	{
		private List<CText> m_texts = new List<CText>();
		/// <summary>
		/// Count of texts at the last load or save; DirtyContainer uses it to notice added or
		/// removed texts.
		/// </summary>
		private int _nTexts = 0;

		/// <summary>
		/// Get/set the list of texts in this documentation
		/// </summary>
		public List<CText> Texts
		{
			// getter
			get { return m_texts; }
			// setter
			set
			{
				m_texts = value;
				this.Dirty = true ;
			}
		}

		/// <summary>
		/// Construct this object from an XML DOM node
		/// </summary>
		/// <param name="reader">the reader to be used for callbacks</param>
		/// <param name="node">the DOM node to parse and construct from</param>
		public override void FromXML(CXmlReader reader, XmlNode node)
		{
			if (            node.Name.CompareTo("lannenex:documentation") != 0
				|| node.NodeType         != XmlNodeType.Element
				)
			{
				throw new CModelException(base.GetType().Name+
											 ": node isn't a lannenex:documentation element!"
											 );
			}

			//parse subelements
			foreach (XmlNode parse in node.ChildNodes)
			{
				if (parse.NodeType == XmlNodeType.Element)
				{
					switch (parse.Name)
					{
						case "lannenex:text":
							CText tParse = new CText();
							// The text is added before it parses, so it stays in the list even if
							// its FromXML throws.
							this.Texts.Add(tParse);
							tParse.FromXML(reader, parse);
							break;

						default:
							reader.Raise(base.GetType().Name+": unknown element "+
								parse.Name+" in "+node.Name+"!"
							    );
							break;
					}
				}
			}
			DirtyContainer(false);
		}

		/// <summary>
		/// Write an XML node in the stream representing this object,
		/// setting Dirty back to false
		/// </summary>
		public override void ToXML(CXmlWriter writer)
		{
			writer.WriteStartElement("lannenex:documentation");
			foreach (CText text in this.Texts)
			{
				text.ToXML(writer);
			}
			writer.WriteEndElement();

			DirtyContainer(false);
		}

		/// <summary>
		/// Write a document representation of this element to writer
		/// </summary>
	    public override void ToDocument(CHtmlWriter writer)
	    {
    		// With no matching parent type, every text is rendered.
    		List<CText> tempTexts = this.Texts;
    		
    		if ( writer.Parent != null)
    		{
    			// The parent is matched by exact type name, so a subclass of CEntity or the other
    			// types falls through and renders every text.
    			if (writer.Parent.GetType().Name.CompareTo("CEntity") == 0)
    			{
    				CEntity entity = (CEntity)writer.Parent;
    				tempTexts = this.Texts.FindAll(
    				  new CModelFinder(entity.Name).FindTextByEntity
    				  );
    			}
    			else if (writer.Parent.GetType().Name.CompareTo("CView") == 0)
    			{
    				CView view = (CView)writer.Parent;
    				tempTexts = this.Texts.FindAll(
    				  new CModelFinder(view.Name).FindTextByView
    				  ); 
    			}
    			else if (writer.Parent.GetType().Name.CompareTo("CInterface") == 0)
    			{
    				CInterface interf = (CInterface)writer.Parent;
    				tempTexts = this.Texts.FindAll(
    				  new CModelFinder(interf.Name).FindTextByInterface
    				  );
    			}
    			else if (writer.Parent.GetType().Name.CompareTo("CRelation") == 0)
    			{
    				CRelation rel = (CRelation)writer.Parent;
    				tempTexts = this.Texts.FindAll(
    				  new CModelFinder(rel.Name).FindTextByRelation
    				  );
    			}
    			else if (writer.Parent.GetType().Name.CompareTo("CSpecialization") == 0)
    			{
    				CSpecialization spec = (CSpecialization)writer.Parent;
    				tempTexts = this.Texts.FindAll(
    				  new CModelFinder(spec.Name).FindTextBySpecialization
    				  );
    			}
    		}

    		// With no texts left after filtering, no table is written at all.
    		if (tempTexts.Count > 0)
    		{
	    		writer.WriteLine("<table class=\"documentation\" cellpadding=\"0\" cellspacing=\"0\">");
	    		foreach (CText text in tempTexts)
	    		{
	    			writer.WriteLine("<tr><td class=\"documentationTitle\">"+WebUtility.HtmlEncode(text.Title)+"</td></tr>");
	    			writer.Write("<tr><td class=\"documentationBody\">");
	    			text.ToDocument(writer);
	    			writer.WriteLine("</td></tr>");
	    		}
	    		writer.WriteLine("</table>");
	    	}
	    }
	    
		/// <summary>
		/// handle delete events on texts
		/// </summary>
		protected override void OnDeleteTextEvent(CModelEvent modelEvent)
		{
			// Only this container's list changes here; DeleteText fires the event and this handler
			// does the removal.
			CText text = (CText)modelEvent.Element;
			if (this.Texts.Contains(text))
			{
				this.Texts.Remove(text);
			    // The text count changed, so the container is marked dirty and the baseline count
			    // is updated.
			    this.DirtyContainer(true);
			}
		}
	    
	    /// <summary>
	    /// Add a text element to the documentation
	    /// </summary>
	    public CText AddNewText(string title, string content)
	    {
			CText tNew  = new CText();
			// Null title or content becomes empty, so later HtmlEncode and XML writing get a
			// string.
			tNew.Title = title ?? string.Empty;
			tNew.Text  = content ?? string.Empty;
    		// Adding does not mark the container dirty directly; IsDirty sees the changed count.
    		Texts.Add(tNew);
    		return tNew;
	    }
	    
	    /// <summary>
	    /// Delete a text from a model
	    /// </summary>
	    public void DeleteText(CModel model, CText text)
	    {
	    	if (this.Texts.Contains(text))
    		{
	    		// The event goes through the model so diagrams drop their draws of the text as
	    		// well as this list removing it.
	    		model.FireEvent(new CDeleteTextEvent(text));
	    	}
	    }

	    /// <summary>
	    /// Get a text reference from a document
	    /// </summary>
	    public CText GetText(string textRef)
	    {
    		return this.Texts.Find(
    		           new CModelFinder(textRef).FindText
    		           );
	    }
    	
    	/// <inheritdoc />
		public override void SendEvent(CModelEvent modelEvent)
		{
			foreach (CText text in this.Texts)
			{
				text.OnEvent(modelEvent);
			}
		}

		/// <summary>
		/// tell our parent if we are its child
		/// </summary>
		public override CModelElement GetParent(CModel model)
		{
			// Only the model's own documentation gets the model as its parent; the result is
			// cached.
			if ( m_parent == null && model.Documentation == this)
			{
				m_parent = model; return m_parent;
			}
			return m_parent;
		}
    	
    	/// <inheritdoc />
    	public override bool IsDirty()
    	{
    		foreach (CText child in this.Texts)
    		{
	    		if (child.IsDirty()) return true;
	    	}
    		return DirtyContainer(null);
    	}
		/// <summary>
		/// did the container change in our last update, set flags accordingly
		/// </summary>
		/// <returns> wether anything in this instance or its children will have to be updated </returns>
		private bool DirtyContainer(bool? dirty)
		{
			if (dirty == null)
			{
				if ( _nTexts != this.Texts.Count)
				{ this.Dirty = true; }
			}
			else
			{
				_nTexts = this.Texts.Count;
				this.Dirty = dirty ?? false;
			}
			return this.Dirty;
		}
	}
}
