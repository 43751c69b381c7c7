/*
 * Deletion event for a text element, routed by name to OnDeleteTextEvent.
 */
namespace LANNENEX.Engine
{
	#region events
	public class CDeleteTextEvent : CDeleteEvent
	{
		protected CDeleteTextEvent()
		{
		}
		public CDeleteTextEvent(CText element) : base(element)
		{
		}
	}
	#endregion
}
