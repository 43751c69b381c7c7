/*
 * Deletion events: a base event for any model element plus one subclass per element kind, each
 * constructor narrowing the accepted type. CModelElement.OnEvent dispatches on the exact runtime
 * class name, so it has no case for a bare CDeleteEvent and throws CModelException. Only the named
 * subclasses reach a handler, and each pairs one-to-one with an OnDelete...Event hook.
 */
namespace LANNENEX.Engine
{
	#region events
	/// <summary>
	/// Instance, member and text deletions also derive from this class. Because OnEvent matches
	/// names exactly, any new subclass needs its own case in that switch, or dispatch throws.
	/// </summary>
	public class CDeleteEvent : CModelEvent
	{
		/// <summary>
		/// The protected parameterless constructors here leave Element null, while the public ones
		/// always set it.
		/// </summary>
		protected CDeleteEvent()
		{
		}
		public CDeleteEvent(CModelElement element) : base(element)
		{ 
		}
	}
	public class CDeleteEntityEvent : CDeleteEvent
	{
		protected CDeleteEntityEvent()
		{
		}
		public CDeleteEntityEvent(CEntity entity) : base(entity)
		{ 
		}
	}
	public class CDeleteRelationEvent : CDeleteEvent
	{
		protected CDeleteRelationEvent()
		{
		}
		public CDeleteRelationEvent(CRelation relation) : base(relation)
		{ 
		}
	}
	public class CDeleteSpecializationEvent : CDeleteEvent
	{
		protected CDeleteSpecializationEvent()
		{
		}
		public CDeleteSpecializationEvent(CSpecialization specialization) : base(specialization)
		{ 
		}
	}
	public class CDeleteViewEvent : CDeleteEvent
	{
		protected CDeleteViewEvent()
		{
		}
		public CDeleteViewEvent(CView view) : base(view)
		{ 
		}
	}
	public class CDeleteInterfaceEvent : CDeleteEvent
	{
		protected CDeleteInterfaceEvent()
		{
		}
		public CDeleteInterfaceEvent(CInterface interf) : base(interf)
		{ 
		}
	}
	/// <summary>
	/// Diagram deletions reach OnDeleteDiagramEvent the same way as the other kinds: the only thing
	/// OnEvent uses to tell them apart is the class name.
	/// </summary>
	public class CDeleteDiagramEvent : CDeleteEvent
	{
		protected CDeleteDiagramEvent()
		{
		}
		public CDeleteDiagramEvent(CDiagram diagram) : base(diagram)
		{ 
		}
	}
	public class CDeleteAttributeEvent : CDeleteEvent
	{
		protected CDeleteAttributeEvent()
		{
		}
		public CDeleteAttributeEvent(CAttribute element) : base(element)
		{ 
		}
	}
	public class CDeleteMethodEvent : CDeleteEvent
	{
		protected CDeleteMethodEvent()
		{
		}
		public CDeleteMethodEvent(CMethod method) : base(method)
		{ 
		}
	}
	public class CDeleteReturnEvent : CDeleteEvent
	{
		protected CDeleteReturnEvent()
		{
		}
		public CDeleteReturnEvent(CReturn element) : base(element)
		{ 
		}
	}
	public class CDeleteArgumentEvent : CDeleteEvent
	{
		protected CDeleteArgumentEvent()
		{
		}
		public CDeleteArgumentEvent(CArgument element) : base(element)
		{ 
		}
	}
	public class CDeleteExtendWithEvent : CDeleteEvent
	{
		protected CDeleteExtendWithEvent()
		{
		}
		public CDeleteExtendWithEvent(CExtendWith element) : base(element)
		{ 
		}
	}
	public class CDeleteViewAttributeEvent : CDeleteEvent
	{
		protected CDeleteViewAttributeEvent()
		{
		}
		public CDeleteViewAttributeEvent(CViewAttribute element) : base(element)
		{ 
		}
	}
	public class CDeleteApplicationEvent : CDeleteEvent
	{
		protected CDeleteApplicationEvent()
		{
		}
		public CDeleteApplicationEvent(CApplication application) : base(application)
		{ 
		}
	}
	#endregion
}
