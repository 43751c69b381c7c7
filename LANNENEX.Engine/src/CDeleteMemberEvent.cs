/*
 * Deletion event for a member. Composition climbs to the member's grandparent, or to its
 * great-grandparent when the grandparent is a call.
 */
namespace LANNENEX.Engine
{
	#region events
	public class CDeleteMemberEvent : CDeleteEvent
	{
		// attributes
		public CComposition Composition {  get { return (Parent.GetParent(Model) is CCall) ? (Parent.GetParent(Model).GetParent(Model) as CComposition) : (Parent.GetParent(Model) as CComposition); } }
		public CDataset Dataset {  get { return (Parent as CDataset); } }

		// methods
		protected CDeleteMemberEvent()
		{
		}
		public CDeleteMemberEvent(CMember element) : base(element)
		{
		}
	}
	#endregion
}
