/*
 * Loads models from XML files or strings, saves them, finds and creates code generators from DLLs
 * by reflection, and imports changes from a base model. Every load goes through the one CXmlReader
 * held by the engine; each read resets its Strict, FileName and Warnings, so ReadLog reflects only
 * the latest load. The keys that ListCodeGenerators returns are the strings LoadCodeGenerator
 * expects. ImportModel copies the source model's changes past the recorded base sequence number
 * and appends them to the target with AddChange.
 */
using System;

namespace LANNENEX.Engine
{
    /// <summary>
    /// Entry point for loading and saving models, importing from a base model and finding code
    /// generators.
    /// </summary>
    public class CEngine
    {
        /// <summary>
        /// One reader serves every load; after a load, callers read its Warnings through ReadLog
        /// before the next load clears them.
        /// </summary>
        private CXmlReader m_reader = new CXmlReader();
        public CXmlReader ReadLog { get { return m_reader; } }

        public CModel LoadModelFromFile(string modelFileName)
        {
            return LoadModelFromFile(modelFileName, false);
        }

        /// <summary>
        /// strictMode is only forwarded to the reader's Strict flag; how it changes parsing is
        /// decided inside CXmlReader.
        /// </summary>
        public CModel LoadModelFromFile(string modelFileName, bool strictMode)
        {
            CModel model = new CModel();
            ReadModelFile(model, modelFileName, strictMode);
            // Files are always snapshotted after loading; XML buffers only when the caller asks.
            model.TakeSnapshot();
            return model;
        }

        public CModel LoadModelFromXmlBuffer(string modelXml, bool takeSnaphot)
        {
            return LoadModelFromXmlBuffer(modelXml, takeSnaphot, false);
        }

        /// <summary>
        /// Unlike file loads, the snapshot here is optional and the reader's FileName is left
        /// empty.
        /// </summary>
        public CModel LoadModelFromXmlBuffer(string modelXml, bool takeSnaphot, bool strictMode)
        {
            CModel model = new CModel();
            ReadModelXml(model, modelXml, strictMode);
            if (takeSnaphot)
                model.TakeSnapshot();
            return model;
        }

        /// <summary>
        /// "*" is one of the filter values that lists generators of every type.
        /// </summary>
        public System.Collections.Generic.Dictionary<string,string> ListCodeGenerators(string fileDirectory)
        {
            return ListCodeGenerators(fileDirectory, "*");
        }

        public System.Collections.Generic.Dictionary<string, string> ListCodeGenerators(string fileDirectory, string codeGeneratorType)
        {
            System.Collections.Generic.Dictionary<string, string> generatorList =
                new System.Collections.Generic.Dictionary<string, string>();
            // A missing directory throws instead of returning an empty list.
            if (!System.IO.Directory.Exists(fileDirectory))
                throw new CModelException(GetType().Name + ": Code generator directory '" + fileDirectory + "' not found!");
            // The engine's own assemblies are skipped. Files that are not .NET assemblies raise
            // BadImageFormatException and are passed over.
            string[] files = System.IO.Directory.GetFiles(fileDirectory, "*.dll");
            // String.EndsWith with no comparison argument is case-sensitive, so a differently
            // cased engine DLL name would not be skipped.
            for (int f = 0; f < files.GetLength(0); ++f)
                if (!(files[f].EndsWith("LANNENEX.Engine.dll") || files[f].EndsWith("LANNENEX.SQL.dll") || files[f].EndsWith("LANNENEX.Interface.dll")))
                    try
                    {
                        // Assembly.LoadFrom loads each DLL into the running process, and it stays
                        // loaded even if it holds no generator.
                        System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFrom(files[f]);
                        Type[] types = assembly.GetTypes();
                        foreach (Type type in types)
                            if (type.IsClass && !type.IsAbstract && type.GetInterface(typeof(ICodeGenerator).FullName) != null)
                                try
                                {
                                    // Each generator is created just to read its Type and
                                    // Description. A type with no public parameterless constructor
                                    // throws MissingMethodException, and a constructor that throws
                                    // gives TargetInvocationException; both skip that type only.
                                    ICodeGenerator generator = (ICodeGenerator)Activator.CreateInstance(type);
                                    // An empty, null, "ANY", "ALL" or "*" filter lists every
                                    // generator; other values must match the generator type
                                    // ignoring case.
                                    if (codeGeneratorType != null && codeGeneratorType != string.Empty && codeGeneratorType.ToUpper().CompareTo("ANY") != 0 && codeGeneratorType.ToUpper().CompareTo("ALL") != 0 && codeGeneratorType.ToUpper().CompareTo("*") != 0)
                                        if (generator.Type.ToString().ToUpper().CompareTo(codeGeneratorType.ToUpper()) != 0)
                                            continue;
                                    // Key format is "file|type full name", the same string
                                    // LoadCodeGenerator splits on '|'.
                                    string fqname = files[f] + "|" + generator.GetType().FullName;
                                    if (!generatorList.ContainsKey(fqname))
                                        generatorList.Add(fqname, generator.Description);
                                }
                                catch (MissingMethodException) { }
                                catch (System.Reflection.TargetInvocationException) { }
                    }
                    catch (BadImageFormatException) { }
            // May be empty when no DLL in the directory holds a matching generator.
            return generatorList;
        }

