/*
 * A base settings class whose license and copy hooks do nothing unless overridden.
 */
namespace LANNENEX.Engine
{
	public class CPropertyList
	{
		public virtual void UseLicense(string license)
		{}

		public virtual void CopySettings(CPropertyList source)
		{ }
	}
}
