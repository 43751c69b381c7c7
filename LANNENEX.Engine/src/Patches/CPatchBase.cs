/*
 * Base for model patches: NeedsPatching applies a patch when the model's engine version is at most
 * the patch's version and the running engine's version is at least it.
 */
using System;

namespace LANNENEX.Engine.Patches
{
	public abstract class CPatchBase : IPatch
	{
		public CPatchBase(string patchVersionLowerOrEqualTo)
		{
			_patchVersionLowerOrEqualTo = patchVersionLowerOrEqualTo;
		}

		public virtual bool NeedsPatching(string modelEngineVersion, string currentEngineVersion)
		{
			return CompareVersions(modelEngineVersion, _patchVersionLowerOrEqualTo) <= 0 // model version <= patch id
				&& CompareVersions(_patchVersionLowerOrEqualTo, currentEngineVersion) <= 0; // patch id <= current version
		}

		public virtual void PreLoadPatch(System.Xml.XmlDocument document)
		{
			//do pre processing
		}

		public virtual void PostLoadPatch(CModel model)
		{
			//do post processing of a model
		}

		protected System.Xml.XmlNamespaceManager Manager(System.Xml.XmlDocument document)
		{
			System.Xml.XmlNamespaceManager manager = new System.Xml.XmlNamespaceManager(document.NameTable);
			manager.AddNamespace("lannenex", "http://www.selvoro/ns/lannenex/");

			return manager;
		}

		protected int CompareVersions(string left, string right)
		{
			// Only the parts both strings have are compared, so 1.2 equals 1.2.9; a non-numeric
			// part reached in the loop makes the result 0.
			string[] leftVers = left.Split('.'), rightVers = right.Split('.');
			int minLen = leftVers.Length < rightVers.Length ? leftVers.Length : rightVers.Length;
			try
			{
				for (int i = 0; i < minLen; i++)
				{
					int res = Convert.ToInt32(leftVers[i]) - Convert.ToInt32(rightVers[i]);
					if (res != 0)
						return res;
				}
			}
			catch
			{

			}

			return 0;
		}

		protected string _patchVersionLowerOrEqualTo = "-1.0.0.0";
	}
}
