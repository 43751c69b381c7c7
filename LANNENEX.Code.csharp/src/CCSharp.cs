/*
 * Builds the C# source text for one interface by joining strings. GenerateCode calls five writer
 * steps in a fixed order: the model header comment and the namespace opening, the class opening,
 * one WriteMethod result per interface method, then the closing braces of the class and of the
 * namespace. Subclasses fill in the content by overriding GetNamespace (the base version throws),
 * WriteBeginClass and WriteMethod. The shared helpers derive parameter declarations, passed
 * arguments, return types and initial return values from each method's Operation and Type, using
 * parallel branches. The interface and generator set at construction are read by every helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANNENEX.Engine;
using LANNENEX.Interface;

namespace LANNENEX.Code.csharp
{
	/// <summary>
	/// CCSharp - acts as a base class for all the C# generations. This
	/// class is based upon the interface concept described in the
	/// Rapid Implementation and Evolution programming model
	/// </summary>
	public class CCSharp
	{
		/// <summary>
		/// Stays null when only the protected single-argument constructor runs; Interface,
		/// GetClassPath, WriteMethods and the integer branch of EDataTypeToCSharp all dereference
		/// it.
		/// </summary>
		private CIFInterface _interface;						// interface object
		protected CCSharpCodeGenerator _generator;				// code generator

		public CIFInterface Interface
		{
			get { return _interface; }
		}

		public CCSharpProperties GeneratorProperties
		{
			// The explicit cast throws InvalidCastException if the generator holds a CPropertyList
			// of another type.
			get { return (CCSharpProperties)_generator.GeneratorProperties; }
		}

		public virtual string GetNamespace()
		{
			// Because the base throws, GetClassPath, GetFileName and GenerateCode (through
			// WriteBeginInterface) all fail unless a subclass overrides this.
			throw new CIFException("c#: GetNamespace not implemented!");
		}

		public virtual string GetClassPath()
		{
			// For example, namespace "A.B" and SafeName "Orders" give "A.B.Orders".
			return GetNamespace() + "." + Interface.SafeName;
		}

		public virtual string GetFileName()
		{
			// The name comes from the namespace alone, so namespace "A.B" gives "A.B.cs".
			return GetNamespace() + ".cs";
		}

		public string GenerateCode()
		{
			string result = string.Empty;

			// The order matters: the namespace opens before the class, and the braces close in
			// reverse order after the methods.
			result += WriteBeginInterface();
			result += WriteBeginClass();
			result += WriteMethods();
			result += WriteEndClass();
			result += WriteEndInterface();

			return result;
		}

		protected virtual string WriteBeginInterface()
		{
			string result = string.Empty;

			// model info
			result += WriteModelInfo(Interface.Model);

			// start the namespace
			result += "\r\nnamespace " + GetNamespace() + "\r\n{\r\n";

			return result;
		}

		protected virtual string WriteBeginClass()
		{
			string result = string.Empty;

			return result;
		}

		protected string WriteMethods()
		{
			string result = string.Empty;

			List<string> codeList = new List<string>();
			foreach (CIFMethod method in Interface.Methods)
			{
				codeList.Add(WriteMethod(method));
			}

			// The empty separator joins the method texts directly, so each WriteMethod must supply
			// its own line breaks; an interface with no methods yields an empty string.
			result = string.Join("", codeList.ToArray());

			return result;
		}

		public virtual string WriteEndClass()
		{
			string result = string.Empty;

			// The tab-indented brace expects a subclass's WriteBeginClass to have opened the
			// class, because the base version emits nothing.
			result += "\t}\r\n"; // close the class

			return result;
		}

		public virtual string WriteEndInterface()
		{
			string result = string.Empty;

			result += "}\r\n";	// close the namespace

			return result;
		}

		protected virtual string WriteMethod(CIFMethod method)
		{
			string result = string.Empty;

			return result;
		}

		protected string WriteModelInfo(CModel model)
		{
			string result = string.Empty;

			// The header is written as // lines so the output still compiles, and the Guid frames
			// the block at its top and bottom. For Version 2, MinorVersion 3 and SequenceNumber
			// 17, the version line reads "// Version 2.3 (#17)".
			result += "\r\n//" + model.ModelInfo.Guid + "\r\n";
			result += "//\r\n";
			result += "// " + model.ModelInfo.Name + " (" + model.ModelInfo.Prefix + ")\r\n";
			result += "// Version " + model.Version.ToString() + "." + model.MinorVersion.ToString() + " (#" + model.SequenceNumber + ")\r\n";
			result += "//\r\n";
			result += "// " + model.ModelInfo.Vendor.Name + "\r\n";
			result += "// " + model.ModelInfo.Vendor.Copyright + "\r\n";
			result += "//\r\n";
			result += "//" + model.ModelInfo.Guid + "\r\n";

			return result;
		}

		protected string WriteArgumentList(CIFMethod method)
		{
			string result = string.Empty;

			// The branches are exclusive, so an operation such as a list never also gets the
			// Action or Function extra arguments. Extra arguments always come before the modelled
			// in-arguments.
			if (method.Operation == EOperation.opList)
			{

				// Here result is still empty, so no comma is added; the same test makes every
				// later append add ", " only after an earlier entry.
				result += (result == string.Empty ? "" : ", ") + "int? maxRowsToReturn";
				if (method.ExtendedQuery)
				{
					result += (result == string.Empty ? "" : ", ") + "string extendedCriteria";
					result += (result == string.Empty ? "" : ", ") + "string[] extendedParameters";
					result += (result == string.Empty ? "" : ", ") + "string extendedSortOrder";
				}
			}
			else if (method.Operation == EOperation.opUpload)
			{
				result += (result == string.Empty ? "" : ", ") + "string transactionId";
				result += (result == string.Empty ? "" : ", ") + "bool endOfTransaction";
			}
			else if (method.Operation == EOperation.opDownload)
			{
				result += (result == string.Empty ? "" : ", ") + "string transactionId";
				result += (result == string.Empty ? "" : ", ") + "int startReadingAt";
				result += (result == string.Empty ? "" : ", ") + "int maxBytesToRead";
			}
			else if (method.Type == EIFMethodType.Composed && method.ReturnsArray())
			{
				result += (result == string.Empty ? "" : ", ") + "int? maxRowsToReturn";
			}
			else if (method.Type == EIFMethodType.Custom && method.ReturnsArray())
			{
				result += (result == string.Empty ? "" : ", ") + "int? maxRowsToReturn";
			}

			foreach (CIFParameter parameter in method.InArgs)
			{
				// For a list without ExtendedQuery and a non-nullable string in-argument Name, the
				// result is "int? maxRowsToReturn, string Name".
				result += (result == string.Empty ? "" : ", ") + EDataTypeToCSharp(parameter.DataType, parameter.IsNullable) + " " + parameter.SafeName;
			}

			return result;
		}

		protected string WritePassArgumentList(CIFMethod method)
		{
			string result = string.Empty;

			// Mirrors WriteArgumentList branch by branch, using names only, so a call passes its
			// arguments in the same order as the declaration; change both methods together.
			if (method.Operation == EOperation.opList)
			{
				result += (result == string.Empty ? "" : ", ") + "maxRowsToReturn";
				if (method.ExtendedQuery)
				{
					result += (result == string.Empty ? "" : ", ") + "extendedCriteria";
					result += (result == string.Empty ? "" : ", ") + "extendedParameters";
					result += (result == string.Empty ? "" : ", ") + "extendedSortOrder";
				}
			}
			else if (method.Operation == EOperation.opUpload)
			{
				result += (result == string.Empty ? "" : ", ") + "transactionId";
				result += (result == string.Empty ? "" : ", ") + "endOfTransaction";
			}
			else if (method.Operation == EOperation.opDownload)
			{
				result += (result == string.Empty ? "" : ", ") + "transactionId";
				result += (result == string.Empty ? "" : ", ") + "startReadingAt";
				result += (result == string.Empty ? "" : ", ") + "maxBytesToRead";
			}
			else if (method.Type == EIFMethodType.Composed && method.ReturnsArray())
			{
				result += (result == string.Empty ? "" : ", ") + "maxRowsToReturn";
			}
			else if (method.Type == EIFMethodType.Custom && method.ReturnsArray())
			{
				result += (result == string.Empty ? "" : ", ") + "maxRowsToReturn";
			}

			foreach (CIFParameter parameter in method.InArgs)
			{
				result += (result == string.Empty ? "" : ", ") + parameter.SafeName;
			}

			return result;
		}

		protected string WriteReturnValue(CIFMethod method)
		{
			string result = string.Empty;

			if (method.Operation == EOperation.opNew)
			{
				// An IntegerSize of 64 gives long and any other size gives int, matching the dtID
				// mapping in EDataTypeToCSharp.
				result += method.Model.ModelInfo.IntegerSize == 64 ? "long" : "int";
			}
			else if (method.Operation == EOperation.opSet)
			{
				result += "int";
			}
			else if (method.Operation == EOperation.opDelete)
			{
				result += "int";
			}
			else if (method.Operation == EOperation.opGet || method.Operation == EOperation.opUpload || method.Operation == EOperation.opDownload)
			{
				// These operations return one object of the method's return type, not an array.
				result += method.ReturnValueTypeName();
			}
			else if (method.Operation == EOperation.opList)
			{
				// A list returns an array whether or not ReturnsArray is true.
				result += method.ReturnValueTypeName() + "[]";
			}
			else if (method.Type == EIFMethodType.Composed || method.Type == EIFMethodType.Custom)
			{
				if (method.ReturnsArray())
					result += method.ReturnValueTypeName() + "[]";
				else
					result += method.ReturnValueTypeName();
			}
			return result;
		}

		protected string WriteInitReturnValue(CIFMethod method)		// writes out valid initial value for return value
		{
			string result = string.Empty;

			// Pairs with WriteReturnValue branch by branch: int or long results start at 0, single
			// objects at a parameterless new instance, and arrays at null. A method that matches
			// no branch gets an empty string from both methods.
			if (method.Operation == EOperation.opNew)
			{
				result += "0";
			}
			else if (method.Operation == EOperation.opSet)
			{
				result += "0";
			}
			else if (method.Operation == EOperation.opDelete)
			{
				result += "0";
			}
			else if (method.Operation == EOperation.opGet || method.Operation == EOperation.opUpload || method.Operation == EOperation.opDownload)
			{
				result += "new " + method.ReturnValueTypeName() + "()";
			}
			else if (method.Operation == EOperation.opList)
			{
				result += "null";
			}
			else if (method.Type == EIFMethodType.Composed || method.Type == EIFMethodType.Custom)
			{
				if (method.ReturnsArray())
					result += "null";
				else
					result += "new " + method.ReturnValueTypeName() + "()";
			}
			return result;
		}

		protected CCSharp(CCSharpCodeGenerator gen)
		{
			// The protected constructor sets only the generator, leaving _interface null.
			_generator = gen;
		}

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="interf">interface to generate code for</param>
		/// <param name="gen">code generator doing the generation</param>
		public CCSharp(CIFInterface interf, CCSharpCodeGenerator gen)
			: this(gen)
		{
			_interface = interf;
		}

		protected CIFParameter GetLargeParameter(CIFMethod method, List<CIFParameter> paramList)
		{
			// Returns the first parameter in list order that is not an ID, has a column and is a
			// blob. If none qualifies, it throws with the parent name and method name.
			foreach (CIFParameter parameter in paramList)
			{
				if (!parameter.IsID && parameter.Column != null)
				{
					if (parameter.DataType == EDataType.dtBlob)
					{
						return parameter;
					}
				}
			}

			throw new Exception("GetLargeParameter: No blob parameter in method " + method.Parent.Name + "." + method.Name + "!");
		}

		protected string EDataTypeToCSharp(EDataType? dt, bool isNullable)
		{
			string result = string.Empty;

			// A null dt falls through to default. Blob, string and text types ignore isNullable
			// because they are reference types, and the "Unknown" fallback is written into the
			// output as it is.
			switch (dt)
			{
				case EDataType.dtBlob:
					result = "byte[]";
					break;
				case EDataType.dtBool:
					result = "bool" + (isNullable ? "?" : "");
					break;
				case EDataType.dtDateTime:
					result = "DateTime" + (isNullable ? "?" : "");
					break;
				case EDataType.dtDecimal:
					result = "decimal" + (isNullable ? "?" : "");
					break;
				case EDataType.dtFloat:
					result = "double" + (isNullable ? "?" : "");
					break;
				case EDataType.dtInt:
				case EDataType.dtID:
					// For example, IntegerSize 64 with isNullable gives "long?", and size 32
					// without it gives "int".
					result = (_interface.Model.ModelInfo.IntegerSize == 64 ? "long" : "int") + (isNullable ? "?" : "");
					break;
				case EDataType.dtString:
					result = "string";
					break;
				case EDataType.dtText:
					result = "string";
					break;
				default:
					result = "Unknown";
					break;
			}
			return result;

		}

		protected string StringLiteralise(string str)
		{
			// Backslashes are escaped first so later escapes are not doubled, e.g. a\"b becomes
			// "a\\\"b". Tabs are left as they are.
			return str == null ? "null" : "\"" + str.Replace(@"\", @"\\").Replace("\r", @"\r").Replace("\n", @"\n").Replace("\"", @"\""") + "\"";
		}
	}
}
