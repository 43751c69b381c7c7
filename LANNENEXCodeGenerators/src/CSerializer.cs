using System;
using System.IO;
using System.Xml.Serialization;
using LANNENEX.Engine;

namespace LANNENEX.CodeGenerators
{
    /// <summary>
    /// Keeps a generator's settings (its GeneratorProperties, XML-serialized) in the engine's
    /// code generator settings store, keyed by the properties' type.
    /// </summary>
    public static class CSerializer
    {
        /// <summary>
        /// Copies the saved settings into the generator's own properties, which may drive more than
        /// themselves. A generator with no saved settings, or settings that no longer read, keeps
        /// its defaults.
        /// </summary>
        public static void Deserialize(ICodeGenerator generator)
        {
            Type type = generator.GeneratorProperties.GetType();
            CCodeGeneratorConfig.CCodeGeneratorProperty saved = new CCodeGeneratorConfig().Get(type);
            if (saved == null || string.IsNullOrEmpty(saved.SerializedXml))
                return;
            try
            {
                generator.GeneratorProperties.CopySettings((CPropertyList)new XmlSerializer(type).Deserialize(new StringReader(saved.SerializedXml)));
            }
            catch (InvalidOperationException)
            { }
        }

        /// <summary>
        /// Stores the generator's current settings for the next run.
        /// </summary>
        public static void Serialize(ICodeGenerator generator)
        {
            Type type = generator.GeneratorProperties.GetType();
            StringWriter xml = new StringWriter();
            new XmlSerializer(type).Serialize(xml, generator.GeneratorProperties);
            new CCodeGeneratorConfig().Save(type, generator.GetType().FullName,
                generator.GetType().Assembly.GetName().Version.ToString(), generator.License, xml.ToString());
        }
    }
}
