/*
 * Shows a published view inside a drawing, referring to it only by name through ViewName. Loading
 * requires a non-empty view name, and the optional showAttributes flag is written only when it has
 * a value, so a null survives a save and load round trip. When documentation is generated, and
 * when the drawing is copied, the name is looked up among the model's published views, and a
 * missing view makes both do nothing. A rename event updates the stored name so the reference
 * stays matched.
 */
using System.Xml ;
using System.Collections.Generic ;

namespace LANNENEX.Engine
{
	public class CDrawView : CDraw
	{
		public string ViewName
		{
			get	{ return m_viewName ; }
			set	{ m_viewName = value ; Dirty = true ; }
		}

		public bool? ShowAttributes
		{
			get { return m_showAttributes ;  }
			set { m_showAttributes = value ; Dirty = true ;  }
		}
		/// <summary>
		/// Null means no showAttributes element was loaded or set, which ToXML keeps by writing
		/// nothing.
		/// </summary>
		private bool? m_showAttributes ;


		#region Save & Load

		public override void FromXML ( CXmlReader reader , XmlNode node )
		{
			if ( (node.Name.CompareTo ( "lannenex:drawView" ) != 0) || (node.NodeType != XmlNodeType.Element) )
			{
				throw new CModelException ( GetType().Name + ": node isn't a lannenex:drawView element!" ) ;
			}

			foreach ( XmlNode child in node.ChildNodes )
			{
				if ( child.NodeType == XmlNodeType.Element )
				{
					switch ( child.Name )
					{
						case "lannenex:viewName" :
							// The duplicate check relies on ViewName starting empty, so only a
							// second non-empty name is caught.
							if ( ViewName != string.Empty )
							{
								throw new CModelException ( GetType().Name + ": multiple occurances of " + child.Name + " in " + node.Name + "!" ) ;
							}
							
							ViewName = child.InnerText ;
							break ;

						case "lannenex:showAttributes" :
	   						ShowAttributes = BoolInnerText ( child ) ;
							break ;

						default :

							base.FromXML ( reader , child ) ;
							break ;
					}
				}
			}

			// This check runs after all children have been read, so a drawing without a usable
			// view name never finishes loading.
			if ( ViewName == string.Empty )
			{
				throw new CModelException ( GetType().Name + ": element lannenex:viewName missing or empty" ) ;
			}

			Dirty = false ;
		}

		public override void ToXML ( CXmlWriter writer )
		{
			writer.WriteStartElement ( "lannenex:drawView" ) ;

			// Save my data
			writer.WriteElementString ( "lannenex:viewName" , ViewName ) ;
			// A null flag produces no element, so it loads back as null rather than false.
			if ( ShowAttributes.HasValue ) 
				writer.WriteElementString( "lannenex:showAttributes", ShowAttributes.ToString() ) ;

			// Let my base class save theirs

			base.ToXML ( writer ) ;
			
			writer.WriteEndElement() ;
			
			Dirty = false ;
		}

		/// <summary>
		/// Only the first published view whose name matches is written, and an unmatched name adds
		/// nothing to the document.
		/// </summary>
		public override void ToDocument ( CHtmlWriter writer )
		{
			CView view = writer.Model.Publish.Views.Find ( new CModelFinder ( ViewName ).FindView ) ;
			if ( view != null )
			{
				view.ToDocument ( writer ) ;
			}
		}
		
		#endregion Save & Load

		#region Events

		protected override void OnRenameViewEvent ( CModelEvent modelEvent )
		{
			CRenameViewEvent viewEvent = ((CRenameViewEvent)modelEvent) ;

			// The comparison is exact and case-sensitive, so only a drawing whose ViewName equals
			// the renamed view's Name takes the new name.
			if ( ((CView)viewEvent.Element).Name.CompareTo ( ViewName ) == 0 )
			{
				ViewName = viewEvent.NewName ;
			}
		}

		#endregion Events

		#region Methods

		/// <summary>
		/// The view is queued before this drawing, and nothing is queued when the name matches no
		/// published view.
		/// </summary>
		public override void ToCopy ( CModel model , List<CModelElement> copyList )
		{
			CView view = model.Publish.Views.Find ( new CModelFinder ( ViewName ).FindView ) ;
			if ( view != null )
			{
				view.ToCopy ( model , copyList ) ;
				AddToCopy ( copyList , this ) ;
			}
		}

		#endregion

		#region Constructors

		public CDrawView()
			: base ( DefaultStyle()	)
		{}

		/// <summary>
		/// A null style falls back to the view style from a fresh CStyleConventions.
		/// </summary>
		public CDrawView ( CStyleConvention style )
			: base ( style ?? DefaultStyle() )
		{}

		protected static CStyleConvention DefaultStyle()
		{
			return ( new CStyleConventions().View ) ;
		}

		#endregion Constructors

		private string m_viewName = string.Empty ;
	}
}
