/*
 * Base event holding the element concerned, a settable model and a context stack that OnEvent
 * fills as the event is forwarded. Parent asks the element for its parent within Model, so Model
 * should be set first.
 */
using System.Collections.Generic;

namespace LANNENEX.Engine
{
	#region events
	public class CModelEvent
	{
		// data
		private CModel m_model = null;
		private CModelElement m_element = null;
		private Stack<CModelElement> m_context = new Stack<CModelElement>();

		// attributes
		public CModel Model { get { return m_model; } set { m_model = value; } }
		public CModelElement Element { get { return m_element; } }
		public Stack<CModelElement> Context { get { return m_context; } }
		public CModelElement Parent { get { return m_element.GetParent(m_model); } }

		// methods
		protected CModelEvent()
		{
		}
		public CModelEvent(CModelElement element)
		{
			m_element = element;
		}
	}
	#endregion
}
