/*
 * Builds one incremental SQL Server script from a model's evolution history. Calls must go Start,
 * then Generate once per change, then End. Start resets the single output page named after the
 * model prefix and, unless ignoreLANNENEX is set, adds bookkeeping-table installation and model
 * registration. Each change is turned into T-SQL by a per-type helper and wrapped in a begin/end
 * block that, with bookkeeping on, runs and logs it only once. End appends view drop/create pairs
 * and then, with bookkeeping on, data inserts and updates. CSqlServerProperties holds the two
 * flags that shape this output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LANNENEX.Engine;
using LANNENEX.SQL;

namespace LANNENEX.Code.TSQL {
  /// <summary>
  /// Settings object for the generator. Only the two boolean flags are editable; name and version
  /// are read-only.
  /// </summary>
  public class CSqlServerProperties : CPropertyList {
    private bool _ignoreLANNENEX;
    /// <summary>
    /// On by default, so each change's XML is stored in the log row unless it is switched off.
    /// </summary>
    private bool _logXML = true;
    private string _name = "SQL code generator";
    private string _version = string.Empty;
    /// <summary>
    /// Takes the version from the executing assembly, which is the one containing this class.
    /// </summary>
    public CSqlServerProperties() {
      System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
      System.Reflection.AssemblyName assemblyName = assembly.GetName();
      _version = assemblyName.Version.ToString();
    }
    [Category("SQL code"), Description("When this flag is set (TRUE) the evolution XML snippet will be logged!")]
    public bool logXML {
      get { return _logXML; }
      set { _logXML = value; }
    }
    [Category("SQL code"), Description("When this flag is set (TRUE) SQL code without LANNENEX constraints and logging is generated!")]
    public bool ignoreLANNENEX {
      get { return _ignoreLANNENEX; }
      set { _ignoreLANNENEX = value; }
    }
    [DefaultValue("TSQL code generator"), ReadOnly(true), Description("Name of this code generator.")]
    public string name {
      get { return _name; }
    }
    [ReadOnly(true), Description("Version of TSQL code generator.")]
    public string version {
      get { return _version; }
    }
    /// <summary>
    /// Copies only the two flags; name and version keep this instance's values. source must be a
    /// CSqlServerProperties, since the as-cast yields null for any other type and the field read
    /// then throws.
    /// </summary>
    public override void CopySettings(CPropertyList source) {
      _ignoreLANNENEX = (source as CSqlServerProperties)._ignoreLANNENEX;
      _logXML = (source as CSqlServerProperties)._logXML;
    }
  }
  /// <summary>
  /// Holds one page and one shared CTSQL helper for the whole run; every snippet becomes an entry
  /// in the page's dictionary, keyed by a label.
  /// </summary>
  public class CSqlServerCodeGenerator : ICodeGenerator {
    /// <summary>
    /// Set by Start; every later Add indexes m_codePages with this same object, so Start must run
    /// first.
    /// </summary>
    private CFileProperties _pageProp;
    /// <summary>
    /// Created in Start from the before-snapshot and only read in GenerateData at End.
    /// </summary>
    private CSQLData _data;
    private CTSQL _sql = new CTSQL();
    private CSqlServerProperties m_properties = new CSqlServerProperties();
    private CGeneratedCode m_codePages = new CGeneratedCode();
    //ICodeGenerator impl
    public ELicenseMode LicenseMode {
      get { return ELicenseMode.NotApplicable; }
    }
    public string License {
      get { return string.Empty; }
      set { ; }
    }
    public ETypeOfCodeGenerator Type {
      get { return ETypeOfCodeGenerator.DATABASE; }
    }
    public string Description {
      get { return "Sql Server (TSQL) code generator"; }
    }
    public CPropertyList GeneratorProperties {
      get { return m_properties; }
      // The value must be a CSqlServerProperties; anything else leaves m_properties null.
      set { m_properties = (value as CSqlServerProperties); }
    }
    public CGeneratedCode GeneratedCode {
      get { return m_codePages; }
    }
    /// <summary>
    /// Puts each value on its own, followed by a line break, the first delimiter and a blank line.
    /// For values "A" and "B" the result is "A", delimiter, blank line, "B", delimiter, blank line.
    /// An empty dictionary gives an empty string.
    /// </summary>
    public string CodePageAsString(CFileProperties file, Dictionary<string, string> dictionary) {
      string ret = string.Empty;
      foreach (KeyValuePair<string, string> entry in dictionary) {
        ret += entry.Value + "\r\n" + file.Delimiter[0] + "\r\n\r\n";
      }
      return ret;
    }
    /// <summary>
    /// Emits insert blocks for every table first, then update blocks for every table, both in
    /// _data.Tables order. Nothing is emitted when ignoreLANNENEX is set.
    /// </summary>
    private void GenerateData() {
      if (!m_properties.ignoreLANNENEX) {
        _data.LoadModelData();
        foreach (CSQLDataTable table in _data.Tables) {
          m_codePages[_pageProp].Add("insert table " + table.MakeName(), table.GetInsertSQL());
        }
        foreach (CSQLDataTable table in _data.Tables) {
          m_codePages[_pageProp].Add("update table " + table.MakeName(), table.GetUpdateSQL());
        }
      }
    }
    /// <summary>
    /// Clears any earlier output, so the same instance can run again. It then creates the page and
    /// its empty dictionary, which every later Add relies on.
    /// </summary>
    public void Start(CModel modelBeforeSnapshot) {
      _pageProp = new CFileProperties(modelBeforeSnapshot.ModelInfo.Prefix + ".sql");
      _pageProp.Delimiter = new string[] { "GO -- 'end-of-command" };
      _pageProp.Type = ETypeOfCode.INCREMENTALSQL;
      _data = new CSQLData(_sql, modelBeforeSnapshot);
      m_codePages.Clear();
      m_codePages.Add(_pageProp, new Dictionary<string, string>());
      // Bookkeeping tables are emitted before the model row that references them; both are skipped
      // when ignoreLANNENEX is set.
      if (!m_properties.ignoreLANNENEX) {
        InstallLANNENEX(modelBeforeSnapshot);
      }
      if (!m_properties.ignoreLANNENEX) {
        SetupModel(modelBeforeSnapshot);
      }
    }
    /// <summary>
    /// This and each On* helper below builds its matching CSQL* object from the shared _sql and the
    /// model as it was before the change, and returns its GetSQL text.
    /// </summary>
    protected string OnNewEntity(CModel model, CNewEntity newEntity) {
      CSQLNewEntity table = new CSQLNewEntity(_sql, model, newEntity);
      return table.GetSQL();
    }
    protected string OnRenameEntity(CModel model, CRenameEntity renameEntity) {
      CSQLRenameEntity table = new CSQLRenameEntity(_sql, model, renameEntity);
      return table.GetSQL();
    }
    protected string OnDeleteEntity(CModel model, CDeleteEntity deleteEntity) {
      CSQLDeleteEntity table = new CSQLDeleteEntity(_sql, model, deleteEntity);
      return table.GetSQL();
    }
    protected string OnNewRelation(CModel model, CNewRelation newRelation) {
      CSQLNewRelation relation = new CSQLNewRelation(_sql, model, newRelation);
      return relation.GetSQL();
    }
    protected string OnRenameRelation(CModel model, CRenameRelation renameRelation) {
      CSQLRenameRelation relation = new CSQLRenameRelation(_sql, model, renameRelation);
      return relation.GetSQL();
    }
    protected string OnEditRelation(CModel model, CEditRelation editRelation) {
      CSQLEditRelation relation = new CSQLEditRelation(_sql, model, editRelation);
      return relation.GetSQL();
    }
    protected string OnDeleteRelation(CModel model, CDeleteRelation deleteRelation) {
      CSQLDeleteRelation relation = new CSQLDeleteRelation(_sql, model, deleteRelation);
      return relation.GetSQL();
    }
    protected string OnNewAttribute(CModel model, CNewAttribute newAttribute) {
      CSQLNewAttribute attribute = new CSQLNewAttribute(_sql, model, newAttribute);
      return attribute.GetSQL();
    }
    protected string OnRenameAttribute(CModel model, CRenameAttribute renameAttribute) {
      CSQLRenameAttribute attribute = new CSQLRenameAttribute(_sql, model, renameAttribute);
      return attribute.GetSQL();
    }
    protected string OnEditAttribute(CModel model, CEditAttribute editAttribute) {
      CSQLEditAttribute attribute = new CSQLEditAttribute(_sql, model, editAttribute);
      return attribute.GetSQL();
    }
    protected string OnDeleteAttribute(CModel model, CDeleteAttribute deleteAttribute) {
      CSQLDeleteAttribute attribute = new CSQLDeleteAttribute(_sql, model, deleteAttribute);
      return attribute.GetSQL();
    }
    protected string OnNewSpecialization(CModel model, CNewSpecialization newSpecialization) {
      CSQLNewSpecialization specialization = new CSQLNewSpecialization(_sql, model, newSpecialization);
      return specialization.GetSQL();
    }
    protected string OnDeleteSpecialization(CModel model, CDeleteSpecialization deleteSpecialization) {
      CSQLDeleteSpecialization specialization = new CSQLDeleteSpecialization(_sql, model, deleteSpecialization);
      return specialization.GetSQL();
    }
    protected string OnRelease(CModel model, CRelease release) {
      if (!m_properties.ignoreLANNENEX) {
        CSQLRelease table = new CSQLRelease(_sql, model, release);
        return table.GetSQL();
      }
      else {
        return "/* Release " + model.Version.ToString() + " */\r\nselect 1";
      }
    }
    protected string OnNewIndex(CModel model, CNewIndex newIndex) {
      CSQLNewIndex index = new CSQLNewIndex(_sql, model, newIndex);
      return index.GetSQL();
    }
    protected string OnDeleteIndex(CModel model, CDeleteIndex deleteIndex) {
      CSQLDeleteIndex index = new CSQLDeleteIndex(_sql, model, deleteIndex);
      return index.GetSQL();
    }
    public void Generate(CModel modelBeforeChange, CEvolution change) {
      GenerateSQL(modelBeforeChange, change);
    }
    /// <summary>
    /// Dispatch is by the runtime type's simple name. Any type not listed, including
    /// CDeleteInstance and CSnapshot, only prints an "ignored" message. Instance changes and
    /// CNoOperation also produce print statements only.
    /// </summary>
    public void GenerateSQL(CModel modelBeforeChange, CEvolution change) {
      string sqlSnippet = string.Empty;
      string logCode = string.Empty;

      switch (change.GetType().Name) {
        case "CNewEntity":
          sqlSnippet = OnNewEntity(modelBeforeChange, change as CNewEntity);
          break;
        case "CRenameEntity":
          sqlSnippet = OnRenameEntity(modelBeforeChange, change as CRenameEntity);
          break;
        case "CDeleteEntity":
          sqlSnippet = OnDeleteEntity(modelBeforeChange, change as CDeleteEntity);
          break;
        case "CNewRelation":
          sqlSnippet = OnNewRelation(modelBeforeChange, change as CNewRelation);
          break;
        case "CRenameRelation":
          sqlSnippet = OnRenameRelation(modelBeforeChange, change as CRenameRelation);
          break;
        case "CEditRelation":
          sqlSnippet = OnEditRelation(modelBeforeChange, change as CEditRelation);
          break;
        case "CDeleteRelation":
          sqlSnippet = OnDeleteRelation(modelBeforeChange, change as CDeleteRelation);
          break;
        case "CNewAttribute":
          sqlSnippet = OnNewAttribute(modelBeforeChange, change as CNewAttribute);
          break;
        case "CRenameAttribute":
          sqlSnippet = OnRenameAttribute(modelBeforeChange, change as CRenameAttribute);
          break;
        case "CEditAttribute":
          sqlSnippet = OnEditAttribute(modelBeforeChange, change as CEditAttribute);
          break;
        case "CDeleteAttribute":
          sqlSnippet = OnDeleteAttribute(modelBeforeChange, change as CDeleteAttribute);
          break;
        case "CNewSpecialization":
          sqlSnippet = OnNewSpecialization(modelBeforeChange, change as CNewSpecialization);
          break;
        case "CDeleteSpecialization":
          sqlSnippet = OnDeleteSpecialization(modelBeforeChange, change as CDeleteSpecialization);
          break;
        case "CRelease":
          sqlSnippet = OnRelease(modelBeforeChange, change as CRelease);
          break;
        case "CNewIndex":
          sqlSnippet = OnNewIndex(modelBeforeChange, change as CNewIndex);
          break;
        case "CDeleteIndex":
          sqlSnippet = OnDeleteIndex(modelBeforeChange, change as CDeleteIndex);
          break;
        case "CNewInstance":
          sqlSnippet = "print 'New instance operation enqueued!'";
          break;
        case "CEditInstance":
          sqlSnippet = "print 'Edit instance data operation enqueued!'";
          break;
        case "CNoOperation":
          sqlSnippet = "print 'No operation!'\r\n";
          break;
        case "CDeleteInstance":
        case "CSnapshot":
        default:
          sqlSnippet += "print 'Change " + change.GetType().Name + " ignored!'";
          break;
      }

      // Splitting on CRLF and dropping empty entries removes blank lines, so each remaining line
      // can be indented inside the block below.
      string[] sqlCommands = sqlSnippet.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

      if (!m_properties.ignoreLANNENEX) {
        // The change runs only when its sequence number equals the model's next expected one from
        // v_lannenex_nextSN, so rerunning the script skips changes already logged. Example: with
        // logged numbers 1..4 the view yields 5, so only change 5 executes.
        logCode = "if exists(select * from [v_lannenex_nextSN] where [prefix]=N'" + EscapeLiteral(modelBeforeChange.ModelInfo.Prefix) + "' " +
          "and [guid]=N'" + EscapeLiteral(modelBeforeChange.ModelInfo.Guid) + "' and [SN]=" + change.SequenceNumber.ToString() + ")\r\n" +
          "begin\r\n" +
          "  insert into [t_lannenex_u_log]([c_r_model],[c_u_sequenceNumber],[c_u_timeStamp],[c_u_xml]) " +
          "select [c_id]," + change.SequenceNumber.ToString() + ",getdate()," +
          (m_properties.logXML ? "N'" + change.Xml.Replace("'", "''") + "'" : "null") +
          " from [t_lannenex_u_model] where [c_u_guid]=N'" + EscapeLiteral(modelBeforeChange.ModelInfo.Guid) + "'\r\n";
      } else {
        // Without bookkeeping there is no guard, so the block runs every time the script runs.
        logCode = "begin\r\n";
      }

      foreach (string cmd in sqlCommands) {
        logCode = logCode + "  " + cmd + "\r\n";
      }
      // The log insert and the change's commands share one block, so with bookkeeping on both run
      // or both are skipped.
      logCode += "end";

      // The key is the sequence number. Add on the Dictionary created in Start throws if the same
      // number arrives twice.
      m_codePages[_pageProp].Add(change.SequenceNumber.ToString(), logCode);
    }
    /// <summary>
    /// Views are emitted before data, both based on the model as it is after all changes.
    /// </summary>
    public void End(CModel modelAfterSnapshot) {
      GenerateViews(modelAfterSnapshot);
      GenerateData();
    }
    /// <summary>
    /// Doubles single quotes so the value can sit inside N'...'. For example, a'b becomes a''b. A
    /// null value stays null, and concatenating it then yields an empty literal N''.
    /// </summary>
    private static string EscapeLiteral(string value) {
      return value == null ? null : value.Replace("'", "''");
    }
    private void GenerateViews(CModel model) {
      // GetRange hands the sorter a copy, so the model's own view list keeps its order. Views are
      // emitted in the order the sorter returns.
      List<CView> views = CViewSorter.SortByDependency(model.Publish.Views.GetRange(0, model.Publish.Views.Count));
      foreach (CView view in views) {
        CSQLView table = new CSQLView(_sql, model, view);
        // Each view gets a drop entry followed by a create entry. The keys include the view name,
        // so two views with the same name would make Add throw.
        m_codePages[_pageProp].Add("drop view " + view.Name, _sql.DropView(table));
        m_codePages[_pageProp].Add("create view " + view.Name, _sql.CreateView(table));
      }
    }
    private void SetupModel(CModel model) {
      // Registers the model once, keyed on prefix and guid, with version and version sequence
      // number starting at 0; it relies on t_lannenex_u_model existing, so it is added after
      // installLANNENEX.
      string c = "if not exists(select * from [t_lannenex_u_model] where [c_u_prefix]=N'" + EscapeLiteral(model.ModelInfo.Prefix) + "' and [c_u_guid]=N'" + EscapeLiteral(model.ModelInfo.Guid) + "') " +
        "insert into [t_lannenex_u_model] ([c_u_name],[c_u_prefix],[c_u_guid],[c_u_version],[c_u_versionSequenceNumber]) " +
        "values (N'" + EscapeLiteral(model.ModelInfo.Name) + "',N'" + EscapeLiteral(model.ModelInfo.Prefix) + "',N'" + EscapeLiteral(model.ModelInfo.Guid) + "',0,0)";
      m_codePages[_pageProp].Add("setupModel", c);
    }
    /// <summary>
    /// Emits a single batch that can be re-run. Every object is created only if sysobjects lacks
    /// it: xtype U for tables, FN for the function, V for views.
    /// </summary>
    private void InstallLANNENEX(CModel model) {
      string c = "if not exists(select * from sysobjects where name=N't_lannenex_u_model' and xtype='U')\r\n";
      c = c + "begin\r\n";
      c = c + "  create table [t_lannenex_u_model]\r\n";
      c = c + "  (\r\n";
      c = c + "    [c_id] int identity(1,1) primary key clustered not null,\r\n";
      c = c + "    [c_u_name] nvarchar(50),\r\n";
      c = c + "    [c_u_prefix] nvarchar(10),\r\n";
      c = c + "    [c_u_guid] nvarchar(50),\r\n";
      c = c + "    [c_u_version] int not null,\r\n";
      c = c + "    [c_u_versionSequenceNumber] int not null\r\n";
      c = c + "  )\r\n";
      c = c + "  alter table [t_lannenex_u_model] add\r\n";
      // Guid, prefix and name must each be unique across models. SetupModel and the nextSN guard
      // look models up by prefix and guid.
      c = c + "    constraint [ix_lannenex_u_model_u_guid] unique nonclustered ([c_u_guid]),\r\n";
      c = c + "    constraint [ix_lannenex_u_model_u_prefix] unique nonclustered ([c_u_prefix]),\r\n";
      c = c + "    constraint [ix_lannenex_u_model_u_name] unique nonclustered ([c_u_name])\r\n";
      c = c + "end\r\n";
      c = c + "if not exists(select * from sysobjects where name=N't_lannenex_u_log' and xtype='U')\r\n";
      c = c + "begin\r\n";
      c = c + "  create table [t_lannenex_u_log]\r\n";
      c = c + "  (\r\n";
      c = c + "    [c_id] int identity(1,1) primary key clustered not null,\r\n";
      c = c + "    [c_r_model] int not null,\r\n";
      c = c + "    [c_u_sequenceNumber] int not null,\r\n";
      c = c + "    [c_u_timeStamp] datetime not null,\r\n";
      c = c + "    [c_u_xml] ntext null\r\n";
      c = c + "  )\r\n";
      c = c + "  alter table [t_lannenex_u_log] add\r\n";
      c = c + "    constraint [fk_lannenex_u_log_r_model] foreign key ( [c_r_model] ) references [t_lannenex_u_model] ( [c_id] ),\r\n";
      // A model can log a given sequence number only once. A second insert for the same pair fails
      // on this constraint.
      c = c + "    constraint [ix_lannenex_u_log_i_modelSN] unique nonclustered ([c_r_model],[c_u_sequenceNumber])\r\n";
      c = c + "end\r\n";
      c = c + "if not exists(select * from sysobjects where name=N't_lannenex_u_object' and xtype='U')\r\n";
      c = c + "begin\r\n";
      c = c + "  create table [t_lannenex_u_object]\r\n";
      c = c + "  (\r\n";
      c = c + "    [c_id] int identity(1,1) primary key clustered not null,\r\n";
      c = c + "    [c_u_tableName] nvarchar(50) not null,\r\n";
      c = c + "    [c_u_lannenexID] nvarchar(50) not null,\r\n";
      c = c + "    [c_u_dbID] int not null,\r\n";
      c = c + "    [c_u_state] nvarchar(1) not null\r\n";
      c = c + "  )\r\n";
      c = c + "  alter table [t_lannenex_u_object] add\r\n";
      // A table name pairs with each external id and each database id at most once.
      // f_lannenex_u_dbID depends on the first pair to find one row.
      c = c + "    constraint [ix_lannenex_u_object_u_tableNameriseID] unique nonclustered ([c_u_tableName],[c_u_lannenexID]),\r\n";
      c = c + "    constraint [ix_lannenex_u_object_u_tableNamedbID] unique nonclustered ([c_u_tableName],[c_u_dbID])\r\n";
      c = c + "end\r\n";
      // Adds c_u_state to a t_lannenex_u_object table that exists without that column; a fresh table
      // already has it from the create above.
      c = c + "if not exists(select sc.id from syscolumns sc join sysobjects so on (so.id =sc.id and so.xtype ='U' and so.name='t_lannenex_u_object') " +
        "where sc.name='c_u_state')\r\n";
      c = c + "  alter table [t_lannenex_u_object] add [c_u_state] nvarchar(1) null\r\n";
      c = c + "if not exists(select * from sysobjects where name = 'f_lannenex_u_dbID' and xtype='FN')\r\n";
      // CREATE FUNCTION must be the first statement in its batch, so it is wrapped in execute to
      // sit behind the if. It returns null when no row matches, since @v_dbID is never assigned.
      c = c + "  execute(N'create function f_lannenex_u_dbID (@p_tableName nvarchar(50), @p_lannenexID nvarchar(50)) returns int\r\n";
      c = c + "    as\r\n";
      c = c + "    begin\r\n";
      c = c + "      declare @v_dbID int\r\n";
      c = c + "      select @v_dbID = c_u_dbID from t_lannenex_u_object where c_u_tableName = @p_tableName and c_u_lannenexID = @p_lannenexID\r\n";
      c = c + "      return @v_dbID\r\n";
      c = c + "    end')\r\n";
      // v_lannenex_nextSNinner must exist before v_lannenex_nextSN, which selects from it, so this order
      // matters.
      c = c + "if not exists(select * from sysobjects where name=N'v_lannenex_nextSNinner' and xtype='V')\r\n";
      // Gives one row per model that has log rows: the highest logged sequence number plus one.
      c = c + "  execute(N'create view [v_lannenex_nextSNinner] ([SN],[c_r_model]) as\r\n";
      c = c + "    select max([c_u_sequenceNumber])+1,[c_r_model]\r\n";
      c = c + "    from [t_lannenex_u_log]\r\n";
      c = c + "    group by [c_r_model]')\r\n";
      c = c + "if not exists(select * from sysobjects where name=N'v_lannenex_nextSN' and xtype='V')\r\n";
      c = c + "  execute(N'create view [v_lannenex_nextSN] ([SN],[prefix],[guid]) as\r\n";
      // The left join keeps models without log rows, and isnull makes their next number 1. A newly
      // registered model therefore accepts change 1 first.
      c = c + "    select isnull([l].[SN],1),[m].[c_u_prefix],[m].[c_u_guid]\r\n";
      c = c + "    from [t_lannenex_u_model] [m]\r\n";
      c = c + "    left outer join [v_lannenex_nextSNinner] [l] on ([l].[c_r_model]=[m].[c_id])')";
      // Added before setupModel in Start, because the model insert needs t_lannenex_u_model to
      // exist.
      m_codePages[_pageProp].Add("installLANNENEX", c);
    }
  }
}
