/*
 * Rename event holding an element and its new name. The name defaults to string.Empty, but the
 * public constructor stores its argument, null included.
 */
namespace LANNENEX.Engine
{
	#region events
	public class CRenameEvent : CModelEvent
	{
		// data
		private string m_newName = string.Empty;

		// attributes
		public string NewName { get { return m_newName; } }

		// methods
		protected CRenameEvent()
		{
		}
		public CRenameEvent(CModelElement element, string newName) : base(element)
		{
			m_newName = newName;
		}
	}
	#endregion
}
