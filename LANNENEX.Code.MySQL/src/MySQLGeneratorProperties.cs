/*
 * Presents the settings of a MySQL generator object as editable properties, reading and writing
 * them straight through to the wrapped instance rather than storing copies. The only value held
 * locally is the version string, read once when the object is built. CopySettings moves both
 * toggles from another instance onto this one's generator.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using LANNENEX.Engine;
using LANNENEX.SQL;
using LANNENEX.MySQL;

namespace LANNENEX.Code.MySQL
{
	public class MySQLGeneratorProperties : CPropertyList
	{
		LANNENEX.MySQL.MySQL MySQL;
		string _version = string.Empty;

		public MySQLGeneratorProperties(LANNENEX.MySQL.MySQL mySQL)
		{
			this.MySQL = mySQL;
			Assembly a = Assembly.GetExecutingAssembly();
			AssemblyName an = a.GetName();
			// Taken from the assembly that contains this class, so it stays the same for every
			// instance.
			_version = an.Version.ToString();
		}

		public MySQLGeneratorProperties() : this(new LANNENEX.MySQL.MySQL())
		{
		}

		public override void CopySettings(CPropertyList source)
		{
			// The source is cast with as, so a source of another CPropertyList type becomes null
			// and throws NullReferenceException here.
			OmitCarriageReturn = (source as MySQLGeneratorProperties).OmitCarriageReturn;
			IgnoreColumnDefaults = (source as MySQLGeneratorProperties).IgnoreColumnDefaults;
		}

		[Description("If this is set then column definitions will not contain default value expressions.")]
		public bool IgnoreColumnDefaults
		{
			get
			{
				return MySQL.IgnoreColumnDefaults;
			}
			set
			{
				MySQL.IgnoreColumnDefaults = value;
			}
		}

		[Description("If this is not set then line endings will be \\r\\n instead of just \\n.")]
		public bool OmitCarriageReturn
		{
			get
			{
				// Only an exact "\n" reads as true; "\r\n" or any other NewLine value reads as
				// false.
				return "\n".Equals(MySQL.NewLine);
			}
			set
			{
				MySQL.NewLine = value ? "\n" : "\r\n";
			}
		}

		[ReadOnly(true), Description("Version of code generator.")]
		public string version 
		{
			get
			{
				return _version;
			}
		}
	}
}
