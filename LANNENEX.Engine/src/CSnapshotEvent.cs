/*
 * Event for a snapshot element, dispatched by name to OnSnapshotEvent.
 */
namespace LANNENEX.Engine
{
	#region events
	public class CSnapshotEvent : CModelEvent
	{
		protected CSnapshotEvent()
		{
		}
		public CSnapshotEvent(CSnapshot snapshot) : base(snapshot)
		{
		}
	}
	#endregion
}
