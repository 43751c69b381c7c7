/*
 * Event raised for a release element, dispatched by name to OnCheckEvent.
 */
namespace LANNENEX.Engine
{
	#region events
	public class CCheckEvent : CModelEvent
	{
		protected CCheckEvent()
		{
		}
		public CCheckEvent(CRelease element) : base(element)
		{
		}
	}
	#endregion
}
