/*
 * Applies registered patches in array order, first to the raw XML before loading, then to the
 * loaded model. Each patch decides through NeedsPatching, given the model's recorded engine
 * version and the running engine assembly's version. The patcher only loops and passes both
 * strings.
 */
using System;
using System.Reflection;
using System.Xml;
using LANNENEX.Engine.Patches;

namespace LANNENEX.Engine
{
	public class CModelPatcher
	{
		private static IPatch[] m_patches = {
												new CPatch1_0_0_0(),
												new CPatch3_0_0_0(),
												new CPatch4_4_4216_26990()
											};

		private string m_currentEngineVersion = string.Empty;

		public CModelPatcher()
		{
			AssemblyName engineAssemblyName = Assembly.GetExecutingAssembly().GetName();
			m_currentEngineVersion = engineAssemblyName.Version.ToString();
		}

		public void RunPreLoadPatches(XmlDocument document)
		{
			// The version is taken from the first engineVersion element anywhere in the document,
			// matched by namespace URI rather than by prefix.
			string modelEngineVersion = FindModelEngineVersion(document);
			foreach (IPatch patch in m_patches)
			{
				if (patch.NeedsPatching(modelEngineVersion, m_currentEngineVersion))
					patch.PreLoadPatch(document);
			}
		}

		public void RunPostLoadPatches(CModel model)
		{
			foreach (IPatch patch in m_patches)
			{
				// After loading, the model's version comes from ModelInfo rather than from the
				// XML.
				if (patch.NeedsPatching(model.ModelInfo.EngineVersion, m_currentEngineVersion))
					patch.PostLoadPatch(model);
			}
		}

		private string FindModelEngineVersion(XmlDocument document)
		{
			// Older models do not have this tag, they are treated as version 0.0.0.0
			XmlNamespaceManager xmlns = new XmlNamespaceManager(document.NameTable);
			xmlns.AddNamespace("lannenex", "http://www.selvoro/ns/lannenex/");
			XmlNode node = document.SelectSingleNode("//lannenex:engineVersion", xmlns);
			if (node == null)
				return "0.0.0.0";
			else
				return node.InnerText;
		}
	}
}
