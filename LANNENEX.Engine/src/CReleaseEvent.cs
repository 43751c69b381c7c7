/*
 * Event for a release element, dispatched by name to OnReleaseEvent.
 */
namespace LANNENEX.Engine
{
	#region events
	public class CReleaseEvent : CModelEvent
	{
		protected CReleaseEvent()
		{
		}
		public CReleaseEvent(CRelease release) : base(release)
		{
		}
	}
	#endregion
}
