/*
 * An XmlTextWriter that carries an IncludeDeleted flag for callers to read; only the constructor
 * taking the flag sets it, so otherwise it stays false.
 */
using System.IO;
using System.Text;
using System.Xml;

namespace LANNENEX.Engine
{
	public class CXmlWriter : XmlTextWriter
	{
		private bool					_includeDeleted = false;

		public bool IncludeDeleted { get { return _includeDeleted; } set { _includeDeleted = value; } }
	
		public CXmlWriter(string fileName, Encoding encoding, bool includeDeleted) : base(fileName, encoding) { IncludeDeleted = includeDeleted; }

		public CXmlWriter(string fileName, Encoding encoding) : base(fileName, encoding) { }

		public CXmlWriter(StringWriter stringWriter) : base(stringWriter) { }
	}
}
