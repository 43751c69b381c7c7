/*
 * Event pairing an existing attribute with a replacement attribute object. OnEditAttributeEvent
 * handlers see them as Element and NewElement.
 */
namespace LANNENEX.Engine
{
	#region events
	public class CEditAttributeEvent : CModelEvent
	{
		// data
		private CAttribute m_newElement;

		// attributes
		public CAttribute NewElement { get { return m_newElement; } }

		// methods
		protected CEditAttributeEvent()
		{
		}
		public CEditAttributeEvent(CAttribute element, CAttribute newElement) : base(element)
		{
			m_newElement = newElement;
		}
	}
	#endregion
}
