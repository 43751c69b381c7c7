using System;
using System.Collections.Generic;
using System.Xml;

namespace LANNENEX.Engine
{
	/// <summary>
	/// Describes the type of data returned by a column of a view.
	/// </summary>
	public struct SColumn
	{
		/// <summary>
		/// The type of the column.
		/// </summary>
		public EColumnType type;
		/// <summary>
		/// The (eventual) name of the column.
		/// </summary>
		public string name;
		/// <summary>
		/// The role played by the data returned by the column.
		/// </summary>
		public string subName;
	}

    /// <summary>
    /// Column sort order for views.
    /// </summary>
    public enum EColumnSortOrder
    {
        /// <summary>
        /// Ascending.
        /// </summary>
        ASC = 0,
        /// <summary>
        /// Descending.
        /// </summary>
        DESC = 1
    }

	/// <summary>
	/// Describes the values that a column of a view can return.
	/// </summary>
	public enum EColumnType
	{
		/// <summary>
		/// Returns an attribute value.
		/// </summary>
		Attribute	= 0,
		/// <summary>
		/// Returns a related entity ID.
		/// </summary>
		Relation	= 1,
		/// <summary>
		/// Returns a specialized entity ID.
		/// </summary>
		Specialization	= 2,
		/// <summary>
		/// Returns an entity ID.
		/// </summary>
		ID			= 3
	}

    /// <summary>
    /// Cardinality of a relation role or specialization.
    /// </summary>
    public enum ECardinality
    {
        /// <summary>
        /// 0..1
        /// </summary>
        zeroOrOne = 0,
        /// <summary>
        /// 1
        /// </summary>
        one = 1,
        /// <summary>
        /// 0..N
        /// </summary>
        zeroToMany = 2,
        /// <summary>
        /// 1..N
        /// </summary>
        oneToMany = 3,
        /// <summary>
        /// Lack of.
        /// </summary>
        undefined = 4
    }

    /// <summary>
    /// Call results post-processing.
    /// </summary>
    public enum ECallPostProcess
    {
        /// <summary>
        /// Standard call results are returned.
        /// </summary>
        NONE = 0,
        /// <summary>
        /// Call fails if the results are not single valued.
        /// </summary>
        MUST_BE_ONE,
        /// <summary>
        /// Call fails if the results are empty.
        /// </summary>
        HAS_RESULTS
    }

    /// <summary>
    /// Different models aggregation types.
    /// </summary>
    public enum ERelationAggregation
    {
        /// <summary>
        /// Just lines between boxes.
        /// </summary>
	    None = 0,
	    /// <summary>
	    /// Simple aggregation (white  diamond).
	    /// </summary>
	    Basic,
        /// <summary>
        /// Composite aggregation (capped line).
        /// </summary>
	    Composite,
        /// <summary>
        /// Lines ended with white arrows.
        /// </summary>
	    Inheritance
    }

    /// <summary>
    /// Connection cardinalities in the diagram where relations are connected to
    /// entities or views.
    /// </summary>
    public enum ERelationDirection
    {
        /// <summary>
        /// Bi-Directional.
        /// </summary>
	    Bi = 0,
        /// <summary>
        /// Uni-directional, with the origin in the from entity.
        /// </summary>
	    Uni_1to2,
        /// <summary>
        /// Uni-directional, with the origin in the to entity.
        /// </summary>
	    Uni_2to1
    }

    /// <summary>
    /// Diagram drawing modes.
    /// </summary>
    public enum EDrawingMode
    {
        /// <summary>
        /// Entity-relationship diagram.
        /// </summary>
        ERD = 0,
        /// <summary>
        /// UML diagram.
        /// </summary>
        UML = 1,
        /// <summary>
        /// Relational database diagram.
        /// </summary>
        RDB = 2
    }

