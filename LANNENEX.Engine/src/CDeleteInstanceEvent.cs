/*
 * Deletion event for one instance of an entity, identified by an ID string, dispatched to
 * OnDeleteInstanceEvent.
 */
namespace LANNENEX.Engine
{
	#region events
	public class CDeleteInstanceEvent : CDeleteEvent
	{
		// data
		private string m_id;

		// attributes
		public string ID { get { return m_id; } }

		// methods
		protected CDeleteInstanceEvent()
		{
		}
		public CDeleteInstanceEvent(CEntity entity, string id) : base(entity)
		{
			m_id = id;
		}
	}
	#endregion
}