        public ICodeGenerator LoadCodeGenerator(string codeGenerator)
        {
            // For "gen.dll|Ns.SqlGen" this gives fileName "gen.dll" and typeName "Ns.SqlGen"; a
            // string with no '|' yields one part, and parts after the second are ignored.
            string[] fqname = codeGenerator.Split(new char[] { '|' });
            string fileName = fqname[0];
            // With no type name, the first concrete type implementing ICodeGenerator is used.
            string typeName = fqname.Length > 1 ? fqname[1] : null;
            try
            {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFrom(fileName);
                Type[] types = assembly.GetTypes();
                foreach (Type type in types)
                    if (type.IsClass && !type.IsAbstract && (typeName == null || typeName == type.FullName))
                        if (null != type.GetInterface(typeof(ICodeGenerator).FullName))
                            try
                            {
                                // Returns the first type that both matches and constructs; if a
                                // constructor fails, the search goes on with the next type.
                                return (ICodeGenerator)Activator.CreateInstance(type);
                            }
                            catch (MissingMethodException) { }
                            catch (System.Reflection.TargetInvocationException) { }
            }
            catch (Exception e) when (e is BadImageFormatException || e is System.IO.IOException)
            {
                // Only bad-image and I/O failures are wrapped here, with the original kept as the
                // inner exception; other exceptions from loading pass through unchanged.
                throw new CEngineException("LANNENEX.Engine.CEngine.GenerateCode: failed loading or using code generator " +
                    fileName, e);
            }
            // Reached when no type matched, or when every matching type failed to construct.
            throw new CEngineException("LANNENEX.Engine.CEngine.GenerateCode: no type" + (typeName != null ? " " + typeName : "") +
                " implementing LANNENEX.Engine.ICodeGenerator was found in " + fileName);
        }

        public CGeneratedCode GenerateCode(ICodeGenerator iCodeGenerator, CModel model)
        {
            return model.GenerateCode(iCodeGenerator);
        }

        public void SaveModelToFile(CModel model, string modelFileName)
        {
            // Read before ToXML runs, because that call resets the flags this value is later
            // needed to restore.
            bool dirty = model.IsDirty();
            // Writes to a temp file first, so a failing write leaves the target file as it was.
            string outFile = System.IO.Path.GetTempFileName();
            CXmlWriter writer = new CXmlWriter(outFile, System.Text.Encoding.UTF8);
            writer.Formatting = System.Xml.Formatting.Indented;
            writer.WriteStartDocument();
            // The DTD text from CDTD is written inline as the document type's internal subset,
            // with no public or system identifier.
            writer.WriteDocType("lannenex:model", null, null, CDTD.DTD());
            model.ToXML(writer);
            writer.WriteEndDocument();
            writer.Flush();
            // The writer must be closed before copying so that all content is on disk and the temp
            // file is released.
            writer.Close();
            try
            {
                // Overwrite is true, so an existing model file is replaced.
                System.IO.File.Copy(outFile, modelFileName, true);
            }
            catch ( Exception e )
            {
                System.IO.File.Delete(outFile);
                // Writing the model clears its dirty flags; if copying fails, Touch marks it dirty
                // again so the unsaved state is kept.
                if (dirty)
                    model.Touch();
                // Rethrowing with "throw e" resets the exception's stack trace to this point.
                throw e;
            }
            // The temp file is removed on success as well as on failure.
            System.IO.File.Delete(outFile);
        }

        protected void ReadModelFile(CModel model, string modelFileName, bool strictMode)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // With no resolver, the document's DTD or external entities are not fetched.
            doc.XmlResolver = null;
            // Malformed XML or a missing file throws from XmlDocument before any patch or reader
            // state is touched.
            doc.Load(modelFileName);
            CModelPatcher cmp = new CModelPatcher();
            // Pre-load patches change the raw XML before parsing; post-load patches run on the
            // loaded model. XML buffers get neither.
            cmp.RunPreLoadPatches(doc);
            m_reader.Strict = strictMode;
            m_reader.FileName = modelFileName;
            // The reader is reused, so the previous load's warnings are cleared first.
            m_reader.Warnings.Clear();
            // Parsing starts at the root element; the model itself checks that the root is the
            // expected element.
            model.FromXML(m_reader, doc.DocumentElement);
            cmp.RunPostLoadPatches(model);
        }

