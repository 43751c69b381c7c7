namespace LANNENEX.Engine
{
	/// <summary>
	/// A formatted history item, that can easily be generated into text or other forms.
	/// </summary>
	public class CHistoryItem
	{
        #region Members

        private string m_seqNo = string.Empty;
		private string m_timeStamp = string.Empty;
		private string m_xml = string.Empty;
		private string m_description = string.Empty;

		#endregion Members

		#region Properties

		/// <summary>
		/// Serial number within the evolutions
		/// </summary>
		public string SeqNo
		{
			get { return m_seqNo; }
		}

		/// <summary>
		/// Time stamp in ISO8601 UTC
		/// </summary>
		public string TimeStamp
		{
			get { return m_timeStamp; }
		}

		/// <summary>
		/// The original XML for functional macro evolutions
		/// </summary>
		public string Xml
		{
			get { return m_xml; }
		}

		/// <summary>
		/// The description of the evolution
		/// </summary>
		public string Description
		{
			get { return m_description; }
		}

		#endregion Properties

		/// <summary>
		/// Takes a snapshot of the evolution's values as strings, so later changes to the evolution
		/// do not show up here.
		/// </summary>
		public CHistoryItem(CEvolution evolution)
		{
			m_seqNo = evolution.SequenceNumber.ToString();
			m_timeStamp = evolution.TimeStamp;
			m_description = evolution.ToString();
			m_xml = evolution.Xml;
		}
	}
}
