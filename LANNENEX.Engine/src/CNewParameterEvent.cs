namespace LANNENEX.Engine
{
	#region events
	/// <summary>
	/// Summary description for CNewParameterEvent.
	/// </summary>
	public class CNewParameterEvent : CModelEvent
	{
		// attributes
		public CMethod Method {  get { return (Parent as CMethod); } }

		// methods
		protected CNewParameterEvent()
		{
		}
		/// <summary>
		/// Protected, so only argument and return events can be raised.
		/// </summary>
		protected CNewParameterEvent(CParameter element) : base(element)
		{
		}
	}
	/// <summary>
	/// Summary description for CNewArgumentEvent.
	/// </summary>
	public class CNewArgumentEvent : CNewParameterEvent
	{
		protected CNewArgumentEvent()
		{
		}
		public CNewArgumentEvent(CArgument element) : base(element)
		{
		}
	}
	/// <summary>
	/// Summary description for CNewReturnEvent.
	/// </summary>
	public class CNewReturnEvent : CNewParameterEvent
	{
		protected CNewReturnEvent()
		{
		}
		public CNewReturnEvent(CReturn element) : base(element)
		{
		}
	}
	/// <summary>
	/// The method is the source; no ordering data is carried.
	/// </summary>
	public class CResortedArgumentListEvent : CModelEvent
	{
		// methods
		protected CResortedArgumentListEvent()
		{
		}
		public CResortedArgumentListEvent(CMethod method) : base(method)
		{
		}
	}
	#endregion
}