    /// <summary>
    /// Flow control applied to a step.
    /// </summary>
    public enum EFlowControl
    {
        /// <summary>
        /// No flow control.
        /// </summary>
        None = 0,
        /// <summary>
        /// Executed if the condition holds.
        /// </summary>
        If = 1,
        /// <summary>
        /// Executed if the condition does not hold.
        /// </summary>
        IfNot = 2
    }

    /// <summary>
	/// Data types of the model fields.
	/// </summary>
	public enum EDataType
    {
        /// <summary>
        /// A string data type.
        /// </summary>
        dtString = 0,
        /// <summary>
        /// A signed integer data type.
        /// </summary>
        dtInt,
        /// <summary>
        /// A float point data type.
        /// </summary>
        dtFloat,
        /// <summary>
        /// A data type storing a date and time.
        /// </summary>
        dtDateTime,
        /// <summary>
        /// A boolean data type.
        /// </summary>
        dtBool,
        /// <summary>
        /// A text (very long string) data type.
        /// </summary>
        dtText,
        /// <summary>
        /// A Binary Large Object data type.
        /// </summary>
        dtBlob,
        /// <summary>
        /// A data type holding unique identifiers.
        /// </summary>
        dtID,
        /// <summary>
        /// A data type when it is impossible to know the specific data type.
        /// </summary>
        dtUnknown,
        /// <summary>
        /// A decimal float data type.
        /// </summary>
        dtDecimal
    }

    /// <summary>
    /// Model tree stack operations.
    /// </summary>
    public enum ETTMStackOperation
    {
        /// <summary>
        /// The operations are numbered from 0 in declaration order, with NoOp last.
        /// </summary>
        RenameObject = 0,
        DeleteObject,
        RenameTag,
        DeleteTag,
        NoOp
    }

    /// <summary>
    /// View attribute tree stack operations.
    /// </summary>
    public enum ETTVStackOperation
    {
        /// <summary>
        /// The same numbering as ETTMStackOperation, from 0 in declaration order with NoOp last.
        /// </summary>
        RenameObject = 0,
        DeleteObject,
        RenameTag,
        DeleteTag,
        NoOp
    }

    /// <summary>
    /// Possibile interpretation of text in a tagged text unit.
    /// </summary>
    public enum ETextLink
    {
        /// <summary>
        /// Entity object.
        /// </summary>
        Entity = 0,
        /// <summary>
        /// View object.
        /// </summary>
        View,
        /// <summary>
        /// Interface object.
        /// </summary>
        Interface,
        /// <summary>
        /// Relation object.
        /// </summary>
        Relation,
        /// <summary>
        /// Specialization object.
        /// </summary>
        Specialization,
        /// <summary>
        /// Generic, not machine readable text.
        /// </summary>
        Unlinked
    }

    /// <summary>
    /// Engine operations.
    /// </summary>
    public enum EOperation
    {
        /// <summary>
        /// Request to create a new instance.
        /// </summary>
        opNew = 0,
        /// <summary>
        /// Request to delete an instance.
        /// </summary>
        opDelete,
        /// <summary>
        /// Request to get the value of an attribute.
        /// </summary>
        opGet,
        /// <summary>
        /// Request to set the value of an attribute.
        /// </summary>
        opSet,
        /// <summary>
        /// Request to upload a blob value.
        /// </summary>
        opUpload,
        /// <summary>
        /// Request to download a blob value.
        /// </summary>
        opDownload,
        /// <summary>
        /// Request to list all the instances of an entity.
        /// </summary>
        opList,
        /// <summary>
        /// Request for any operation different from the above.
        /// </summary>
        opUnknown
    }

    /// <summary>
    /// Kinds of entity method implementations.
    /// </summary>
    public enum EEntityMethodImpl
    {
        /// <summary>
        /// Default implementation.
        /// </summary>
        DEFAULT = 0,
        /// <summary>
        /// Blob implementation.
        /// </summary>
        BLOB = 1,
        /// <summary>
        /// Foreign key list implementation.
        /// </summary>
        FKLIST = 2,
        /// <summary>
        /// Attribute list implementation.
        /// </summary>
        ATTRLIST = 3,
        /// <summary>
        /// Index list implementation.
        /// </summary>
        INDEXLIST = 4
    }