        protected void ReadModelXml(CModel model, string modelXml, bool strictMode)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.XmlResolver = null;
            // Same steps as ReadModelFile, minus the patches and with no file name for the reader.
            doc.LoadXml(modelXml);
            m_reader.Strict = strictMode;
            m_reader.FileName = string.Empty;
            m_reader.Warnings.Clear();
            model.FromXML(m_reader, doc.DocumentElement);
        }

        /// <summary>
        /// No snapshot is taken, unlike a model loaded from file.
        /// </summary>
        public CModel NewModel(string name, string prefix)
        {
            CModel model = new CModel();
            model.ModelInfo.Name = name;
            model.ModelInfo.Prefix = prefix;
            model.ModelInfo.SetDefaults();
            return model;
        }

        public void RefactorModel(CModel model)
        {
            // The evolution worked out from the model's snapshot is passed straight to
            // SetEvolution.
            model.SetEvolution(model.GetEvolutionFromSnapshot());
        }

        public void ImportModel(CModel intoModel, CModel fromModel)
        {
            // A model based on another model can only import from that same model, matched by
            // Guid.
            if (intoModel.ModelInfo.Base != null && intoModel.ModelInfo.Base.Guid.CompareTo(fromModel.ModelInfo.Guid) != 0)
                throw new CModelException(GetType().Name + ": Failed to import model '" + fromModel.ModelInfo.Name + "' with ID = '" + fromModel.ModelInfo.Guid + "'. Reason: target model '" + intoModel.ModelInfo.Name + "' is based on model '" + intoModel.ModelInfo.Base.Name + "' with ID = '" + intoModel.ModelInfo.Base.Guid + "'.");
            // On a first import a fresh CModelBase is created, and its SequenceNumber decides
            // which source changes count as new.
            if (intoModel.ModelInfo.Base == null) intoModel.ModelInfo.Base = new CModelBase();
            // Copies are gathered before intoModel is touched and made with copy constructors, so
            // the source model's change objects are never added to the target. Some copies still
            // share data: a CEditAttribute copy holds the same entity object.
            System.Collections.Generic.List<CEvolution> copyEvolutions = new System.Collections.Generic.List<CEvolution>();
            foreach (CEvolution e in fromModel.Evolutions)
                if (e.SequenceNumber > intoModel.ModelInfo.Base.SequenceNumber)
                {
                    CEvolution c = null;
                    // Dispatches on the exact class name, so a subclass of a listed type falls to
                    // the default branch and aborts the import before anything is added.
                    switch (e.GetType().Name)
                    {
                        case "CNewEntity":
                            c = new CNewEntity((CNewEntity)e);
                            break;
                        case "CRenameEntity":
                            c = new CRenameEntity((CRenameEntity)e);
                            break;
                        case "CDeleteEntity":
                            c = new CDeleteEntity((CDeleteEntity)e);
                            break;
                        case "CNewRelation":
                            c = new CNewRelation((CNewRelation)e);
                            break;
                        case "CRenameRelation":
                            c = new CRenameRelation((CRenameRelation)e);
                            break;
                        case "CEditRelation":
                            c = new CEditRelation((CEditRelation)e);
                            break;
                        case "CDeleteRelation":
                            c = new CDeleteRelation((CDeleteRelation)e);
                            break;
                        case "CNewAttribute":
                            c = new CNewAttribute((CNewAttribute)e);
                            break;
                        case "CRenameAttribute":
                            c = new CRenameAttribute((CRenameAttribute)e);
                            break;
                        case "CEditAttribute":
                            c = new CEditAttribute((CEditAttribute)e);
                            break;
                        case "CDeleteAttribute":
                            c = new CDeleteAttribute((CDeleteAttribute)e);
                            break;
                        case "CNewSpecialization":
                            c = new CNewSpecialization((CNewSpecialization)e);
                            break;
                        case "CDeleteSpecialization":
                            c = new CDeleteSpecialization((CDeleteSpecialization)e);
                            break;
                        case "CNewIndex":
                            c = new CNewIndex((CNewIndex)e);
                            break;
                        case "CDeleteIndex":
                            c = new CDeleteIndex((CDeleteIndex)e);
                            break;
                        case "CNewInstance":
                            c = new CNewInstance((CNewInstance)e);
                            break;
                        case "CEditInstance":
                            c = new CEditInstance((CEditInstance)e);
                            break;
                        case "CDeleteInstance":
                            c = new CDeleteInstance((CDeleteInstance)e);
                            break;
                        case "CRelease":
                            c = new CRelease((CRelease)e);
                            break;
                        case "CSnapshot":
                            c = new CSnapshot((CSnapshot)e);
                            break;
                        case "CSortAttribute":
                            c = new CSortAttribute((CSortAttribute)e);
                            break;
                        default:
                            throw new CModelException(GetType().Name + ": Unable to import evolution item of class '" + e.GetType().Name + "'!");
                    }
                    copyEvolutions.Add(c);
                }
            // The base's name and Guid are set only after every change was copied without error.
            intoModel.ModelInfo.Base.Name = fromModel.ModelInfo.Name;
            intoModel.ModelInfo.Base.Guid = fromModel.ModelInfo.Guid;
            foreach ( CEvolution e in copyEvolutions )
            {
                // The base sequence number moves forward with each added change, ending at the
                // last imported one; AddChange renumbers the change, so its base number is kept.
                int baseSequenceNumber = e.SequenceNumber;
                // Changes are added in the source model's order.
                intoModel.AddChange(e);
                intoModel.ModelInfo.Base.SequenceNumber = baseSequenceNumber;
                // Each added change restamps the base with the current local time, so the last one
                // wins.
                intoModel.ModelInfo.Base.TimeStamp = DateTime.Now.ToString();
            }
        }
    }
}
