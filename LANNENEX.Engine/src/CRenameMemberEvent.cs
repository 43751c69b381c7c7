/*
 * Rename event for a member that also carries a new source member and a new source dataset name,
 * both stored unchanged. Composition climbs to the grandparent, or to the great-grandparent when
 * the grandparent is a call.
 */
namespace LANNENEX.Engine
{
	#region events
	public class CRenameMemberEvent : CRenameEvent
	{
		// data
		private string m_newSourceMember;
		private string m_newSourceDataset;

		// attributes
		public CComposition Composition {  get { return (Parent.GetParent(Model) is CCall) ? (Parent.GetParent(Model).GetParent(Model) as CComposition) : (Parent.GetParent(Model) as CComposition); } }
		/// <summary>
		/// The direct parent cast with as, so this is null when the member is not under a dataset.
		/// </summary>
		public CDataset Dataset {  get { return (Parent as CDataset); } }
		public string NewSourceMember { get { return m_newSourceMember; } }
		public string NewSourceDataset { get { return m_newSourceDataset; } }

		// methods
		protected CRenameMemberEvent()
		{
		}
		public CRenameMemberEvent(CMember element, string newName, string newSourceMember, string newSourceDataset) : base(element, newName)
		{
			m_newSourceMember = newSourceMember;
			m_newSourceDataset = newSourceDataset;
		}
	}
	#endregion
}
