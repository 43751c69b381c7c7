/*
 * Generates one incremental PostgreSQL script for a model's evolution. Start opens a page holding
 * a column-type helper function and the head of a plpgsql function. Generate appends one guarded
 * block per change, and End adds view re-creation, model data and the closing lines that run and
 * then drop both functions. Each change type becomes SQL through a matching CSQL* class built
 * around the shared PostgresSqlGenerator. All text goes into one dictionary page whose fragments
 * CodePageAsString joins in enumeration order, so Start must run before Generate and End.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANNENEX.Engine;
using LANNENEX.SQL;

namespace LANNENEX.Code.Postgres
{
  public class CPostgreSQLCodeGenerator : ICodeGenerator
  {
    /// <summary>
    /// Holds the settings read while generating (schema name, ignoreLANNENEX and logXML); it is
    /// replaced through GeneratorProperties.
    /// </summary>
    private CPostgreSQLProperties m_properties = new CPostgreSQLProperties();
    
    /// <summary>
    /// Output pages: the single file entry created in Start, mapped to its named SQL fragments.
    /// </summary>
    private CGeneratedCode m_codePages = new CGeneratedCode();
    
    /// <summary>
    /// _pageProp, _sql and _data are created in Start; Generate and End rely on them, so Start must
    /// come first.
    /// </summary>
    private CFileProperties _pageProp;

    private PostgresSqlGenerator _sql;

    private CSQLData _data;

    public ELicenseMode LicenseMode
    {
      get { return ELicenseMode.NotApplicable; }
    }

    public string License
    {
      get { return string.Empty; }
      // Any value assigned is discarded; the getter always returns an empty string.
      set { }
    }
    
    public ETypeOfCodeGenerator Type { get { return ETypeOfCodeGenerator.DATABASE; } }

    public string Description
    {
      get { return "PostgreSQL code generator"; }
    }
    
    public CPropertyList GeneratorProperties
    {
      get
      {
        return m_properties;
      }
      set
      {
        m_properties = value as CPostgreSQLProperties;
      }
    }
    
    public CGeneratedCode GeneratedCode
    {
      get { return m_codePages; }
    }

    /// <summary>
    /// Joins every fragment of the given dictionary in its enumeration order, each followed by
    /// CRLF; the file argument is not used. An empty fragment, such as the 'drop views' entry when
    /// the model has no views, becomes a blank line.
    /// </summary>
    public string CodePageAsString( CFileProperties file, Dictionary<string, string> dictionary )
    {
      string codePage = string.Empty;
      foreach ( KeyValuePair<string, string> page in dictionary )
        codePage += page.Value + "\r\n";
      return codePage;
    }

    /// <summary>
    /// Resets the output and writes the script's opening. The file is named after the model prefix,
    /// so prefix shop gives shop.sql. Calling Start again discards the pages of a previous run.
    /// </summary>
    public void Start( CModel modelBeforeSnapshot )
    {
      _sql = new PostgresSqlGenerator( m_properties );
      _pageProp = new CFileProperties( modelBeforeSnapshot.ModelInfo.Prefix + ".sql" );
      _pageProp.Type = ETypeOfCode.INCREMENTALSQL;
      // The data collector is built from the model before any change; End later calls
      // LoadModelData on it.
      _data = new CSQLData( _sql, modelBeforeSnapshot );
      m_codePages.Clear();
      m_codePages.Add( _pageProp, new Dictionary<string, string>() );
      BeginCode( modelBeforeSnapshot );
      // The views are dropped before the change steps, which may alter the columns they read;
      // End fills this page and creates them again after the steps.
      m_codePages[_pageProp].Add( "drop views", string.Empty );
    }
    
    /// <summary>
    /// Each On* method wraps one change in its CSQL* class, together with the shared _sql generator
    /// and the model before the change, and returns that class's SQL text.
    /// </summary>
    protected string OnNewEntity( CModel model, CNewEntity newEntity )
    {
      CSQLNewEntity tbl = new CSQLNewEntity( _sql, model, newEntity );
      return tbl.GetSQL();
    }

    protected string OnRenameEntity( CModel model, CRenameEntity renameEntity )
    {
      CSQLRenameEntity tbl = new CSQLRenameEntity( _sql, model, renameEntity );
      return tbl.GetSQL();
    }

    protected string OnDeleteEntity( CModel model, CDeleteEntity deleteEntity )
    {
      CSQLDeleteEntity tbl = new CSQLDeleteEntity( _sql, model, deleteEntity );
      return tbl.GetSQL();
    }

    protected string OnNewRelation( CModel model, CNewRelation newRelation )
    {
      CSQLNewRelation rel = new CSQLNewRelation(_sql,  model, newRelation );
      return rel.GetSQL();
    }

    protected string OnRenameRelation( CModel model, CRenameRelation renameRelation )
    {
      CSQLRenameRelation rel = new CSQLRenameRelation(_sql,  model, renameRelation );
      return rel.GetSQL();
    }

    protected string OnEditRelation( CModel model, CEditRelation editRelation )
    {
      CSQLEditRelation rel = new CSQLEditRelation( _sql, model, editRelation );
      return rel.GetSQL();
    }

    protected string OnDeleteRelation( CModel model, CDeleteRelation deleteRelation )
    {
      CSQLDeleteRelation rel = new CSQLDeleteRelation( _sql, model, deleteRelation );
      return rel.GetSQL();
    }

    protected string OnNewAttribute( CModel model, CNewAttribute newAttribute )
    {
      CSQLNewAttribute att  = new CSQLNewAttribute( _sql, model, newAttribute );
      return att.GetSQL();
    }

    protected string OnRenameAttribute( CModel model, CRenameAttribute renameAttribute )
    {
      CSQLRenameAttribute att  = new CSQLRenameAttribute( _sql, model, renameAttribute );
      return att.GetSQL();
    }

    protected string OnEditAttribute( CModel model, CEditAttribute editAttribute )
    {
      CSQLEditAttribute att = new CSQLEditAttribute( _sql, model, editAttribute );
      return att.GetSQL();
    }

    protected string OnDeleteAttribute( CModel model, CDeleteAttribute deleteAttribute )
    {
      CSQLDeleteAttribute att = new CSQLDeleteAttribute( _sql, model, deleteAttribute );
      return att.GetSQL();
    }
    
    protected string OnNewSpecialization( CModel model, CNewSpecialization newSpecialization )
    {
      CSQLNewSpecialization spc = new CSQLNewSpecialization( _sql, model, newSpecialization );
      return spc.GetSQL();
    }   
    
    protected string OnDeleteSpecialization( CModel model, CDeleteSpecialization deleteSpecialization )
    {
      CSQLDeleteSpecialization spc = new CSQLDeleteSpecialization( _sql, model, deleteSpecialization );
      return spc.GetSQL();
    }
    
    /// <summary>
    /// Marks a release in the model table. With version 3 and release sequence number 40, the row
    /// for this prefix and guid gets c_u_version=4 and c_u_versionSequenceNumber=40; the model
    /// passed is the one before the change, hence Version + 1. With ignoreLANNENEX set, only an SQL
    /// comment naming the current version is emitted.
    /// </summary>
    protected string OnRelease( CModel model, CRelease release )
    {
      if ( !m_properties.ignoreLANNENEX )
        return "update \"" + m_properties.schema + "\".\"t_lannenex_u_model\" set \"c_u_version\"=" + (model.Version + 1).ToString() +
          ",\"c_u_versionSequenceNumber\"=" + release.SequenceNumber.ToString() + " where \"c_u_prefix\"='" + model.ModelInfo.Prefix + "' and " +
          "\"c_u_guid\"='" + model.ModelInfo.Guid + "';\r\n";
      return "/* Release " + model.Version.ToString() + " */";
    }    
    
    protected string OnNewIndex( CModel model, CNewIndex newIndex ) 
    {
      CSQLNewIndex idx = new CSQLNewIndex( _sql, model, newIndex );
      return idx.GetSQL();
    }

    protected string OnDeleteIndex( CModel model, CDeleteIndex deleteIndex )
    {
      CSQLDeleteIndex idx = new CSQLDeleteIndex( _sql, model, deleteIndex );
      return idx.GetSQL();
    }

    /// <summary>
    /// Each call appends its fragment after those already on the page, so the script runs the steps
    /// in call order.
    /// </summary>
    public void Generate( CModel modelBeforeChange, CEvolution change )
    {    
      GenerateSQL( modelBeforeChange, change );
    }
    
    /// <summary>
    /// Builds one step from the change's SQL and a header comment with its sequence number. Unless
    /// ignoreLANNENEX is set, it also adds a guard that skips the step when t_lannenex_u_log
    /// already holds that sequence number for the model, so running the script again applies only
    /// new steps.
    /// </summary>
    public void GenerateSQL( CModel modelBeforeChange, CEvolution change )
    {
      string sql = string.Empty;
      string header = "  -- #" + change.SequenceNumber + " " + change.ToString() + "\r\n";
      // Dispatch is by exact type name, so a subclass of a listed change type falls to the default
      // branch and yields only an SQL comment.
      switch ( change.GetType().Name )
      {
        case "CNewEntity":
          sql += OnNewEntity( modelBeforeChange, change as CNewEntity );
          break;

        case "CRenameEntity":
          sql += OnRenameEntity( modelBeforeChange, change as CRenameEntity );
          break;

        case "CDeleteEntity":
          sql += OnDeleteEntity( modelBeforeChange, change as CDeleteEntity );
          break;
          
        case "CNewRelation":
          sql += OnNewRelation( modelBeforeChange, change as CNewRelation );
          break;

        case "CRenameRelation":
          sql += OnRenameRelation( modelBeforeChange, change as CRenameRelation );
          break;

        case "CEditRelation":
          sql += OnEditRelation( modelBeforeChange, change as CEditRelation );
          break;

        case "CDeleteRelation":
          sql += OnDeleteRelation( modelBeforeChange, change as CDeleteRelation );
          break;

        case "CNewAttribute":
          sql += OnNewAttribute( modelBeforeChange, change as CNewAttribute );
          break;

        case "CRenameAttribute":
          sql += OnRenameAttribute( modelBeforeChange, change as CRenameAttribute );
          break;

        case "CEditAttribute":
          sql += OnEditAttribute( modelBeforeChange, change as CEditAttribute );
          break;

        case "CDeleteAttribute":
          sql += OnDeleteAttribute( modelBeforeChange, change as CDeleteAttribute );
          break;
          
        case "CNewSpecialization":
          sql += OnNewSpecialization( modelBeforeChange, change as CNewSpecialization );
          break;

        case "CDeleteSpecialization":
          sql += OnDeleteSpecialization( modelBeforeChange, change as CDeleteSpecialization );
          break;

        case "CRelease":
          sql += OnRelease( modelBeforeChange, change as CRelease );
          break;

        case "CNewIndex":
          sql += OnNewIndex( modelBeforeChange, change as CNewIndex );
          break;

        case "CDeleteIndex":
          sql += OnDeleteIndex( modelBeforeChange, change as CDeleteIndex );
          break;
          
        // Instance changes emit only a comment in the step; no SQL is produced for them here.
        case "CNewInstance":
          sql += "/* New instance operation enqueued! */";
          break;
          
        case "CEditInstance":
          sql += "/* Edit instance data operation enqueued! */";
          break;
          
        // Snapshot and DeleteInstance
        case "CDeleteInstance":
        // Snapshots and instance deletions give an empty body, but they still get the header and,
        // when enabled, the log insert.
        case "CSnapshot":
          break;
        
        default:
          sql += "/*" + change.GetType().Name + " ignored by code generator!*/";
          break;
      }
      
      if ( !m_properties.ignoreLANNENEX )
      {
        // v_model_id is the variable declared in BeginCode. It exists only when ignoreLANNENEX is
        // off, which is the same condition as this block.
        header += "  if not exists(select * from \"" + m_properties.schema + "\".\"t_lannenex_u_log\" where \"c_r_model\"=v_model_id and \"c_u_sequenceNumber\"=" + change.SequenceNumber.ToString() + ") then\r\n";
        // With logXML on, the change's XML is stored as a literal with each single quote doubled,
        // so a'b becomes 'a''b'; otherwise c_u_xml is null.
        header += "    insert into \"" + m_properties.schema + "\".\"t_lannenex_u_log\" (\"c_r_model\",\"c_u_sequenceNumber\",\"c_u_timeStamp\",\"c_u_xml\") values (v_model_id," + 
          change.SequenceNumber.ToString() + ",now()," + (m_properties.logXML ? "'" + change.Xml.Replace("'", "''") + "'" : "null") + ");\r\n";
      }
      // The body is indented one level deeper when it sits inside the if block. For sequence 7
      // with logging on, the result is the '-- #7' line, the if, the log insert, the body at four
      // spaces, then 'end if;'.
      sql = header + PadLines( sql, m_properties.ignoreLANNENEX ? "  " : "    " );
      if ( !m_properties.ignoreLANNENEX )
        sql += "  end if;\r\n";
      
      // The key is the sequence number, so two changes with the same number make Add throw.
      m_codePages[_pageProp].Add( change.SequenceNumber.ToString(), sql );
    }

    /// <summary>
    /// Order matters: views are created after all steps, data fragments follow the views, and
    /// EndCode closes the function last.
    /// </summary>
    public void End( CModel modelAfterSnapshot )
    {
      GenerateViews( modelAfterSnapshot );
      GenerateData();
      EndCode( modelAfterSnapshot );
    }

    private void GenerateViews( CModel model )
    {
      // GetRange hands the sorter a copy of the published views rather than the model's own list.
      List<CView> views = CViewSorter.SortByDependency( model.Publish.Views.GetRange( 0, model.Publish.Views.Count ) );
      foreach ( CView view in views )
      {
        CSQLView v = new CSQLView( _sql, model, view );
        // Each view is dropped on the page before the change steps, a dependent view before the
        // views it reads, and created again here, so the page keys must stay distinct per view
        // name. The dictionary Add throws on a duplicate key.
        m_codePages[_pageProp]["drop views"] = PadLines( _sql.DropView( v ), "  " ) + m_codePages[_pageProp]["drop views"];
        m_codePages[_pageProp].Add( "create view " + view.Name, PadLines( _sql.CreateView( v ), "  " ) );
      }
    }

    /// <summary>
    /// Runs only with LANNENEX on. Every table's insert fragment is added before any update
    /// fragment, so updates run once all inserts are done. Keys carry the name from MakeName, so a
    /// repeated name makes Add throw.
    /// </summary>
    private void GenerateData()
    {
      if ( !m_properties.ignoreLANNENEX )
      {
        _data.LoadModelData();

        foreach ( CSQLDataTable dataTable in _data.Tables )
          m_codePages[_pageProp].Add( "insert table " + dataTable.MakeName(), PadLines( dataTable.GetInsertSQL(), "  " ) );
        foreach ( CSQLDataTable dataTable in _data.Tables )
          m_codePages[_pageProp].Add( "update table " + dataTable.MakeName(), PadLines( dataTable.GetUpdateSQL(), "  " ) );
      }
    }

    /// <summary>
    /// Writes the opening fragment: the helper function, then the head of
    /// f_lannenex_&lt;prefix&gt;(), whose body the step, view and data pages fill. Both function
    /// names include the schema and the model prefix, so separate models get separate functions.
    /// </summary>
    private void BeginCode( CModel model )
    {
      string sql = string.Empty;

      // Helper arguments are the schema, table and column names, the target type name, and its
      // type modifier in the form pg_attribute.atttypmod stores it.
      sql += "create or replace function \"" + m_properties.schema + "\".\"f_lannenex_" + model.ModelInfo.Prefix + "_altercolumn_helper\"" + 
        " (tabns text, tabname text, colname text, newcoltype text, atttypmod int) returns bool as $$\r\n";
      sql += "declare\r\n";
      sql += "  v_attnum int;\r\n";
      sql += "  v_atttypmod int;\r\n";
      sql += "  v_typname text;\r\n";
      sql += "  v_query text;\r\n";
      sql += "  v_newcolname text;\r\n";
      sql += "  v_newcoltype text;\r\n";
      sql += "begin\r\n";
      // Reads the column's number, current type modifier and type name by joining the table's row
      // type to its attributes.
      sql += "  select a.attnum, a.atttypmod, d.typname into v_attnum, v_atttypmod, v_typname from pg_catalog.pg_type t join pg_catalog.pg_namespace n on (n.oid = t.typnamespace) " +
        "join pg_catalog.pg_attribute a on (a.attstattarget = -1 and t.typrelid = a.attrelid) join pg_catalog.pg_type d on (d.oid=a.atttypid) where n.nspname=tabns and t.typname=tabname and a.attname=colname;\r\n";
      // Name for the preserved old column, e.g. column price with attnum 3 becomes d3price.
      sql += "  v_newcolname := 'd' || v_attnum || colname;\r\n";
      // varchar stores its length + 4 in atttypmod, so varchar(50) arrives as 54 and is turned
      // back into varchar(50).
      sql += "  if newcoltype = 'varchar' then v_newcoltype := 'varchar(' || (atttypmod-4) || ')';\r\n";
      // For numeric, it packs the precision and the scale as ((precision << 16) | scale) + 4.
      sql += "  elsif newcoltype = 'numeric' and atttypmod > 0 then v_newcoltype := 'numeric(' || ((atttypmod-4) >> 16) || ',' || ((atttypmod-4) & 65535) || ')';\r\n";
      // For numeric(10,2), atttypmod is (10 << 16 | 2) + 4 = 655366, which the previous line turns
      // back into numeric(10,2). Other types use the type name alone.
      sql += "  else v_newcoltype := newcoltype; end if;\r\n";
      // A type change or a smaller modifier (narrowing) renames the old column and adds a fresh
      // column with the target type. The values are then copied with a cast, so the old data stays
      // in the renamed column.
      sql += "  if v_typname <> newcoltype or v_atttypmod > atttypmod then\r\n";
      sql += "    execute 'alter table \"' || tabns || '\".\"' || tabname || '\" rename column \"' || colname || '\" to \"' || v_newcolname || '\"';\r\n";
      sql += "    execute 'alter table \"' || tabns || '\".\"' || tabname || '\" add column \"' || colname || '\" ' || v_newcoltype;\r\n";
      sql += "    execute 'update \"' || tabns || '\".\"' || tabname || '\" set \"' || colname || '\" = cast(\"' || v_newcolname || '\" as ' || v_newcoltype || ')';\r\n";
      // Widening only, e.g. varchar(20) to varchar(50), changes the type in place; an equal type
      // and modifier does nothing.
      sql += "  elsif v_atttypmod < atttypmod then\r\n";
      sql += "    execute 'alter table \"' || tabns || '\".\"' || tabname || '\" alter column \"' || colname || '\" type ' || v_newcoltype;\r\n";
      sql += "  end if;\r\n";
      sql += "  return '1';\r\n";
      // A data_exception, such as a value that does not fit the cast, rolls back this block's
      // statements and returns false instead of aborting the script.
      sql += "  exception\r\n";
      sql += "    when data_exception then return '0';\r\n";
      sql += "end;\r\n";
      sql += "$$ language plpgsql;\r\n";
      
      sql += "create or replace function \"" + m_properties.schema + "\".\"f_lannenex_" + model.ModelInfo.Prefix + "\"() returns integer as $$\r\n";
      // v_model_id is declared only when the model and log tables are in use.
      if ( !m_properties.ignoreLANNENEX )
      {
        sql += "declare\r\n";
        sql += "  v_model_id int;\r\n";
      }
      sql += "begin\r\n";
      
      if ( !m_properties.ignoreLANNENEX )
      {
        sql += "  -- Setup LANNENEX\r\n";
        // Each bookkeeping table is created only when pg_tables shows it missing in the schema, so
        // the script can run against a database that already has them.
        sql += "  if not exists(select * from pg_catalog.pg_tables where schemaname='" + m_properties.schema + "' and tablename='t_lannenex_u_model') then\r\n";
        sql += "    create table \"" + m_properties.schema + "\".\"t_lannenex_u_model\"\r\n";
        sql += "    (\r\n";
        sql += "      \"c_id\" bigserial not null,\r\n";
        sql += "      constraint \"pk_lannenex_u_model_id\" primary key (\"c_id\"),\r\n";
        sql += "      \"c_u_name\" varchar(50),\r\n";
        sql += "      \"c_u_prefix\" varchar(10),\r\n";
        sql += "      \"c_u_guid\" varchar(50),\r\n";
        sql += "      \"c_u_version\" int not null,\r\n";
        sql += "      \"c_u_versionSequenceNumber\" int not null\r\n";
        sql += "    );\r\n";
        sql += "    alter table \"" + m_properties.schema + "\".\"t_lannenex_u_model\" add constraint \"ix_lannenex_u_model_u_guid unique\" unique (\"c_u_guid\");\r\n";
        sql += "    alter table \"" + m_properties.schema + "\".\"t_lannenex_u_model\" add constraint \"ix_lannenex_u_model_u_prefix\" unique (\"c_u_prefix\");\r\n";
        sql += "    alter table \"" + m_properties.schema + "\".\"t_lannenex_u_model\" add constraint \"ix_lannenex_u_model_u_name\" unique (\"c_u_name\");\r\n";
        sql += "  end if;\r\n";

        sql += "  if not exists(select * from pg_catalog.pg_tables where schemaname='" + m_properties.schema + "' and tablename='t_lannenex_u_log') then\r\n";
        sql += "    create table \"" + m_properties.schema + "\".\"t_lannenex_u_log\"\r\n";
        sql += "    (\r\n";
        sql += "      \"c_id\" bigserial not null,\r\n";
        sql += "      constraint \"pk_lannenex_u_log_id\" primary key (\"c_id\"),\r\n";
        sql += "      \"c_r_model\" bigint not null,\r\n";
        sql += "      \"c_u_sequenceNumber\" int not null,\r\n";
        sql += "      \"c_u_timeStamp\" timestamp not null,\r\n";
        sql += "      \"c_u_xml\" text null\r\n";
        sql += "    );\r\n";
        sql += "    alter table \"" + m_properties.schema + "\".\"t_lannenex_u_log\" add constraint \"fk_lannenex_u_log_r_model\" foreign key ( \"c_r_model\" ) references " + 
          " \"" + m_properties.schema + "\".\"t_lannenex_u_model\" ( \"c_id\" );\r\n";
        // This unique pair matches the per-step guard in GenerateSQL: one log row per model and
        // sequence number.
        sql += "    alter table \"" + m_properties.schema + "\".\"t_lannenex_u_log\" add constraint \"ix_lannenex_u_log_i_modelSN\" unique (\"c_r_model\",\"c_u_sequenceNumber\");\r\n";
        sql += "  end if;\r\n";

        sql += "  if not exists(select * from pg_catalog.pg_tables where schemaname='" + m_properties.schema + "' and tablename='t_lannenex_u_object') then\r\n";
        sql += "    create table \"" + m_properties.schema + "\".\"t_lannenex_u_object\"\r\n";
        sql += "    (\r\n";
        sql += "      \"c_id\" bigserial not null,\r\n";
        sql += "      constraint \"pk_lannenex_u_object_id\" primary key (\"c_id\"),\r\n";
        sql += "      \"c_u_tableName\" varchar(50) not null,\r\n";
        sql += "      \"c_u_lannenexID\" varchar(50) not null,\r\n";
        sql += "      \"c_u_dbID\" bigint not null,\r\n";
        sql += "      \"c_u_state\" varchar(1) not null\r\n";
        sql += "    );\r\n";
        sql += "    alter table \"" + m_properties.schema + "\".\"t_lannenex_u_object\" add constraint \"ix_lannenex_u_object_u_tableNameriseID\" unique (\"c_u_tableName\",\"c_u_lannenexID\");\r\n";
        sql += "    alter table \"" + m_properties.schema + "\".\"t_lannenex_u_object\" add constraint \"ix_lannenex_u_object_u_tableNamedbID\" unique (\"c_u_tableName\",\"c_u_dbID\");\r\n";
        sql += "  end if;\r\n";
        // Adds c_u_state to an older t_lannenex_u_object that was created without it. It is added as
        // nullable because existing rows have no value.
        sql += "  if not exists (select * from pg_catalog.pg_type t join pg_catalog.pg_namespace n on (n.oid = t.typnamespace) " +
          "join pg_catalog.pg_attribute a on (a.attstattarget = -1 and t.typrelid = a.attrelid) where n.nspname='" + m_properties.schema + 
          "' and t.typname='t_lannenex_u_object' and  a.attname='c_u_state') then\r\n";
        sql += "    alter table \"" + m_properties.schema + "\".\"t_lannenex_u_object\" add column \"c_u_state\" varchar(1) null;\r\n";
        sql += "  end if;\r\n";
        
        sql += "\r\n  -- Install LANNENEX model\r\n";
        // Registers the model at version 0 and sequence 0 on the first run. The name has its
        // single quotes doubled, and a null name becomes empty.
        sql += "  if not exists(select * from \"" + m_properties.schema + "\".\"t_lannenex_u_model\" where \"c_u_prefix\"='" + model.ModelInfo.Prefix + "' and \"c_u_guid\"='" + model.ModelInfo.Guid + "') then\r\n";
        sql += "    insert into \"" + m_properties.schema + "\".\"t_lannenex_u_model\" (\"c_u_name\",\"c_u_prefix\",\"c_u_guid\",\"c_u_version\",\"c_u_versionSequenceNumber\") values ('" + ( model.ModelInfo.Name ?? string.Empty ).Replace( "'", "''" ) + "','" + model.ModelInfo.Prefix + "','" + model.ModelInfo.Guid + "',0,0);\r\n";
        sql += "  end if;\r\n";
        // Loads the model row's id, which each step uses for its log check and insert.
        sql += "  select into v_model_id c_id from \"" + m_properties.schema + "\".\"t_lannenex_u_model\" where \"c_u_prefix\"='" + model.ModelInfo.Prefix + "' and \"c_u_guid\"='" + model.ModelInfo.Guid + "';\r\n";
      }
      
      sql += "\r\n  -- Sequence for naming primary key constraints\r\n";
      // The sequence is created only if absent, so a rerun keeps its current value.
      sql += "  if not exists(select * from pg_statio_all_sequences where schemaname='" + m_properties.schema + "' and relname='pk_" + 
        model.ModelInfo.Prefix + "_constraint_seq') then\r\n";
      sql += "    create sequence \"" + m_properties.schema + "\".\"pk_" + model.ModelInfo.Prefix + "_constraint_seq\" start 1;\r\n";
      sql += "  end if;\r\n";
      
      m_codePages[_pageProp].Add( "BeginCode", sql );
    }

    /// <summary>
    /// Closes the main function, runs it once, then drops it and the helper, so neither stays in
    /// the schema after the script. The function's integer result is the model's sequence number.
    /// </summary>
    private void EndCode( CModel model )
    {
      string sql = string.Empty;

      sql += "  return " + model.SequenceNumber + ";\r\n";
      sql += "end;\r\n";
      sql += "$$ language plpgsql;\r\n";
      
      sql += "select \"" + m_properties.schema + "\".\"f_lannenex_" + model.ModelInfo.Prefix + "\"();\r\n";
      
      sql += "drop function \"" + m_properties.schema + "\".\"f_lannenex_" + model.ModelInfo.Prefix + "\"();\r\n";
      // The argument types must match the helper's signature for the drop to find it.
      sql += "drop function \"" + m_properties.schema + "\".\"f_lannenex_" + model.ModelInfo.Prefix + "_altercolumn_helper\"" + 
        "(tabns text, tabname text, colname text, newcoltype text, atttypmod int);\r\n";

      m_codePages[_pageProp].Add( "EndCode", sql );
    }
    
    /// <summary>
    /// Prefixes each line with indent and ends it with CRLF, dropping empty lines. For example,
    /// "a\r\n\r\nb" with two spaces gives "  a\r\n  b\r\n", and an empty input gives an empty
    /// string. Only CRLF splits lines.
    /// </summary>
    private string PadLines( string sql, string indent )
    {
      string result = "";
      string[] lines = sql.Split( new string[]{ "\r\n" }, StringSplitOptions.RemoveEmptyEntries );
      foreach( string line in lines )
        result += indent + line + "\r\n";
      return result;
    }
  }
  
  /// <summary>
  /// Settings for the generator, each annotated with System.ComponentModel category and description
  /// attributes.
  /// </summary>
  public class CPostgreSQLProperties : CPropertyList
  {
    /// <summary>
    /// Defaults are schema public, XML logging on and LANNENEX bookkeeping on.
    /// </summary>
    private string _schema = "public";
    
    private bool _logXML = true;

    private bool _ignoreLANNENEX;

    private string _name = "Postgres code generator";

    private string _version = string.Empty;

    [System.ComponentModel.Description( "Specify the database schema for tables and views." )]
    [System.ComponentModel.Category( "SQL code" )]
    [System.ComponentModel.DefaultValue( "public" )]
    public string schema
    {
      get { return _schema; }
      set { _schema = value; }
    }

    [System.ComponentModel.Description( "When this flag is set (TRUE) the evolution XML snippet will be logged!" )]
    [System.ComponentModel.Category( "LANNENEX settings" )]
    public bool logXML
    {
      get { return _logXML; }
      set { _logXML = value; }
    }

    [System.ComponentModel.Category( "LANNENEX settings" )]
    [System.ComponentModel.Description( "When this flag is set (TRUE) the LANNENEX sub-system is turned off" )]
    public bool ignoreLANNENEX
    {
      get { return _ignoreLANNENEX; }
      set { _ignoreLANNENEX = value; }
    }

    [System.ComponentModel.Category( "Information" )]
    [System.ComponentModel.Description( "Name of this code generator." )]
    [System.ComponentModel.ReadOnly( true )]
    [System.ComponentModel.DefaultValue( "Postgres code generator" )]
    public string name
    {
      get {return _name; }
    }
    
    [System.ComponentModel.ReadOnly( true )]
    [System.ComponentModel.Description( "Version of Postgres code generator." )]
    [System.ComponentModel.Category( "Information" )]
    public string version
    {
      get { return _version; }
    }
    
    /// <summary>
    /// The version shown is read from this assembly's version at construction.
    /// </summary>
    public CPostgreSQLProperties()
    {
      System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
      System.Reflection.AssemblyName name = assembly.GetName();
      _version = name.Version.ToString();
    }

    /// <summary>
    /// Copies only the three editable settings from source; name and version are read-only and stay
    /// as built.
    /// </summary>
    public override void CopySettings( CPropertyList source )
    {
      _ignoreLANNENEX = (source as CPostgreSQLProperties)._ignoreLANNENEX;
      _logXML = (source as CPostgreSQLProperties)._logXML;
      _schema = (source as CPostgreSQLProperties)._schema;
    }
  }
}
