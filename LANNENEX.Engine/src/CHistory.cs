using System.Collections.Generic;

namespace LANNENEX.Engine
{
	/// <summary>
	/// A static class for extracting a history from a model, and for generating a report from a history
	/// </summary>
	public class CHistory
	{
		/// <summary>
		/// Extract the history from the model
		/// </summary>
		/// <param name="model">The model</param>
		/// <returns>A List of CHistoryItem in chronological order with element [0] being the first evolution to occur</returns>
		public static System.Collections.Generic.List<CHistoryItem> GetHistory(CModel model)
		{
			System.Collections.Generic.List<CHistoryItem> result = new System.Collections.Generic.List<CHistoryItem>();
			foreach (CEvolution e in model.Evolutions)
				result.Add(new CHistoryItem(e));
			return result;
		}

		/// <summary>
		/// Produce a HTML formatted report from a model's history
		/// </summary>
		/// <param name="model"></param>
		/// <param name="title"></param>
		/// <param name="cssUrl"></param>
		/// <returns></returns>
		public static string HistoryToHTML(CModel model, string title, string cssUrl)
		{
			return HistoryToHTML(model, GetHistory(model), title, cssUrl);
		}

		/// <summary>
		/// Produce a HTML formatted report from a list of history items
		/// </summary>
		/// <param name="model"></param>
		/// <param name="history"></param>
		/// <param name="title"></param>
		/// <param name="cssUrl"></param>
		/// <returns></returns>
		public static string HistoryToHTML(CModel model, System.Collections.Generic.List<CHistoryItem> history, string title, string cssUrl)
		{
			// The whole page is built in memory and returned as a string; the writer is closed and
			// disposed before returning.
			CHtmlWriter writer = new CHtmlWriter(model);
			writer.WriteHead(title, cssUrl);

			writer.WriteLine("<table>");
			foreach (CHistoryItem historyItem in history)
				writer.WriteLine("<tr><td nowrap>" + historyItem.SeqNo + "</td><td nowrap>" + historyItem.TimeStamp + "</td><td nowrap>" + writer.Encode(historyItem.Description) + "</td></tr>");
			writer.WriteLine("</table>");

			writer.WriteTail();

			string result = writer.ToString();
			writer.Close();
			writer.Dispose();

			return result;
		}

        protected CHistory()
        {
        }
    }
}
