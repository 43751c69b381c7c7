/*
 * Event announcing a call's new post-process setting. OnEvent matches the exact class name
 * "CChangedCallPostProcess" and dispatches it to OnChangeCallPostProcess.
 */
namespace LANNENEX.Engine
{
	#region events
	public class CChangedCallPostProcess : CModelEvent
	{
		// data
		private ECallPostProcess m_newCallPostProcess;

		// attributes
		public ECallPostProcess NewCallPostProcess { get { return m_newCallPostProcess; } }

		// methods
		protected CChangedCallPostProcess()
		{
		}
		public CChangedCallPostProcess(CCall element, ECallPostProcess newCallPostProcess) : base(element)
		{
			m_newCallPostProcess = newCallPostProcess;
		}
	}
	#endregion
}