    /// <summary>
    /// Kind of object of which a text can be unit of documentation.
    /// </summary>
    public enum EObjectType
    {
        /// <summary>
        /// Entity object or keyword "all".
        /// </summary>
        Entity = 0,
        /// <summary>
        /// View object or keyword "all".
        /// </summary>
        View,
        /// <summary>
        /// Interface object or keyword "all".
        /// </summary>
        Interface,
        /// <summary>
        /// Keyword "all".
        /// </summary>
        All
    }

    /// <summary>
    /// Details of the objects that a text unit relates to.
    /// </summary>
    public struct SRelatedObject
    {
        /// <summary>
        /// Related object type.
        /// </summary>
        public EObjectType type;
        /// <summary>
        /// Related object name.
        /// </summary>
        public string name;
    }

    /// <summary>
    /// What a drawn text displays.
    /// </summary>
    public enum EDrawTextDisplay
    {
        /// <summary>
        /// Title and text.
        /// </summary>
        TitleAndText = 0,
        /// <summary>
        /// Title only.
        /// </summary>
        Title = 1,
        /// <summary>
        /// Text only.
        /// </summary>
        Text = 2
    }

    /// <summary>
    /// A license mode describes whether a feature associated to it is
    /// - free, i.e., not applicable
    /// - optional
    /// - required
    /// </summary>
    /// <remarks>
    /// The license mode within an ICodeGenerator instance refers to the overall
    /// generator.
    /// </remarks>
    public enum ELicenseMode
    {
        /// <summary>
        /// When for example Code Generator is the only one being licensed.
        /// </summary>
        NotApplicable = 0,
        /// <summary>
        /// When project supports a licensed functionality which is not required
        /// for its build.
        /// </summary>
        Supported = 1,
        /// <summary>
        /// When a build order for this project may request the services of a module
        /// that is licensed.
        /// </summary>
        Required = 2
    }

    /// <summary>
    /// Behavior applied to a generated code page when its file already exists.
    /// </summary>
    public enum EOverwriteBehavior
    {
        /// <summary>
        /// Overwrite code page.
        /// </summary>
        OVERWRITE = 0,
        /// <summary>
        /// Leave code page.
        /// </summary>
        LEAVE,
        /// <summary>
        /// Merge with other file via identification tags.
        /// </summary>
        MERGE
    }

    /// <summary>
    /// Types of generated code.
    /// </summary>
    public enum ETypeOfCode
    {
        /// <summary>
        /// Incremental SQL.
        /// </summary>
        INCREMENTALSQL = 0,
        /// <summary>
        /// Non-incremental SQL.
        /// </summary>
        NONINCREMENTALSQL = 1,
        /// <summary>
        /// Application source code.
        /// </summary>
        APPLICATIONSOURCE = 2,
        /// <summary>
        /// Configuration.
        /// </summary>
        CONFIGURATION = 3,
        /// <summary>
        /// Some other code.
        /// </summary>
        CUSTOM = 4
    }

    /// <summary>
    /// A code generator may be different engines with very different purposes.
    /// Those types are enunciated here.
    /// </summary>
    public enum ETypeOfCodeGenerator
    {
        /// <summary>
        /// To generate database code.
        /// </summary>
        DATABASE = 0,
        /// <summary>
        /// Just to generate application source code.
        /// </summary>
        APPLICATION,
        /// <summary>
        /// For some other reason.
        /// </summary>
        CUSTOM
    }

    /// <summary>
    /// Contracts a code generator.
    /// </summary>
    public interface ICodeGenerator
    {
        /// <summary>
        /// Get the license mode of this module.
        /// </summary>
        ELicenseMode LicenseMode { get; }

