/*
 * Supplies a fixed, read-only display name for the PostgreSQL variant; because `new` hides the
 * inherited name, access through the base type still sees the base member.
 */
namespace LANNENEX.Code.PHP.Generators
{
	using System.ComponentModel;

    public class PostgresforPHPProperties : PHPProperties
    {
		[ReadOnly(true)]
		[Description("Name of this code generator.")]
		[Category("Misc")]
		public new string name
		{
			get { return "PHP for PostgreSQL Code Generator"; }
        }
    }
}
