/*
 * Relink event holding an element and the new entity as a string. OnEvent lists no case for this
 * exact class name.
 */
namespace LANNENEX.Engine
{
	#region events
	public class CRelinkEvent : CModelEvent
	{
		// data
		private string m_newEntity;

		// attributes
		public string NewEntity { get { return m_newEntity; } }

		// methods
		protected CRelinkEvent()
		{
		}
		public CRelinkEvent(CModelElement element, string newEntity) : base(element)
		{
			m_newEntity = newEntity;
		}
	}
	#endregion
}