        /// <summary>
        /// Get or set the license key.
        /// </summary>
        string License { get; set; }

        /// <summary>
        /// Get module description for license.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Get generator project parameters.
        /// </summary>
        CPropertyList GeneratorProperties { get; set; }

        /// <summary>
        /// Get the type of the generator. This recognizes the generator into meta-classes.
        /// </summary>
        ETypeOfCodeGenerator Type { get; }

        /// <summary>
        /// Get the list of generated files.
        /// </summary>
        CGeneratedCode GeneratedCode { get; }

        /// <summary>
        /// Get a code page as string.
        /// </summary>
        /// <param name="file">the file properties</param>
        /// <param name="dictionary">a set of paramaters</param>
        /// <returns>the code page as a string</returns>
        string CodePageAsString(CFileProperties file, Dictionary<string, string> dictionary);

        /// <summary>
        /// Start a generation task.
        /// </summary>
        /// <param name="modelBeforeSnapshot">the evolution model before changes have been applied</param>
        void Start(CModel modelBeforeSnapshot);

        /// <summary>
        /// Generate a build order from a change.
        /// </summary>
        /// <param name="modelBeforeChange">the model before change</param>
        /// <param name="change">the change</param>
        void Generate(CModel modelBeforeChange, CEvolution change);

        /// <summary>
        /// End the generation task.
        /// </summary>
        /// <param name="modelAfterSnapshot">the evolution model after all changes have been applied</param>
        void End(CModel modelAfterSnapshot);
    }

    /// <summary>
    /// A context that resolves data sources by path.
    /// </summary>
    public interface IDataContext
    {
        /// <summary>
        /// Get a data source.
        /// </summary>
        /// <param name="dataSourcePath">the path of the data source</param>
        /// <returns>the data source or null</returns>
        IDataSource GetDataSource(string[] dataSourcePath);
    }

    /// <summary>
    /// A method executed on data.
    /// </summary>
    public interface IDataMethod
    {
        /// <summary>
        /// Execute the method.
        /// </summary>
        /// <returns>the execution result</returns>
        int Execute();
    }

    /// <summary>
    /// A source of values by instance.
    /// </summary>
    public interface IDataSource
    {
        /// <summary>
        /// Get the type of the values.
        /// </summary>
        EDataType ValueType { get; }

        /// <summary>
        /// Get the value of an instance.
        /// </summary>
        /// <param name="instanceID">the instance ID</param>
        /// <returns>the value</returns>
        string ValueOf(string instanceID);

        /// <summary>
        /// Tell whether the value is aggregated.
        /// </summary>
        /// <returns>true if the value is aggregated</returns>
        bool AggregatedValue();
    }

    /// <summary>
    /// A patch applied to models saved with an older engine version.
    /// </summary>
    public interface IPatch
    {
        /// <summary>
        /// Tell whether a model needs patching.
        /// </summary>
        /// <param name="modelEngineVersion">the engine version of the model</param>
        /// <param name="currentEngineVersion">the current engine version</param>
        /// <returns>true if the model needs patching</returns>
        bool NeedsPatching(string modelEngineVersion, string currentEngineVersion);

        /// <summary>
        /// Patch the document before it is loaded.
        /// </summary>
        /// <param name="document">the model document</param>
        void PreLoadPatch(XmlDocument document);

        /// <summary>
        /// Patch the model after it has been loaded.
        /// </summary>
        /// <param name="model">the model</param>
        void PostLoadPatch(CModel model);
    }

    /// <summary>
    /// A merge function for merging the new content of a file with the existing content based upon
    /// merge tags.
    /// </summary>
    /// <param name="file">the file properties</param>
    /// <param name="currentFileContent">the current content of the file</param>
    /// <param name="newFileContent">the new content of the file</param>
    /// <returns>the merged content</returns>
    public delegate string Merge(CFileProperties file, string currentFileContent, Dictionary<string, string> newFileContent);
}
