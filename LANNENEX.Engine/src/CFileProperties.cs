using System;

namespace LANNENEX.Engine
{
	/// <summary>
	/// CFileProperties encapsulates the settings used by the code generator when deploying code to disk.
	/// </summary>
	public class CFileProperties
	{
		/// <summary>
		/// Ctor to construct a new FileProperties class with the given name.
		/// </summary>
		/// <param name="name">The name of the file this FileProperties object will deploy
		/// code to.</param>
		public CFileProperties(string name) { m_name = name; }
	
		/// <summary>
		/// The name of the file the code will be deployed to.
		/// </summary>
		public string Name { get { return m_name; } set { m_name = value; } }
		
		/// <summary>
		/// The type of source code.
		/// </summary>
		public ETypeOfCode Type { get { return m_type; } set { m_type = value; } }
		
		/// <summary>
		/// Whether a byte order mark is written; defaults to true, so files carry one unless this
		/// is cleared.
		/// </summary>
		public bool BOM { get { return m_BOM; } set { m_BOM = value; } }
		public System.Text.Encoding Encoding { get { return m_encoding; } set { m_encoding = value; } }
		/// <summary>
		/// Defaults to an empty array, never null, until a caller assigns one.
		/// </summary>
		public string[] Delimiter { get { return m_delimiter; } set { m_delimiter = value; } }
		/// <summary>
		/// Left unset, this holds the enum's default member.
		/// </summary>
		public EOverwriteBehavior OverwriteBehavior { get { return m_overwriteBehavior; } set { m_overwriteBehavior = value; } }
		/// <summary>
		/// Defaults to null, meaning no merge callback is attached.
		/// </summary>
		public Merge Merge { get { return m_mergeCallback; } set { m_mergeCallback = value; } }
		public string Parent { get { return m_parent; } set { m_parent = value; } }

		/// <summary>
		/// Returns Name, so a display list shows the target file name.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}

		#region Fields
		private string m_name = String.Empty;

		private ETypeOfCode m_type = ETypeOfCode.CUSTOM;

		private bool m_BOM = true;
		private System.Text.Encoding m_encoding = System.Text.Encoding.UTF8;
		private string[] m_delimiter = new string[] {};
		private EOverwriteBehavior m_overwriteBehavior;
		private Merge m_mergeCallback = null;

		private string m_parent;
		#endregion
	}
}
