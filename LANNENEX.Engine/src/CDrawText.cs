/*
 * Displays a documentation text inside a drawing by keeping only the text's ID in TextRef and
 * resolving it against the documentation when needed. FromXML and ToXML round-trip the reference
 * and display mode, and pass every other child element, and the closing part of the output, to the
 * base drawing class inside the same lannenex:drawText element. NewText creates a text in the
 * documentation and points this drawing at it. ToCopy copies the referenced text ahead of the
 * drawing, so a paste can resolve the reference.
 */
using System.Collections.Generic ;
using System.Xml ;

namespace LANNENEX.Engine
{
	public class CDrawText : CDraw
	{
		public string TextRef
		{
			get	{ return m_textRef ; }
			set	{ m_textRef = value ; Dirty = true ; }
		}

		public EDrawTextDisplay Display
		{
			get	{ return m_display ; }
			set	{ m_display = value ; Dirty = true ; }
		}

		#region Save & Load

		public override void FromXML ( CXmlReader reader , XmlNode node )
		{
			// Element names are compared exactly, prefix included, so any other tag is rejected
			// before any state changes.
			if ( (node.Name.CompareTo ( "lannenex:drawText" ) != 0) || (node.NodeType != XmlNodeType.Element) )
			{
				throw new CModelException ( GetType().Name + ": node isn't a lannenex:drawText element!" ) ;
			}

			foreach ( XmlNode child in node.ChildNodes )
			{
				if ( child.NodeType == XmlNodeType.Element )
				{
					switch ( child.Name )
					{
						case "lannenex:textRef" :
							// The duplicate check relies on TextRef starting empty, so only a
							// second non-empty reference is caught.
							if ( TextRef != string.Empty )
							{
								throw new CModelException ( GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!" ) ;
							}
							TextRef = child.InnerText ;
							break ;

						case "lannenex:display" :
							// An unrecognised display value matches no case and leaves Display at
							// its current value.
							switch ( child.InnerText )
							{
								case "TitleAndText" :
									Display = EDrawTextDisplay.TitleAndText ;	
									break ;

								case "Title" :
									Display = EDrawTextDisplay.Title ;
									break ;

								case "Text" :
									Display = EDrawTextDisplay.Text ;
									break ;
							}
							break ;

						// Any other element is handed to the base class one child at a time, so
						// base-class data may appear in any order among these elements.
						default :
							base.FromXML ( reader , child ) ;
							break ;
					}
				}
			}

			// The setters used while loading mark the drawing dirty, so the flag is cleared here
			// to show the loaded state is unchanged.
			Dirty = false ;
		}
		
		public override void ToXML ( CXmlWriter writer )
		{
			writer.WriteStartElement ( "lannenex:drawText" ) ;

			// Save my data

			writer.WriteElementString ( "lannenex:textRef" , TextRef ) ;
			// The enum name written here matches the strings FromXML accepts, so saved values load
			// back.
			writer.WriteElementString ( "lannenex:display" , Display.ToString() ) ;
			
			// Let my base class save theirs

			base.ToXML ( writer ) ;
			
			writer.WriteEndElement() ;
			
			Dirty = false ;
		}

		#endregion Save & Load

		#region Text

		/// <summary>
		/// The lookup matches documentation texts against TextRef through a CModelFinder built from
		/// that ID.
		/// </summary>
		public CText GetText ( CDocumentation documentation )
		{
			return ( documentation.Texts.Find ( new CModelFinder ( TextRef ).FindText ) ) ;
		}

		public void SetText ( CText text )
		{
			TextRef = text.TextID ;
		}

		/// <summary>
		/// SetText must run before GetText, because the lookup searches by the TextRef that SetText
		/// assigns.
		/// </summary>
		public CText NewText ( CDocumentation documentation )
		{
			CText	text = documentation.AddNewText ( string.Empty , string.Empty ) ;
			SetText ( text ) ;
			return ( GetText ( documentation ) ) ;
		}

		public CText NewText ( CDocumentation documentation , string title , string text )
		{
			CText	cText = documentation.AddNewText ( title , text ) ;
			SetText ( cText ) ;
			return ( GetText ( documentation ) ) ;
		}

		#endregion Text

		#region Copy & Paste

		/// <summary>
		/// When no text matches TextRef, neither the text nor this drawing is added to the copy
		/// list.
		/// </summary>
		public override void ToCopy ( CModel model , List<CModelElement> copyList )
		{
			CText	text = model.Documentation.Texts.Find ( new CModelFinder ( TextRef ).FindText ) ;
			if ( text != null )
			{
				text.ToCopy ( model , copyList ) ;
				AddToCopy ( copyList , this ) ;
			}
		}

		#endregion Copy & Paste

		public CDrawText()
			: base ( DefaultStyle()	)
		{}

		/// <summary>
		/// A null style falls back to the text style from a fresh CStyleConventions.
		/// </summary>
		public CDrawText ( CStyleConvention style )
			: base ( style ?? DefaultStyle() )
		{}

		protected static CStyleConvention DefaultStyle()
		{
			return ( new CStyleConventions().Text ) ;
		}

		private string	m_textRef	= string.Empty ;
		/// <summary>
		/// Holds the enum's zero value until it is set or loaded.
		/// </summary>
		private EDrawTextDisplay m_display ;
	}
}
