/*
 * Event for a newly added input member. Its Composition is the member's grandparent, or its
 * great-grandparent when the grandparent is a call.
 */
namespace LANNENEX.Engine
{
	#region events
	public class CNewInputMemberEvent : CModelEvent
	{
		// attributes
		public CComposition Composition {  get { return (Parent.GetParent(Model) is CCall) ? (Parent.GetParent(Model).GetParent(Model) as CComposition) : (Parent.GetParent(Model) as CComposition); } }

		// methods
		protected CNewInputMemberEvent()
		{
		}
		public CNewInputMemberEvent(CMember element) : base(element)
		{
		}
	}
	#endregion
}
