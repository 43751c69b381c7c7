/*
 * Builds one MySQL script that brings a database from one model snapshot to the next and can be
 * run again without repeating finished work. Start clears the statement list and opens a stored
 * procedure that declares variables, creates the bookkeeping tables and finds or inserts the model
 * row. Each Generate call then appends one logged step for one change, and End appends views and
 * data rows, closes the procedure and calls it. Step, SubStep, UseStep, CreateProcedureStatement
 * and ModelBeforeSnapshot are state shared across these calls, so the order Start, Generate for
 * each change, End is required. GeneratedCode then numbers the statement texts into one file
 * entry, and CodePageAsString joins such pages between DELIMITER lines.
 */
using System;
using System.Collections.Generic;
using LANNENEX.Engine;
using LANNENEX.SQL;
using LANNENEX.MySQL;
using LANNENEX.MySQL.Statements;
using LANNENEX.MySQL.DataTypes;
using LANNENEX.MySQL.Statements.FlowControl;
using LANNENEX.MySQL.Expressions;
using LANNENEX.MySQL.Expressions.Functions;
using LANNENEX.MySQL.TableReferences;
using LANNENEX.MySQL.Constraints;
using LANNENEX.MySQL.AlterSpecifications;

namespace LANNENEX.Code.MySQL
{
	/// <summary>
	/// Every statement and expression object is built with this instance as its first argument, so
	/// the MySQL base class supplies the dialect details such as Delimiter, NewLine and SafeName.
	/// </summary>
	public class CMySQLCodeGenerator : LANNENEX.MySQL.MySQL, ICodeGenerator, ISQL
	{
		/// <summary>
		/// CodePageAsString switches the client delimiter to this word, so the semicolons inside
		/// the procedure body do not end the CREATE PROCEDURE command early.
		/// </summary>
		public const string DELIMITER = "GO";
		
		/// <summary>
		/// The installer procedure is dropped, recreated and then called under this one name, so
		/// each script replaces the procedure left by an earlier run.
		/// </summary>
		public const string InstallerFunctionName = "sp_install_lannenex_model";
		/// <summary>
		/// These four table names are used both in the DDL built in the constructor and in the raw
		/// SQL text written by Generate and the row helpers, so a rename must keep both in step.
		/// </summary>
		public const string MODEL_TABLE = "t_lannenex_u_model";
		public const string LOG_TABLE = "t_lannenex_u_log";
		public const string SUBLOG_TABLE = "t_lannenex_u_sublog";
		public const string OBJECT_TABLE = "t_lannenex_u_object";
		public const string C_ID = "c_id";
		public const string C_U_NAME = "c_u_name";
		public const string C_U_PREFIX = "c_u_prefix";
		public const string C_U_GUID = "c_u_guid";
		public const string C_U_VERSION = "c_u_version";
		public const string C_U_VERSIONSEQUENCENUMBER = "c_u_versionSequenceNumber";



		#region Private Fields

		/// <summary>
		/// Built once in the constructor and added again by every Start, so the same object is
		/// shared by every script this instance produces.
		/// </summary>
		private DropProcedureStatement DropInstallerStatement;
		/// <summary>
		/// Rebuilt by each Start; Generate and End append to its body. It is null until Start has
		/// run, so calling Generate or End first throws a NullReferenceException.
		/// </summary>
		private CreateProcedureFunctionStatement CreateProcedureStatement;
		private CreateTableStatement CreateModelTableStatement;
		private CreateTableStatement CreateLogTableStatement;
		private CreateTableStatement CreateSublogTableStatement;
		private CreateTableStatement CreateObjectTableStatement;

		/// <summary>
		/// These declarations are built once and reused. Start puts them first in the procedure
		/// body, because MySQL accepts DECLARE only at the start of a BEGIN...END block.
		/// </summary>
		private DeclareStatement DeclareModelIdVar;
		private DeclareStatement DeclareLogIdVar;
		private DeclareStatement DeclareTimeStampVar;
		private DeclareStatement DeclareStartTimeVar;
		/// <summary>
		/// Generate runs this before looking up each change's log row. A SELECT INTO that finds no
		/// row leaves its variables unchanged, so without this reset log_id and completed_timestamp
		/// would still hold the previous step's values.
		/// </summary>
		private SelectStatement SelectNullIntoVars;

		/// <summary>
		/// Step only numbers the comment written for each change. SubStep is reset to 0 by each
		/// Generate and taken by each wrapped statement, giving the numbers stored in
		/// t_lannenex_u_sublog.
		/// </summary>
		private int Step;
		private int SubStep;
		/// <summary>
		/// Start sets this true and End sets it false. While it is false, WrapIfNotSubstepExecuted
		/// returns the code unwrapped and takes no sub-step number.
		/// </summary>
		public bool UseStep;
		/// <summary>
		/// Set by Start. GeneratedCode reads its model name and prefix for the file name, and End
		/// loads its data rows, so reading GeneratedCode before Start throws.
		/// </summary>
		private CSQLData ModelBeforeSnapshot;

		/// <summary>
		/// Top-level commands of the script in output order: sql_mode setting, procedure drop,
		/// procedure create, CALL.
		/// </summary>
		private List<Statement> Statements = new List<Statement>();

		#endregion

		#region ICodeGenerator Members

		public ELicenseMode LicenseMode
		{
			get { return ELicenseMode.NotApplicable; }
		}

		public string License
		{
			get { return string.Empty; }
			set { }
		}

		public string StatementSeparator
		{
			get { return string.Empty; }
		}

		public ETypeOfCodeGenerator Type
		{
			get { return ETypeOfCodeGenerator.DATABASE; }
		}

		public string Description
		{
			get { return "MySQL code generator"; }
		}

		private MySQLGeneratorProperties GenProp;
		public CPropertyList GeneratorProperties
		{
			get { return GenProp; }
			// The as cast stores null for any property list that is not a
			// MySQLGeneratorProperties, and the getter then returns null.
			set { GenProp = value as MySQLGeneratorProperties; }
		}

		public CGeneratedCode GeneratedCode
		{
			get
			{
                // For a model named Shop with prefix scm the file is named Shop-scm-mysql.sql.
                string fileName = ModelBeforeSnapshot.Model.ModelInfo.Name + "-" + ModelBeforeSnapshot.Model.ModelInfo.Prefix + "-mysql.sql";

				// Keys are the running count as text ("0", "1", ...), so they never collide and
				// they follow the order of the Statements list.
				Dictionary<string, string> codeDictionary = new Dictionary<string, string>();
				foreach (Statement statement in Statements)
					codeDictionary.Add(codeDictionary.Count.ToString(), statement.ToString());

				CGeneratedCode fileDic = new CGeneratedCode();
				
				CFileProperties fileProp = new CFileProperties(fileName);
				fileProp.BOM = false;
				// CodePageAsString writes element 0 after every page to end that page's command
				// under the GO delimiter. The two DELIMITER lines are the ones it writes around
				// the pages.
				fileProp.Delimiter = new string[]{"GO -- 'end-of-command","DELIMITER GO", "DELIMITER ;"};
				fileProp.Type = ETypeOfCode.INCREMENTALSQL;

				fileDic.Add(fileProp, codeDictionary);

				return fileDic;
			}
		}

		#endregion

		#region Constructor

		public CMySQLCodeGenerator()
		{
			#region Declaration - Common

			// Put at the top of the script so the CREATE PROCEDURE that follows does not fail
			// because the procedure already exists from an earlier install.
			this.DropInstallerStatement = new DropProcedureStatement(this, true, InstallerFunctionName);

			#region Model Declarations

			//model_id int;
			this.DeclareModelIdVar = new DeclareStatement(this, "model_id", new LANNENEX.MySQL.DataTypes.Int(this), null);

			#endregion

			#region Log Declarations

			//log_id int;
			this.DeclareLogIdVar = new DeclareStatement(this, "log_id", new LANNENEX.MySQL.DataTypes.Int(this), null);

			#endregion

			#region Timestamp Declarations

			//completed_timestamp timestamp;
			this.DeclareTimeStampVar = new DeclareStatement(this, "completed_timestamp", new LANNENEX.MySQL.DataTypes.Timestamp(this), null);

			//start_timestamp timestamp DEFAULT CURRENT_TIMESTAMP;
			this.DeclareStartTimeVar = new DeclareStatement(this, "start_timestamp", new LANNENEX.MySQL.DataTypes.Timestamp(this), new RawExpression(this, new LANNENEX.MySQL.DefaultValues.CurrentTimestampDefaultValue(this).ToString()));

			// COPY INTO VAR
			//SELECT NULL, NULL INTO  log_id, completed_timestamp;
			SelectExpression selectNullExpression = new SelectExpression(this);
			// The two NULLs are copied positionally into the two Into targets, so adding a
			// variable here needs one more NULL.
			selectNullExpression.SelectionExpressions.Add(new LANNENEX.MySQL.Expressions.Null(this));
			selectNullExpression.SelectionExpressions.Add(new LANNENEX.MySQL.Expressions.Null(this));
			selectNullExpression.Into.Add(new IdentifierExpression(this, "log_id"));
			selectNullExpression.Into.Add(new IdentifierExpression(this, "completed_timestamp"));
			this.SelectNullIntoVars = new SelectStatement(this, selectNullExpression);

			#endregion

			#region Create model table

			ForeignKeyConstraint constraint;

			//CREATE TABLE IF NOT EXISTS t_lannenex_u_model
			//(
			//    c_id      integer PRIMARY KEY AUTOINCREMENT NOT NULL,
			//    c_u_name  VARCHAR(50),
			//    c_u_prefix  VARCHAR(10),
			//    c_u_guid  VARCHAR(50),
			//    c_u_version  int unsigned NOT NULL,
			//    c_u_versionSequenceNumber  int unsigned NOT NULL
			//  , UNIQUE (c_u_guid, c_u_name, c_u_prefix)
			//)
			//ENGINE = InnoDB
			//DEFAULT CHARACTER SET = utf8;
			this.CreateModelTableStatement = new CreateTableStatement(this, MODEL_TABLE);
			// IF NOT EXISTS keeps an existing bookkeeping table and its rows, which is what lets a
			// rerun see the steps already done.
			this.CreateModelTableStatement.IfNotExists = true;
			this.CreateModelTableStatement.TableOptions.Add(new LANNENEX.MySQL.TableOptions.EngineTableOption(this, LANNENEX.MySQL.TableOptions.EngineEnum.InnoDB.ToString()));

			this.CreateModelTableStatement.Columns.Add(new IdentifierExpression(this, C_ID), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.Int(this), false, null, true, true, true, null));
			this.CreateModelTableStatement.Columns.Add(new IdentifierExpression(this, C_U_NAME), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.VarChar(this, 50), true, null, false, false, false, null));
			this.CreateModelTableStatement.Columns.Add(new IdentifierExpression(this, C_U_PREFIX), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.VarChar(this, 10), true, null, false, false, false, null));
			this.CreateModelTableStatement.Columns.Add(new IdentifierExpression(this, C_U_GUID), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.VarChar(this, 50), true, null, false, false, false, null));
			this.CreateModelTableStatement.Columns.Add(new IdentifierExpression(this, C_U_VERSION), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.Int(this), false, null, false, false, false, null));
			this.CreateModelTableStatement.Columns.Add(new IdentifierExpression(this, C_U_VERSIONSEQUENCENUMBER), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.Int(this), false, null, false, false, false, null));
			// This key matches the three-part lookup in Start on guid, name and prefix, so that
			// lookup finds at most one model row.
			this.CreateModelTableStatement.OtherCreateDefinitions.Add(new UniqueConstraint(this, "ix_lannenex_u_model_u_guid", new string[] { C_U_GUID, C_U_NAME, C_U_PREFIX }));

			#endregion

			#region Create log table

			//CREATE TABLE IF NOT EXISTS t_lannenex_u_log
			//(
			//  c_id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
			//  c_r_model int unsigned NOT NULL,
			//  c_u_sequenceNumber int unsigned NOT NULL,
			//  c_u_timeStamp timestamp DEFAULT CURRENT_TIMESTAMP,
			//  c_u_xml  NULL
			//, CONSTRAINT ix_lannenex_u_log_i_modelSN UNIQUE
			//  (
			//    c_r_model, c_u_sequenceNumber
			//  )
			//, CONSTRAINT r
			//FOREIGN KEY fk_lannenex_u_log_r_model
			//(
			//    c_r_model
			//)
			//REFERENCES t_lannenex_u_model
			//(
			//    c_id
			//)
			//ON DELETE CASCADE
			//ON UPDATE CASCADE
			//)
			//ENGINE = InnoDB
			//DEFAULT CHARACTER SET = utf8;
			this.CreateLogTableStatement = new CreateTableStatement(this, LOG_TABLE);
			this.CreateLogTableStatement.IfNotExists = true;
			this.CreateLogTableStatement.TableOptions.Add(new LANNENEX.MySQL.TableOptions.EngineTableOption(this, LANNENEX.MySQL.TableOptions.EngineEnum.InnoDB.ToString()));

			this.CreateLogTableStatement.Columns.Add(new IdentifierExpression(this, C_ID), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.Int(this), false, null, true, true, true, null));
			this.CreateLogTableStatement.Columns.Add(new IdentifierExpression(this, "c_r_model"), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.Int(this), false, null, false, false, false, null));
			this.CreateLogTableStatement.Columns.Add(new IdentifierExpression(this, "c_u_sequenceNumber"), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.Int(this), false, null, false, false, false, null));
			// This column is nullable. Generate inserts NULL here for a change that has not
			// finished and sets NOW() once its DDL has run, so NULL means pending.
			this.CreateLogTableStatement.Columns.Add(new IdentifierExpression(this, "c_u_timeStamp"), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.Timestamp(this), true, new LANNENEX.MySQL.DefaultValues.CurrentTimestampDefaultValue(this), false, false, false, null));
			this.CreateLogTableStatement.Columns.Add(new IdentifierExpression(this, "c_u_xml"), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.Text(this), true, null, false, false, false, null));
			// One log row per (model, change sequence number). Generate looks a change up by
			// exactly this pair.
			this.CreateLogTableStatement.OtherCreateDefinitions.Add(new UniqueConstraint(this, "ix_lannenex_u_log_i_modelSN", new string[] { "c_r_model", "c_u_sequenceNumber" }));
			this.CreateLogTableStatement.OtherCreateDefinitions.Add(constraint = new ForeignKeyConstraint(this, "fk_lannenex_u_log_r_model", null, "c_r_model", new LANNENEX.MySQL.ReferenceDefinition(this, MODEL_TABLE, C_ID)));
			// Deleting or renumbering a model row cascades to its log rows, and through the sublog
			// foreign key to their sub-step rows.
			constraint.ReferenceDefinition.OnDelete = constraint.ReferenceDefinition.OnUpdate = LANNENEX.MySQL.ReferenceOptionEnum.CASCADE;

			#endregion

			#region Create sublog table

			//CREATE TABLE IF NOT EXISTS t_lannenex_u_sublog
			//(
			//  c_id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
			//  c_r_log int unsigned NOT NULL,
			//  c_u_subNumber int unsigned NOT NULL,
			//  c_u_timeStamp timestamp  NOT NULL DEFAULT CURRENT_TIMESTAMP
			//, CONSTRAINT ix_lannenex_u_sublog_i_logSN UNIQUE
			//  (
			//    c_r_log, c_u_subNumber
			//  )
			//, CONSTRAINT r
			//FOREIGN KEY fk_lannenex_u_sublog_r_log
			//(
			//  c_r_log
			//)
			//REFERENCES t_lannenex_u_log
			//(
			//  c_id
			//)
			//ON DELETE CASCADE
			//ON UPDATE CASCADE
			//)
			//ENGINE = InnoDB
			//DEFAULT CHARACTER SET = utf8;
			this.CreateSublogTableStatement = new CreateTableStatement(this, SUBLOG_TABLE);
			this.CreateSublogTableStatement.IfNotExists = true;
			this.CreateSublogTableStatement.TableOptions.Add(new LANNENEX.MySQL.TableOptions.EngineTableOption(this, LANNENEX.MySQL.TableOptions.EngineEnum.InnoDB.ToString()));

			this.CreateSublogTableStatement.Columns.Add(new IdentifierExpression(this, C_ID), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.Int(this), false, null, true, true, true, null));
			this.CreateSublogTableStatement.Columns.Add(new IdentifierExpression(this, "c_r_log"), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.Int(this), false, null, false, false, false, null));
			this.CreateSublogTableStatement.Columns.Add(new IdentifierExpression(this, "c_u_subNumber"), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.Int(this), false, null, false, false, false, null));
			// NOT NULL. WrapIfNotSubstepExecuted always fills it with NOW() when it records a
			// sub-step.
			this.CreateSublogTableStatement.Columns.Add(new IdentifierExpression(this, "c_u_timeStamp"), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.Timestamp(this), false, new LANNENEX.MySQL.DefaultValues.CurrentTimestampDefaultValue(this), false, false, false, null));
			this.CreateSublogTableStatement.OtherCreateDefinitions.Add(new UniqueConstraint(this, "ix_lannenex_u_sublog_i_logSN", new string[] { "c_r_log", "c_u_subNumber" }));
			this.CreateSublogTableStatement.OtherCreateDefinitions.Add(constraint = new ForeignKeyConstraint(this, "fk_lannenex_u_sublog_r_log", null, "c_r_log", new LANNENEX.MySQL.ReferenceDefinition(this, LOG_TABLE, C_ID)));
			constraint.ReferenceDefinition.OnDelete = constraint.ReferenceDefinition.OnUpdate = LANNENEX.MySQL.ReferenceOptionEnum.CASCADE;

			#endregion

			#region Create object table

			//CREATE TABLE IF NOT EXISTS t_lannenex_u_object
			//(
			//  c_id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
			//  c_u_tableName varchar(50) NOT NULL,
			//  c_u_lannenexID varchar(50) NOT NULL,
			//  c_u_dbID int unsigned NOT NULL, c_u_state char(1) NOT NULL
			//, CONSTRAINT ix_lannenex_u_object_u_tableNameriseID UNIQUE
			//  (
			//    c_u_tableName, c_u_lannenexID
			//  )
			//, CONSTRAINT ix_lannenex_u_object_u_tableNamedbID UNIQUE
			//  (
			//    c_u_tableName, c_u_dbID
			//  )
			//)
			//ENGINE = InnoDB
			//DEFAULT CHARACTER SET = utf8;
			this.CreateObjectTableStatement = new CreateTableStatement(this, OBJECT_TABLE);
			this.CreateObjectTableStatement.IfNotExists = true;
			this.CreateObjectTableStatement.TableOptions.Add(new LANNENEX.MySQL.TableOptions.EngineTableOption(this, LANNENEX.MySQL.TableOptions.EngineEnum.InnoDB.ToString()));

			this.CreateObjectTableStatement.Columns.Add(new IdentifierExpression(this, C_ID), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.Int(this), false, null, true, true, true, null));
			this.CreateObjectTableStatement.Columns.Add(new IdentifierExpression(this, "c_u_tableName"), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.VarChar(this, 50), false, null, false, false, false, null));
			this.CreateObjectTableStatement.Columns.Add(new IdentifierExpression(this, "c_u_lannenexID"), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.VarChar(this, 50), false, null, false, false, false, null));
			this.CreateObjectTableStatement.Columns.Add(new IdentifierExpression(this, "c_u_dbID"), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.Int(this), false, null, false, false, false, null));
			// One-character state. InsertRow writes 'i' here and RowExistsWithState tests for it.
			this.CreateObjectTableStatement.Columns.Add(new IdentifierExpression(this, "c_u_state"), new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.VarChar(this, 1), false, null, false, false, false, null));
			this.CreateObjectTableStatement.OtherCreateDefinitions.Add(new UniqueConstraint(this, "ix_lannenex_u_object_u_tableNameriseID", new string[] { "c_u_tableName", "c_u_lannenexID" }));
			// Both keys include the table name. A lannenex ID and a database ID each map to one row
			// per table.
			this.CreateObjectTableStatement.OtherCreateDefinitions.Add(new UniqueConstraint(this, "ix_lannenex_u_object_u_tableNamedbID", new string[] { "c_u_tableName", "c_u_dbID" }));

			#endregion

			#endregion

			// Default properties until a caller assigns GeneratorProperties.
			this.GenProp = new MySQLGeneratorProperties(this);
		}

        /// <summary>
        /// Example with pages a and b: file_1 holds "DELIMITER GO", file_2_a holds page a, file_3
        /// holds the terminator, file_4_b holds page b, file_5 holds the terminator, file_6 holds
        /// "DELIMITER ;" and file_7 holds "-- End". Because i grows on every add, every key is
        /// unique. fileProp.Delimiter must have at least one element.
        /// </summary>
        public string CodePageAsString(CFileProperties fileProp, Dictionary<string, string> dictionary)
		{
            int i = 1;
            // DELIMITER GO => next command delimiter
            Dictionary<string, string> codeDictionary = new Dictionary<string, string>();
			codeDictionary.Add("file_" + (i++), new LANNENEX.MySQL.Statements.RawStatement(this, "DELIMITER " + DELIMITER + NewLine).ToString(string.Empty));

			foreach (KeyValuePair<string, string> modelFilenamesPair in dictionary)
			{
                // SEPARATOR IS SET AT GO => command finish at GO
                codeDictionary.Add("file_" + (i++) + "_" + modelFilenamesPair.Key, modelFilenamesPair.Value);

                // Ends the page's last command, since after DELIMITER GO a semicolon no longer
                // ends a command. The text after GO is an SQL comment.
                codeDictionary.Add("file_" + (i++), new LANNENEX.MySQL.Statements.RawStatement(this, fileProp.Delimiter[0] + NewLine).ToString(string.Empty));
			}
			// DELIMITER ; => next command delimiter is ';'
			codeDictionary.Add("file_" + (i++), new LANNENEX.MySQL.Statements.RawStatement(this, "DELIMITER ;" + NewLine).ToString(string.Empty));
			codeDictionary.Add("file_" + (i++), new LANNENEX.MySQL.Statements.RawStatement(this, "-- End" + NewLine).ToString(string.Empty));

			string[] codeCollection = new string[codeDictionary.Count];
			codeDictionary.Values.CopyTo(codeCollection, 0);
			return string.Join(string.Empty, codeCollection);
		}

		public void Start(CModel modelBeforeSnapshot)
		{
			#region Create the installer function.

			// Clearing lets one generator instance produce several scripts. The shared declaration
			// and table objects are simply added again.
			this.Statements.Clear();

            // ANSI mode changes how MySQL parses quoting and operators, so the rest of the script
            // is written for that mode.
            this.Statements.Add(new LANNENEX.MySQL.Statements.RawStatement(this, "SET SESSION sql_mode = 'ANSI'" + this.Delimiter + this.NewLine));
			this.Statements.Add(this.DropInstallerStatement);

			//WHERE t_lannenex_u_model.c_u_guid = '<guid>'
            Expression firstExpression = new BinaryExpression(this, "=", new IdentifierExpression(this, new IdentifierExpression(this, MODEL_TABLE), C_U_GUID), new StringLiteralExpression(this, modelBeforeSnapshot.ModelInfo.Guid.ToString()));
            Expression secondExpression = new BinaryExpression(this, "=", new IdentifierExpression(this, new IdentifierExpression(this, MODEL_TABLE), C_U_NAME), new StringLiteralExpression(this, modelBeforeSnapshot.ModelInfo.Name));
            Expression thirdExpression = new BinaryExpression(this, "=", new IdentifierExpression(this, new IdentifierExpression(this, MODEL_TABLE), C_U_PREFIX), new StringLiteralExpression(this, modelBeforeSnapshot.ModelInfo.Prefix));

			//c_id WHERE t_lannenex_u_model.c_u_guid = '<guid>' AND t_lannenex_u_model.c_u_name = '<name>' AND t_lannenex_u_model.c_u_prefix = '<prefix>'
			SelectExpression selectModelIDExpression = new SelectExpression(this, new IdentifierExpression(this, new IdentifierExpression(this, MODEL_TABLE), C_ID), MODEL_TABLE, new MultipleBinaryExpression(this, "AND", firstExpression, secondExpression, thirdExpression));
			// If no model row matches, model_id keeps its initial NULL, because it is declared
			// without a default. The IF built below tests for that.
			selectModelIDExpression.Into.Add(new IdentifierExpression(this, "model_id"));

            //IF(SELECT count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE table_name = 't_lannenex_u_object' AND table_schema = database() AND column_name = 'c_u_state') = 0 THEN
            //  ALTER TABLE t_lannenex_u_object
            //  ADD COLUMN c_u_state VARCHAR(1) NOT NULL;
            //END IF;

			//BEGIN of the procedure type
			this.CreateProcedureStatement = new CreateProcedureFunctionStatement(this, "PROCEDURE", InstallerFunctionName);

			//Declare the needed vars
			this.CreateProcedureStatement.Statements.Add(this.DeclareModelIdVar);
			this.CreateProcedureStatement.Statements.Add(this.DeclareLogIdVar);
			this.CreateProcedureStatement.Statements.Add(this.DeclareTimeStampVar);
			this.CreateProcedureStatement.Statements.Add(this.DeclareStartTimeVar);
			
			//Add the data tables body!
			this.CreateProcedureStatement.Statements.Add(this.CreateModelTableStatement);
			this.CreateProcedureStatement.Statements.Add(this.CreateLogTableStatement);
			this.CreateProcedureStatement.Statements.Add(this.CreateSublogTableStatement);
			this.CreateProcedureStatement.Statements.Add(this.CreateObjectTableStatement);

            #region Add the state column to an existing object table
            // Selecteer aantal kolommen 't_lannenex_u_object' gelijk aan 0.
            IfStatement addStateColumnStatement = new IfStatement(this, 
                new BinaryExpression(this, "=",
                    new SelectExpression(this,
                        new CountExpression(this),
                        new TableReference(this,
                            new IdentifierExpression(this,
                                new IdentifierExpression(this, "INFORMATION_SCHEMA"),
                                "COLUMNS")),
                        new MultipleBinaryExpression(this, "AND",
                            new BinaryExpression(this, "=",
                                new IdentifierExpression(this, "TABLE_NAME"),
                                new StringLiteralExpression(this, OBJECT_TABLE)),
                            new BinaryExpression(this, "=",
                                new IdentifierExpression(this, "TABLE_SCHEMA"),
                                new FunctionCallExpression(this, "DATABASE")),
                            new BinaryExpression(this, "=",
                                new IdentifierExpression(this, "COLUMN_NAME"),
                                new StringLiteralExpression(this, "c_u_state")))),
                    new IntegerLiteralExpression(this, 0)));
            // CREATE TABLE IF NOT EXISTS leaves an object table from before the state column
            // untouched. This IF counts the column in INFORMATION_SCHEMA for the current database
            // and adds it only when the count is 0, so later state checks have a column to read.
            addStateColumnStatement.Statements.Add(new LANNENEX.MySQL.Statements.AlterTableStatement(this, OBJECT_TABLE, new AddColumn(this, "c_u_state", new ColumnDefinition(this, new LANNENEX.MySQL.DataTypes.VarChar(this, 1), false, null, false, false, false, null))));
            this.CreateProcedureStatement.Statements.Add(addStateColumnStatement);
            #endregion

			//get the model id
			//SELECT t_lannenex_u_model.c_id INTO model_id
			//WHERE t_lannenex_u_model.c_u_guid = '<guid>' AND t_lannenex_u_model.c_u_name = '<name>' AND t_lannenex_u_model.c_u_prefix = '<prefix>'
			this.CreateProcedureStatement.Statements.Add(new SelectStatement(this, selectModelIDExpression));

			//insert the model when it is not there yet
			//SELECT '<name>', '<prefix>', '<guid>', 0, 0
			LANNENEX.MySQL.Statements.InsertStatement insertModelStatement = new LANNENEX.MySQL.Statements.InsertStatement(this, MODEL_TABLE);
			// A new model row starts with version and version sequence number 0.
			insertModelStatement.AddColumns(C_U_NAME, C_U_PREFIX, C_U_GUID, C_U_VERSION, C_U_VERSIONSEQUENCENUMBER);
			insertModelStatement.AddRow(
				modelBeforeSnapshot.ModelInfo.Name, 
				modelBeforeSnapshot.ModelInfo.Prefix,
				modelBeforeSnapshot.ModelInfo.Guid.ToString(), 
				0, 
				0);

			//model_id 
			IfStatement modelIsNullStatement = new IfStatement(this, new IsNull(this, new IdentifierExpression(this, "model_id")));
			// The insert must come before the repeated SELECT, so model_id then holds the
			// auto-increment id just given to the new row.
			modelIsNullStatement.Statements.Add(insertModelStatement);
			modelIsNullStatement.Statements.Add(new SelectStatement(this, selectModelIDExpression));
			this.CreateProcedureStatement.Statements.Add(modelIsNullStatement);

			// Step numbering restarts for each script, and UseStep turns on sub-step wrapping for
			// everything Generate produces.
			this.Step = default(int);
			this.UseStep = true;
            // Only wraps the snapshot. Its data rows are loaded later, in End.
            this.ModelBeforeSnapshot = new CSQLData(this, modelBeforeSnapshot);

			#endregion
		}

		public void End(CModel modelAfterSnapshot)
        {
            // Insert(0) reverses the order. For sorted views A, B, C the list becomes drop C, drop
            // B, drop A, create A, create B, create C.
            List<Statement> tempStatementList = new List<Statement>();
            // Turned off before building views and data, so these statements run unwrapped on
            // every call of the procedure. Views are therefore dropped and rebuilt on every run.
            this.UseStep = false;

			//sort the views ....
            List<CView> Views = CViewSorter.SortByDependency(modelAfterSnapshot.Publish.Views.GetRange(0, modelAfterSnapshot.Publish.Views.Count));

			//Create views
            foreach (CView View in Views)
            {
                // Views are built from the model after all changes, since they must fit the final
                // schema.
                CSQLView SQLView = new CSQLView(this, modelAfterSnapshot, View);
                tempStatementList.Insert(0, new LANNENEX.MySQL.Statements.RawStatement(this, DropView(SQLView)));
                tempStatementList.Add(new LANNENEX.MySQL.Statements.RawStatement(this, CreateView(SQLView)));
            }

            // The view drops and creates are appended after every Generate step, so they see the
            // schema once all changes have run.
            this.CreateProcedureStatement.Statements.AddRange(tempStatementList);
			// The data rows come from the snapshot given to Start, not from modelAfterSnapshot.
			this.ModelBeforeSnapshot.LoadModelData();
            
			//Add the INSERT statements
			foreach (CSQLDataTable Table in this.ModelBeforeSnapshot.Tables)
				this.CreateProcedureStatement.Statements.Add(new LANNENEX.MySQL.Statements.RawStatement(this, Table.GetInsertSQL()));

			//Add the UPDATE statements
			foreach (CSQLDataTable Table in this.ModelBeforeSnapshot.Tables)
				this.CreateProcedureStatement.Statements.Add(new LANNENEX.MySQL.Statements.RawStatement(this, Table.GetUpdateSQL()));

			//ADD some data to has a nice output in MySQL, then the last select gives a result in de case of a success.
			this.CreateProcedureStatement.Statements.Add(new LANNENEX.MySQL.Statements.RawStatement(this, "-- End" + this.NewLine));
			// start_timestamp got CURRENT_TIMESTAMP when it was declared, so this last SELECT
			// returns one result row showing how long a successful run took.
			this.CreateProcedureStatement.Statements.Add(new LANNENEX.MySQL.Statements.RawStatement(this, "SELECT " + "NOW() - start_timestamp" + " AS TimeTaken" + this.Delimiter + this.NewLine));

			//now add the procedure to the generator
			this.Statements.Add(this.CreateProcedureStatement);

			//now call the function
			this.Statements.Add(new LANNENEX.MySQL.Statements.RawStatement(this, "CALL " + InstallerFunctionName + this.Delimiter + this.NewLine));
		}

		/// <summary>
		/// Adds one change to the installer procedure as a logged step: the change's row in
		/// t_lannenex_u_log is looked up, or inserted with no completion time, and unless it is
		/// already completed, the change's DDL runs as numbered sub-steps and the row is then
		/// marked completed. A rerun skips completed changes, and the sub-steps already done of a
		/// change that broke off.
		/// </summary>
		public void Generate(CModel modelBeforeChange, CEvolution change)
		{
			// Step only labels the step comment. SubStep restarts at 0 because sub-step numbers
			// are keyed by (log_id, number) and each change has its own log row.
			this.Step++;
			this.SubStep = 0;
			string sql;
			// Dispatch is on the exact runtime type name, so a change type not named in a case,
			// including a subclass of a listed type, takes the default branch.
			switch (change.GetType().Name)
			{
				case "CNewEntity": sql = new CSQLNewEntity(this, modelBeforeChange, (CNewEntity)change).GetSQL(); break;
				case "CRenameEntity": sql = new CSQLRenameEntity(this, modelBeforeChange, (CRenameEntity)change).GetSQL(); break;
				case "CDeleteEntity": sql = new CSQLDeleteEntity(this, modelBeforeChange, (CDeleteEntity)change).GetSQL(); break;
				case "CNewRelation": sql = new CSQLNewRelation(this, modelBeforeChange, (CNewRelation)change).GetSQL(); break;
				case "CRenameRelation": sql = new CSQLRenameRelation(this, modelBeforeChange, (CRenameRelation)change).GetSQL(); break;
				case "CEditRelation": sql = new CSQLEditRelation(this, modelBeforeChange, (CEditRelation)change).GetSQL(); break;
				case "CDeleteRelation": sql = new CSQLDeleteRelation(this, modelBeforeChange, (CDeleteRelation)change).GetSQL(); break;
				case "CNewAttribute": sql = new CSQLNewAttribute(this, modelBeforeChange, (CNewAttribute)change).GetSQL(); break;
				case "CRenameAttribute": sql = new CSQLRenameAttribute(this, modelBeforeChange, (CRenameAttribute)change).GetSQL(); break;
				case "CEditAttribute": sql = new CSQLEditAttribute(this, modelBeforeChange, (CEditAttribute)change).GetSQL(); break;
				case "CDeleteAttribute": sql = new CSQLDeleteAttribute(this, modelBeforeChange, (CDeleteAttribute)change).GetSQL(); break;
				case "CNewSpecialization": sql = new CSQLNewSpecialization(this, modelBeforeChange, (CNewSpecialization)change).GetSQL(); break;
				case "CDeleteSpecialization": sql = new CSQLDeleteSpecialization(this, modelBeforeChange, (CDeleteSpecialization)change).GetSQL(); break;
				case "CNewIndex": sql = new CSQLNewIndex(this, modelBeforeChange, (CNewIndex)change).GetSQL(); break;
				case "CDeleteIndex": sql = new CSQLDeleteIndex(this, modelBeforeChange, (CDeleteIndex)change).GetSQL(); break;
				// The release SQL gets its own delimiter and is wrapped here as one sub-step,
				// taking the next SubStep number.
				case "CRelease": sql = WrapIfNotSubstepExecuted(new CSQLRelease(this, modelBeforeChange, (CRelease)change).GetSQL() + this.Delimiter + this.NewLine).ToString(); break;
				// Instances are written as data by End; snapshots and no-ops change no schema.
				default: sql = Comment("Change " + change.GetType().Name + " has no DDL"); break;
			}

			// Shared suffix for both log lookups. For change sequence number 7 it reads " FROM
			// t_lannenex_u_log WHERE c_r_model = model_id AND c_u_sequenceNumber = 7" followed by
			// the delimiter.
			string logOfChange = " FROM " + LOG_TABLE + " WHERE c_r_model = model_id AND c_u_sequenceNumber = " + change.SequenceNumber + this.Delimiter + this.NewLine;
			this.CreateProcedureStatement.Statements.Add(new LANNENEX.MySQL.Statements.RawStatement(this, Comment("Step " + this.Step + ": change #" + change.SequenceNumber + " " + change.ToString())));
			// Must come before the lookup below. A change with no log row yet would otherwise keep
			// the previous step's log_id and completed_timestamp.
			this.CreateProcedureStatement.Statements.Add(this.SelectNullIntoVars);
			// completed_timestamp receives the stored value: NULL for a change that is pending or
			// never completed, a time for a finished one.
			this.CreateProcedureStatement.Statements.Add(new LANNENEX.MySQL.Statements.RawStatement(this, "SELECT c_id, c_u_timeStamp INTO log_id, completed_timestamp" + logOfChange));

			LANNENEX.MySQL.Statements.InsertStatement insertLog = new LANNENEX.MySQL.Statements.InsertStatement(this, LOG_TABLE);
			insertLog.AddColumns("c_r_model", "c_u_sequenceNumber", "c_u_timeStamp");
			// The explicit NULL timestamp marks the new log row as not completed.
			insertLog.AddRow(new IdentifierExpression(this, "model_id"), new IntegerLiteralExpression(this, change.SequenceNumber), new LANNENEX.MySQL.Expressions.Null(this));
			IfStatement newLog = new IfStatement(this, new IsNull(this, new IdentifierExpression(this, "log_id")));
			newLog.Statements.Add(insertLog);
			// Reads back the auto-increment id of the row just inserted, because the sub-step rows
			// written inside the change refer to log_id.
			newLog.Statements.Add(new LANNENEX.MySQL.Statements.RawStatement(this, "SELECT c_id INTO log_id" + logOfChange));
			this.CreateProcedureStatement.Statements.Add(newLog);

			// A new log row leaves completed_timestamp NULL from the reset above, so its change
			// runs. A finished change has a time here and is skipped whole.
			IfStatement notCompleted = new IfStatement(this, new IsNull(this, new IdentifierExpression(this, "completed_timestamp")));
			notCompleted.Statements.Add(new LANNENEX.MySQL.Statements.RawStatement(this, sql));
			// Runs only after the change's SQL. If that SQL raises an error, the procedure stops
			// before this line, the timestamp stays NULL, and the next run resumes using the
			// sub-step rows already written.
			notCompleted.Statements.Add(new LANNENEX.MySQL.Statements.RawStatement(this, "UPDATE " + LOG_TABLE + " SET c_u_timeStamp = NOW() WHERE c_id = log_id" + this.Delimiter + this.NewLine));
			this.CreateProcedureStatement.Statements.Add(notCompleted);
		}

		/// <summary>
		/// Wraps one generated statement so the installer runs it at most once per log entry. Each
		/// call takes the next SubStep number, checks whether t_lannenex_u_sublog already has a row for
		/// (log_id, SubStep), and when there is none runs the code and then records that number. A
		/// rerun that finds the row skips the code. Because the number is assigned in call order,
		/// the order of calls is the identity of each step: inserting, removing or reordering a
		/// call shifts every later number.
		/// </summary>
		private LANNENEX.MySQL.Statement WrapIfNotSubstepExecuted(string code)
		{
			// No number is taken here, so statements built while UseStep is false do not shift the
			// numbering of wrapped ones.
			if (!this.UseStep)
				return (new LANNENEX.MySQL.Statements.RawStatement(this, code));

			#region

			//IF (SELECT COUNT(*) FROM t_lannenex_u_sublog WHERE t_lannenex_u_sublog.c_r_log = log_id AND t_lannenex_u_sublog.c_u_subNumber = 23) = 0 THEN
			//	INSERT INTO t_lannenex_u_sublog
			//		(c_r_log, c_u_subNumber, c_u_timeStamp)
			//  VALUES
			//    (log_id, 23, NOW());
			//  body
			//ELSE
			//  BEGIN
			//  END;
			//END IF;
			SelectExpression countSubLogExpression = new SelectExpression(this, new CountExpression(this), SUBLOG_TABLE, new BinaryExpression(this, "AND", new BinaryExpression(this, "=", new IdentifierExpression(this, "c_r_log"), new IdentifierExpression(this, "log_id")), new BinaryExpression(this, "=", new IdentifierExpression(this, "c_u_subNumber"), new IntegerLiteralExpression(this, this.SubStep))));
			// The check above and this insert use the same SubStep value, since the counter only
			// moves after both are built.
			LANNENEX.MySQL.Statements.InsertStatement insertModelLogExpression = new LANNENEX.MySQL.Statements.InsertStatement(this, SUBLOG_TABLE);
			insertModelLogExpression.AddColumns("c_r_log", "c_u_subNumber", "c_u_timeStamp");
			insertModelLogExpression.AddRow(new IdentifierExpression(this, "log_id"), new IntegerLiteralExpression(this, this.SubStep), new FunctionCallExpression(this, "NOW"));
			IfStatement statement = new IfStatement(this, new BinaryExpression(this, "=", countSubLogExpression, new IntegerLiteralExpression(this, 0)));
			// The code is placed before the sublog insert. If the code fails, no sub-step row is
			// written and a rerun tries it again.
			statement.Statements.Add(new LANNENEX.MySQL.Statements.RawStatement(this, code));
			statement.Statements.Add(insertModelLogExpression);
			// The first wrapped statement of a change gets 0 and the next gets 1. Each helper
			// below that wraps a statement takes one number per call.
			this.SubStep++;
			return statement;

			#endregion
		}

		public string AddConstraint(EConstraint type, CSQLColumn column)
		{
			// The constraint name comes from the model's naming rules with the constraint type's
			// text ("ck_", "fk_" and so on) as its first argument. Drop uses the same arguments,
			// so the name it drops matches the one added.
			string name = column.Model.Naming.DbNaming.ConstraintName(type.ToString(), new CDBNamingArgs(column.Model.ModelInfo.Prefix, column.Table.Type, column.Table.Name, column.Type, column.Name));

            // The type text and "constraint" are joined with no space, giving a header such as "--
            // Add fk_constraint: on <table>.<column> as <name>".
            string code = "-- Add " + type.ToString() + "constraint: on " + column.Table.MakeName() + "." + column.MakeName() + " as " + name + NewLine;
			switch (type)
			{
				case EConstraint.ck_: return code + AddCheckConstraint(column, name);
				case EConstraint.df_: return code + AddDefaultConstraint(column, name);
				case EConstraint.fk_: return code + AddForeignKeyConstraint(column, name);
				case EConstraint.ix_: return code + AddUniqueConstraint(column, name);
				case EConstraint.xk_: return code + AddExternalForeignKeyConstraint(column, name);
				default:
					// Raised for any EConstraint value outside the five handled cases.
					throw new ArgumentOutOfRangeException("type");
			}
		}

		public string DropConstraint(EConstraint type, CSQLColumn column)
		{
			// Built exactly as in AddConstraint, so dropping finds the name that adding created.
			string name = column.Model.Naming.DbNaming.ConstraintName(type.ToString(), new CDBNamingArgs(column.Model.ModelInfo.Prefix, column.Table.Type, column.Table.Name, column.Type, column.Name));

			string code = "-- Drop " + type.ToString() + "constraint: on " + column.Table.MakeName() + "." + column.MakeName() + NewLine;
			switch (type)
			{
				case EConstraint.ck_: return code + DropCheckConstraint(column, name);
				case EConstraint.df_: return code + DropDefaultConstraint(column, name);
				case EConstraint.fk_: return code + DropForeignKeyConstraint(column, name);
				case EConstraint.ix_: return code + DropUniqueConstraint(column, name);
				case EConstraint.xk_: return code + DropExternalForeignKeyConstraint(column, name);
				default:
					throw new ArgumentOutOfRangeException("type");
			}
		}

		public string CreateTable(CSQLTable table)
		{
			CreateTableStatement model = new CreateTableStatement(this, table);
			model.TableOptions.Add(new LANNENEX.MySQL.TableOptions.EngineTableOption(this, LANNENEX.MySQL.TableOptions.EngineEnum.InnoDB.ToString()));
			// The header comment stays outside the wrapper and is written even when a rerun skips
			// the statement.
			return "-- Create table: " + table.MakeName() + NewLine + WrapIfNotSubstepExecuted(model.ToString()).ToString();
		}

		public string AddColumn(CSQLColumn column)
		{
			return "-- Add column: " + column.Table.MakeName() + "." + column.MakeName() + NewLine + WrapIfNotSubstepExecuted(new LANNENEX.MySQL.Statements.AlterTableStatement(this, column.Table.MakeName(), new AddColumn(this, column)).ToString()).ToString();
		}

		public string AlterColumn(CSQLColumn column)
		{
			// MODIFY COLUMN rewrites the whole column definition from the column object.
			return "-- Alter column: " + column.Table.MakeName() + "." + column.MakeName() + NewLine + WrapIfNotSubstepExecuted(new LANNENEX.MySQL.Statements.AlterTableStatement(this, column.Table.MakeName(), new ModifyColumn(this, column)).ToString()).ToString();
		}
		public string ResizeColumn(CSQLColumn column)
		{
			// Resizing is done as a full MODIFY COLUMN, so it takes one sub-step just like an
			// alter.
			return AlterColumn(column);
		}
		public string CreateIndex(CSQLIndex index)
		{
			List<IdentifierExpression> expressions = new List<IdentifierExpression>();
			// Index columns keep their order in the index.
			foreach (CSQLIndexColumn indexColumn in index.IndexColumns)
				expressions.Add(new IdentifierExpression(this, indexColumn.Column.MakeName()));

            return "-- Create index: " + index.MakeName() + NewLine + WrapIfNotSubstepExecuted(new CreateIndexStatement(this, index.Unique, index.MakeName(), index.Table.MakeName(), expressions).ToString()).ToString();
		}
		public string DropTable(CSQLTable table)
		{
            return "-- Drop table: " + table.MakeName() + NewLine + WrapIfNotSubstepExecuted(new LANNENEX.MySQL.Statements.DropTableStatement(this, table.MakeName()).ToString()).ToString();
		}

		public string DropColumn(CSQLColumn column)
		{
            return "-- Drop column: " + column.Table.MakeName() + "." + column.MakeName() + NewLine + WrapIfNotSubstepExecuted(new LANNENEX.MySQL.Statements.AlterTableStatement(this, column.Table.MakeName(), new DropColumn(this, column.MakeName())).ToString()).ToString();
		}
        
		public string DropIndex(CSQLIndex index)
		{
			string dropCode = string.Empty;

			// Drops the foreign key, external and unique constraints on each indexed column first.
			// MySQL refuses to drop an index that a foreign key constraint needs.
			foreach (CSQLIndexColumn indexColumn in index.IndexColumns)
			{
				if (indexColumn.Column.IsFK)
					dropCode += DropConstraint(EConstraint.fk_, indexColumn.Column);

				if (indexColumn.Column.IsExternalRef)
					dropCode += DropConstraint(EConstraint.xk_, indexColumn.Column);

				if (indexColumn.Column.Unqiue)
					dropCode += DropConstraint(EConstraint.ix_, indexColumn.Column);
			}

			dropCode += DropIndexExecute(index);

			// Re-adds the constraints after the index is gone, unique first, then foreign key,
			// then external. Each one takes its own sub-step number.
			foreach (CSQLIndexColumn indexColumn in index.IndexColumns)
			{
				if (indexColumn.Column.Unqiue)
					dropCode += AddConstraint(EConstraint.ix_, indexColumn.Column);

				if (indexColumn.Column.IsFK)
					dropCode += AddConstraint(EConstraint.fk_, indexColumn.Column);

				if (indexColumn.Column.IsExternalRef)
					dropCode += AddConstraint(EConstraint.xk_, indexColumn.Column);
			}

			return dropCode;
		}

		protected string DropIndexExecute(CSQLIndex index)
		{
			// Drops the index with ALTER TABLE ... DROP INDEX on the index's table.
			return "-- Drop index: " + index.MakeName() + NewLine + WrapIfNotSubstepExecuted(new LANNENEX.MySQL.Statements.AlterTableStatement(this, index.Table.MakeName(), new DropIndexKey(this, IndexKeyEnum.INDEX, index.MakeName())).ToString()).ToString();
		}

		public string RenameTable(CSQLTable table, string newTableName, bool renameRelated)
		{
			string rename = "";

			// With renameRelated, constraints are dropped under the old table name, the table is
			// renamed, and they are added again on a copy of the table under the new name. Each
			// statement takes a sub-step in this order.
			if (renameRelated)
				rename += DropConstraints(table);

            // The new name is built from newTableName and the table's current State.
            rename += "-- Rename table: " + table.MakeName() + " to " + table.MakeName(newTableName, table.State) + NewLine + WrapIfNotSubstepExecuted(new LANNENEX.MySQL.Statements.AlterTableStatement(this, table.MakeName(), new RenameTable(this, table.MakeName(newTableName, table.State))).ToString()).ToString();

			if (renameRelated)
				rename += AddConstraints(CSQLDDL.DuplicateTable(table, newTableName));

			return rename;
		}

		public string RenameColumn(CSQLColumn column, string newColumnName, bool renameRelated)
		{
			string rename = "";

			if (renameRelated)
				rename += DropConstraints(column);

            // CHANGE COLUMN renames the column and restates its definition in one statement.
            rename += "-- Rename column: in " + column.Table.MakeName() + " from " + column.MakeName() + " to " + column.MakeName(newColumnName) + NewLine + WrapIfNotSubstepExecuted(new LANNENEX.MySQL.Statements.AlterTableStatement(this, column.Table.MakeName(), new ChangeColumn(this, column, newColumnName)).ToString()).ToString();

			if (renameRelated)
				rename += AddConstraints(CSQLDDL.DuplicateColumn(column, newColumnName));

			return rename;
		}

		public string DropView(CSQLView view)
		{
            return "-- Drop view: " + view.MakeName() + NewLine + WrapIfNotSubstepExecuted(new LANNENEX.MySQL.Statements.DropViewStatement(this, view.MakeName(), true).ToString()).ToString();
		}
        public string CreateView(CSQLView view)
        {
			// This local list hides the Statements field. It collects the helper views that must
			// exist before the main view.
			List<LANNENEX.MySQL.Statements.CreateViewStatement> Statements = new List<LANNENEX.MySQL.Statements.CreateViewStatement>();
            string viewName = view.MakeName();
			
			view.UpdateTextTags();

			// The main SELECT reads the FromTable under the alias t. The selection list starts
			// null and is filled from the view columns below.
			SelectExpression expression = new SelectExpression(this, null, new TableReference(this, view.FromTable.MakeName(), "t"), null);

			expression.Distinct = view.Distinct ? DistinctEnum.DISTINCT : (DistinctEnum?)null;
			LANNENEX.MySQL.Statements.CreateViewStatement viewStatement = new LANNENEX.MySQL.Statements.CreateViewStatement(this, viewName, expression, new string[0]);

			#region Add columns

			// Column names and selection expressions are added in the same loop, so the view's
			// column list lines up with its SELECT list by position.
			foreach (CSQLViewColumn column in view.Columns)
			{
				viewStatement.Columns.Add(new IdentifierExpression(this, column.Name));

				// A PostProcess of exactly "{0}" means a plain column: it selects alias.target,
				// where the alias is the join's name or t when that name is empty. Any other
				// PostProcess is written as raw SQL.
				if (column.PostProcess == "{0}")
					expression.SelectionExpressions.Add(new IdentifierExpression(this, new IdentifierExpression(this, string.Empty.Equals(column.Join.Name) ? "t" : column.Join.Name), column.MakeTargetName()));
				else
					expression.SelectionExpressions.Add(new RawExpression(this, column.PostProcess));
			}

			#endregion

			#region Join all tables

			//SELECT t.sub_day
			//FROM t_scm_o_orderset_de_rel_r_01258
			// INNER JOIN t_scm_o_orderset_r_61903                            => Join.Chain
			//   INNER JOIN t_scm_o_day_r_00177                               => Join.Chain
			//     ON t_scm_o_orderset_r_61903.sub_3_r_01821 = t_scm_o_day_r_00177.c_id => (Add Only the relation (no table is avaible),
			//   ON t_scm_o_orderset_de_rel_r_01258.super_1_r_01822 = t_scm_o_orderset_r_61903.c_id

			foreach (CSQLJoin join in view.Joins)
			{
				if (join.IsFrom) //the main
					continue;

				// A chain with fewer than two entries has nothing to join through, so it adds no
				// join.
				if (join.Chain.Count < 2) //true data join
					continue;

				//create subselect view
				TableReference referenceTable;

                // A chain longer than two goes through link tables, so it is wrapped in a helper
                // view. For a five-entry chain the loop below runs with index 3, joining Chain[3]
                // on Chain[3].col = Chain[4].col, then with index 1, joining Chain[1] on
                // Chain[1].col = Chain[2].col.
                if (join.Chain.Count > 2)
				{
					//get the relational table!
					SelectExpression subExpression = new SelectExpression(this, 
						new IdentifierExpression(this, new IdentifierExpression(this, join.Chain[1].MakeName()), join.Chain[1].MakeColumnName()),
						join.MakeName(),
						null);
					// The first output column is named after Chain[1]'s column, so the outer join
					// condition below can use the same column name on a helper view and on a plain
					// table.
					subExpression.As.Add(new IdentifierExpression(this, join.Chain[1].MakeColumnName()));

					foreach (CSQLViewColumn column in view.ColumnsOfJoin(join))
						subExpression.AddSelectAs(new IdentifierExpression(this, new IdentifierExpression(this, join.MakeName()), column.MakeTargetName()), column.MakeTargetName());

					for (int index = join.Chain.Count - 2; index > 0; index -= 2)
					{
						JoinTable joinTable;
						// Each pass wraps the current first table reference in a new join, so the
						// joins nest around the join's own table.
						subExpression.TableReferences[0] = joinTable = new JoinTable(this, subExpression.TableReferences[0], new TableReference(this, join.Chain[index].MakeName()));
						joinTable.JoinOn = new BinaryExpression(this, "=", new IdentifierExpression(this, new IdentifierExpression(this, join.Chain[index].MakeName()), join.Chain[index].MakeColumnName()), new IdentifierExpression(this, new IdentifierExpression(this, join.Chain[index + 1].MakeName()), join.Chain[index + 1].MakeColumnName()));
					}

					// Leading 'v' characters of the view name are replaced by "vi" and the helper
					// count is appended, so view vw_orders gets helpers viw_orders_0, viw_orders_1
					// and so on. OR REPLACE lets each run redefine them.
					LANNENEX.MySQL.Statements.CreateViewStatement subViewStatement = new LANNENEX.MySQL.Statements.CreateViewStatement(this, "vi" + viewName.TrimStart('v') + "_" + Statements.Count, subExpression, subExpression.As.ToArray());
					subViewStatement.OrReplace = true;
					Statements.Add(subViewStatement);
					// The helper view is aliased with the join's name, so outer column references
					// written as join.Name.column still work.
					referenceTable = new TableReference(this, subViewStatement.ViewName, join.Name);
				}
				else
					referenceTable = new TableReference(this, join.MakeName(), join.Name);

				JoinTable table;
                expression.TableReferences[0] = table = new JoinTable(this, expression.TableReferences[0], referenceTable);
                // Joins that are not mandatory are marked outer. Mandatory joins leave both Right
                // and Outer unset.
                table.Right = join.Mandatory ? null : (bool?)false;
                if (table.Right.HasValue && !table.Right.GetValueOrDefault())
                    table.Outer = true;
                // Joins the alias's Chain[1] column to t's Chain[0] column.
                table.JoinOn = new BinaryExpression(this, "=", new IdentifierExpression(this, new IdentifierExpression(this, join.Name), join.Chain[1].MakeColumnName()), new IdentifierExpression(this, new IdentifierExpression(this, "t"), join.Chain[0].MakeColumnName()));
            }

			#endregion

			#region Filter

			// A null or empty Where adds no WHERE clause.
			if ((view.Where != null) && (view.Where != string.Empty))
				expression.WhereCondition = new RawExpression(this, view.Where);

			foreach (string group in view.GroupBy)
                expression.GroupBy.Add(new LANNENEX.MySQL.GroupBy(this, new RawExpression(this, group), null));

			#endregion

            string viewCode = "-- Create view" + NewLine;
			// Helper views are created before the main view, each in its own sub-step, because the
			// main view's SELECT reads from them.
			foreach(LANNENEX.MySQL.Statements.CreateViewStatement stat in Statements)
				viewCode += WrapIfNotSubstepExecuted(stat.ToString(string.Empty)).ToString();

            viewCode += WrapIfNotSubstepExecuted(viewStatement.ToString(string.Empty)).ToString();

            return viewCode;
        }

		public string Comment(string comment)
		{
            return "/**" + NewLine + " * " + comment.Replace(NewLine, NewLine + " * ") + NewLine + " **/" + NewLine;
		}

		/// <summary>
		/// Resolves a lannenex ID to its database id through t_lannenex_u_object. AlwaysBracket keeps it a
		/// scalar subquery when it is used as a value. If no row is found, the subquery yields
		/// NULL.
		/// </summary>
		protected Expression f_lannenex_u_dbID(string tbl, string instance)
		{
			//(SELECT c_u_dbID FROM t_lannenex_u_object WHERE (c_u_tableName = `tbl` AND c_u_lannenexID = `instance`))
			SelectExpression dbIDSelectExpression = new SelectExpression(this, new IdentifierExpression(this, "c_u_dbID"), OBJECT_TABLE, 
				new BinaryExpression(this, "AND", 
					new BinaryExpression(this, "=", new IdentifierExpression(this, "c_u_tableName"), new StringLiteralExpression(this, tbl)),
					new BinaryExpression(this, "=", new IdentifierExpression(this, "c_u_lannenexID"), new StringLiteralExpression(this, instance))));

			dbIDSelectExpression.AlwaysBracket = true;
			return dbIDSelectExpression;
		}

		protected Expression QuoteData(CSQLColumn column, string data)
		{
			// A null cell becomes SQL NULL rather than a quoted string.
			if (data == null)
				return new LANNENEX.MySQL.Expressions.Null(this);

			// Foreign-key data holds the target row's lannenex ID, so it is translated into that row's
			// database id at install time.
			if (column.IsFK)
				return this.f_lannenex_u_dbID(column.Table.MakeName(column.TargetName, "t", "u"), data);

			return new StringLiteralExpression(this, data);
		}

		protected IfStatement RowDoesNotExist(string name, string lannenexID)
		{
			//IF (SELECT count(*) FROM t_lannenex_u_object WHERE c_u_tableName = name AND c_u_lannenexID = lannenexID) = 0
			SelectExpression countExpression = new SelectExpression(this, new CountExpression(this), OBJECT_TABLE, new BinaryExpression(this, "AND", new BinaryExpression(this, "=", new IdentifierExpression(this, "c_u_tableName"), new StringLiteralExpression(this, name)), new BinaryExpression(this, "=", new IdentifierExpression(this, "c_u_lannenexID"), new StringLiteralExpression(this, lannenexID))));
			// True only when the object table has no row for this table and lannenex ID.
			return new IfStatement(this, new BinaryExpression(this, "=", countExpression, new IntegerLiteralExpression(this, 0)));
		}

		protected IfStatement RowExistsWithState(string name, string lannenexID, string state)
		{
			//IF (SELECT count(*) FROM t_lannenex_u_object WHERE c_u_tableName = name AND c_u_lannenexID = lannenexID AND c_u_state = state) = 1
			SelectExpression countExpression = new SelectExpression(this, new CountExpression(this), OBJECT_TABLE, new MultipleBinaryExpression(this, "AND", new BinaryExpression(this, "=", new IdentifierExpression(this, "c_u_tableName"), new StringLiteralExpression(this, name)), new BinaryExpression(this, "=", new IdentifierExpression(this, "c_u_lannenexID"), new StringLiteralExpression(this, lannenexID)), new BinaryExpression(this, "=", new IdentifierExpression(this, "c_u_state"), new StringLiteralExpression(this, state))));
			// Tests for exactly one row. The unique key on (c_u_tableName, c_u_lannenexID) allows
			// no more than one, so the count is 0 or 1.
			return new IfStatement(this, new BinaryExpression(this, "=", countExpression, new IntegerLiteralExpression(this, 1)));
		}

		public string InsertRow(CSQLTable table, CSQLDataRow row)
		{
			//INSERT INTO 't_scm_o_suboptions'
			//  (c_u_optionLannenexID, c_u_subLannenexID)
			//VALUES
			//  ('130f33a9-031a-4f0c-9495-93c19ba605bf', '651644c1-6b0e-4023-9625-8bc773dc55f7');
			//INSERT INTO t_lannenex_u_object
			//  (c_u_tableName, c_u_lannenexID, c_u_dbID, c_u_state)
			//SELECT
			//  't_scm_u_style', '64e6ee4f-9bf7-4703-98c2-5dcbb0ecc487', LAST_INSERT_ID(), 'i';

            LANNENEX.MySQL.Statements.InsertStatement subtypeInsertStatement = new LANNENEX.MySQL.Statements.InsertStatement(this, table.MakeName());
			List<Expression> columnData = new List<Expression>();

			//build the insert templates from the row templates, all columns are filled in, but only the mandatory's are added
			for (int index = 0; index < row.Columns.Count; index++)
			{
				// A mandatory column takes its data. An optional column with a non-empty default
				// takes that default as raw SQL. Any other column is left out, with column set to
				// null to mark it. Example: mandatory A holding 'x', optional B with default 0,
				// optional C without one gives INSERT (A, B) VALUES ('x', 0).
				CSQLDataColumn column = row.Columns[index];
				if (column.IsMandatory)
					columnData.Add(this.QuoteData(column.Column, column.Data));
				else if (column.Column.Default != null && !string.Empty.Equals(column.Column.Default))
					columnData.Add(new RawExpression(this, column.Column.Default));
				else
					column = null;

				if (column != null)
					subtypeInsertStatement.AddColumns(column.Column.MakeName());
			}

			// Exactly one row, built from columnData in the same order as the column names added
			// above.
			subtypeInsertStatement.AddRow(columnData.ToArray());

			// The insert is skipped when the object table already records this lannenex ID for this
			// table. This guards reruns even outside the sub-step tracking.
			IfStatement ifExists = this.RowDoesNotExist(table.MakeName(), row.InstanceID);
			ifExists.Statements.Add(subtypeInsertStatement);

			// The mapping insert follows the table insert in the same IF, so LAST_INSERT_ID()
			// returns the auto-increment id that insert just produced.
			subtypeInsertStatement = new LANNENEX.MySQL.Statements.InsertStatement(this, OBJECT_TABLE);
			ifExists.Statements.Add(subtypeInsertStatement);
			subtypeInsertStatement.AddColumns("c_u_tableName", "c_u_lannenexID", "c_u_dbID", "c_u_state");
			subtypeInsertStatement.SelectExpression = new SelectExpression(this);
			subtypeInsertStatement.SelectExpression.SelectionExpressions.Add(new StringLiteralExpression(this, table.MakeName()));
			subtypeInsertStatement.SelectExpression.SelectionExpressions.Add(new StringLiteralExpression(this, row.InstanceID));
			subtypeInsertStatement.SelectExpression.SelectionExpressions.Add(new FunctionCallExpression(this, "LAST_INSERT_ID"));
			// State 'i' is what UpdateRow requires before it updates this instance.
			subtypeInsertStatement.SelectExpression.SelectionExpressions.Add(new StringLiteralExpression(this, "i"));

			// The existence check, the table insert and the mapping insert form one sub-step.
			return (this.WrapIfNotSubstepExecuted(ifExists.ToString(string.Empty))).ToString(string.Empty);
		}

		public string UpdateRow(CSQLTable table, CSQLDataRow row)
		{
			// Updates run only for instances whose object-table row has state 'i'.
			IfStatement ifExists = this.RowExistsWithState(table.MakeName(), row.InstanceID, "i");

			foreach (CSQLDataColumn column in row.Columns)
				if (column.Data != null && (column.Column.Default == null || (column.Column.Default != null && column.Column.Default.CompareTo(column.Data) != 0)))
				{
					LANNENEX.MySQL.Statements.UpdateStatement update = new LANNENEX.MySQL.Statements.UpdateStatement(this, new TableReference(this, table.MakeName()));
					update.SetExpressions.Add(new BinaryExpression(this, "=", new IdentifierExpression(this, column.Column.MakeName()), this.QuoteData(column.Column, column.Data)));
					// The target row is found by translating the instance's lannenex ID through
					// the object table into its c_id.
					update.WhereCondition = new BinaryExpression(this, "=", new IdentifierExpression(this, C_ID), this.f_lannenex_u_dbID(table.MakeName(), row.InstanceID));
					ifExists.Statements.Add(update);
				}

			//Just so we never have an empty if
			if (ifExists.Statements.Count <= 0)
				ifExists.Statements.Add(new LANNENEX.MySQL.Statements.RawStatement(this, "-- No columns needs updating for instance = " + row.InstanceID + NewLine));

			return (this.WrapIfNotSubstepExecuted(ifExists.ToString(string.Empty)).ToString(string.Empty));
		}

		public string AddConstraints(CSQLTable table)
		{
			string create = string.Empty;
			// Indexes first, then the constraints of each column in the order unique, default,
			// check, foreign key, external. Each call takes one or more sub-step numbers.
			foreach (CSQLIndex index in table.Indexes)
				create += CreateIndex(index);

			foreach (CSQLColumn column in table.Columns)
			{
				if (column.Unqiue)
					create += AddConstraint(EConstraint.ix_, column);

				if (column.Default != null)
					create += AddConstraint(EConstraint.df_, column);

				if (column.Constraint != null)
					create += AddConstraint(EConstraint.ck_, column);

				if (column.IsFK)
					create += AddConstraint(EConstraint.fk_, column);

				if (column.IsExternalRef)
					create += AddConstraint(EConstraint.xk_, column);
			}

			return create;
		}

		public string AddConstraints(CSQLColumn column)
		{
			string create = string.Empty;
			// Same order as the table version, limited to the indexes CSQLDDL reports for this
			// column.
			foreach (CSQLIndex index in CSQLDDL.ColumnIndexes(column))
				create += CreateIndex(index);

			if (column.Unqiue)
				create += AddConstraint(EConstraint.ix_, column);

			if (column.Default != null)
				create += AddConstraint(EConstraint.df_, column);

			if (column.Constraint != null)
				create += AddConstraint(EConstraint.ck_, column);

			if (column.IsFK)
				create += AddConstraint(EConstraint.fk_, column);

			if (column.IsExternalRef)
				create += AddConstraint(EConstraint.xk_, column);

			return create;
		}

		public string DropConstraints(CSQLTable table)
		{
			string drop = string.Empty;
			// Constraint kinds are dropped in the order foreign key, external, unique, default,
			// check, and the table's indexes only afterwards.
			foreach (CSQLColumn column in table.Columns)
			{
				if (column.IsFK)
					drop += DropConstraint(EConstraint.fk_, column);

				if (column.IsExternalRef)
					drop += DropConstraint(EConstraint.xk_, column);

				if (column.Unqiue)
					drop += DropConstraint(EConstraint.ix_, column);

				if (column.Default != null)
					drop += DropConstraint(EConstraint.df_, column);

				if (column.Constraint != null)
					drop += DropConstraint(EConstraint.ck_, column);
			}

			foreach (CSQLIndex index in table.Indexes)
				drop += DropIndexExecute(index);

			return drop;
		}

		public string DropConstraints(CSQLColumn column)
		{
			string drop = string.Empty;

			if (column.IsFK)
				drop += DropConstraint(EConstraint.fk_, column);

			if (column.IsExternalRef)
				drop += DropConstraint(EConstraint.xk_, column);

			if (column.Unqiue)
				drop += DropConstraint(EConstraint.ix_, column);

			if (column.Default != null)
				drop += DropConstraint(EConstraint.df_, column);

			if (column.Constraint != null)
				drop += DropConstraint(EConstraint.ck_, column);

			// hier worden alle indexen verwijderd van de kolom
			List<CSQLIndex> searchIndexes = column.Table.Indexes.FindAll(new CSQLIndexFinder(column).Find);
			foreach (CSQLIndex index in searchIndexes)
				drop += DropIndexExecute(index);

			return drop;
		}

		protected string AddCheckConstraint(CSQLColumn column, string name)
        {
            // The name argument is not part of this statement. MySQL chooses the check
            // constraint's name.
            return (this.WrapIfNotSubstepExecuted(new LANNENEX.MySQL.Statements.AlterTableStatement(this, column.Table.MakeName(), new AddConstraint(this, new Check(this, new RawExpression(this, column.Constraint)))).ToString()).ToString());
        }

		protected string AddDefaultConstraint(CSQLColumn column, string name)
		{
            // A default is added by restating the whole column with MODIFY COLUMN, which includes
            // the column's default.
            return (this.WrapIfNotSubstepExecuted(new LANNENEX.MySQL.Statements.AlterTableStatement(this, column.Table.MakeName(), new ModifyColumn(this, column)).ToString()).ToString());
		}

		protected string AddForeignKeyConstraint(CSQLColumn column, string name)
		{
             ForeignKeyConstraint keyConstraint = new ForeignKeyConstraint(this, name, null);
            keyConstraint.ColumnNames.Add(new IdentifierExpression(this, column.MakeName()));
            ReferenceDefinition referenceDefinition = keyConstraint.ReferenceDefinition;
			// The referenced table name is built from the prefix and TargetName with the parts "t"
			// and "u", and the referenced column from "c" and "id", so the key points at the
			// target table's id column.
			referenceDefinition.TableName = new IdentifierExpression(base.MySQL, column.Model.Naming.DbNaming.TableName("t", column.Model.ModelInfo.Prefix, "u", column.TargetName));
			referenceDefinition.ColumnNames.Add(new IdentifierExpression(base.MySQL, column.Model.Naming.DbNaming.ColumnName("c", "id", "")));
            AlterTableStatement alterTableStatement = new AlterTableStatement(this, column.Table.MakeName(), new AddConstraint(this, keyConstraint));
            return (this.WrapIfNotSubstepExecuted(alterTableStatement.ToString()).ToString());
		}

		protected string AddUniqueConstraint(CSQLColumn column, string name)
		{
			UniqueConstraint uniqueConstraint = new UniqueConstraint(this, name);
            // The unique constraint is written with the INDEX keyword.
            uniqueConstraint.IndexKey = new IndexKeyEnum?(IndexKeyEnum.INDEX);
            uniqueConstraint.ColumnNames.Add(new IdentifierExpression(this, column.MakeName()));
            AlterTableStatement alterTableStatement = new AlterTableStatement(this, column.Table.MakeName(), new AddConstraint(this, uniqueConstraint));
            return (this.WrapIfNotSubstepExecuted(alterTableStatement.ToString()).ToString());
		}

		protected string DropCheckConstraint(CSQLColumn column, string name)
		{
            // Only an SQL comment is written, yet it is still wrapped, so it takes a sub-step
            // number and records a sublog row.
            return (this.WrapIfNotSubstepExecuted(new LANNENEX.MySQL.Statements.RawStatement(this, "-- MySQL does not implement check constraints yet" + NewLine).ToString()).ToString());
		}

		protected string DropDefaultConstraint(CSQLColumn column, string name)
		{
			ModifyColumn modifyColumn = new ModifyColumn(this, column);
			// The same full MODIFY COLUMN as when adding, but with the default cleared.
			modifyColumn.Definition.Default = null;

            return (this.WrapIfNotSubstepExecuted(new LANNENEX.MySQL.Statements.AlterTableStatement(this, column.Table.MakeName(), modifyColumn).ToString()).ToString());
		}

		protected string DropForeignKeyConstraint(CSQLColumn column, string name)
		{
            // Drops by the generated name, which must match the name used when the key was added.
            return (this.WrapIfNotSubstepExecuted(new LANNENEX.MySQL.Statements.AlterTableStatement(this, column.Table.MakeName(), new DropForeignKey(this, name)).ToString()).ToString());
		}

		protected string DropUniqueConstraint(CSQLColumn column, string name)
		{
            return (this.WrapIfNotSubstepExecuted(new AlterTableStatement(this, column.Table.MakeName(), new DropIndexKey(this, IndexKeyEnum.INDEX, name)).ToString()).ToString());
		}

		protected string AddExternalForeignKeyConstraint(CSQLColumn column, string name)
		{
            ForeignKeyConstraint keyConstraint = new ForeignKeyConstraint(this, name, null);
            keyConstraint.ColumnNames.Add(new IdentifierExpression(this, column.MakeName()));
            ReferenceDefinition referenceDefinition = keyConstraint.ReferenceDefinition;
			// External references point at ExtTable and ExtColumn exactly as given, without the
			// model's naming rules.
			referenceDefinition.TableName = new IdentifierExpression(base.MySQL, column.ExtTable);
			referenceDefinition.ColumnNames.Add(new IdentifierExpression(base.MySQL, column.ExtColumn));
            AlterTableStatement alterTableStatement = new AlterTableStatement(this, column.Table.MakeName(), new AddConstraint(this, keyConstraint));
            return (this.WrapIfNotSubstepExecuted(alterTableStatement.ToString()).ToString());
		}

		protected string DropExternalForeignKeyConstraint(CSQLColumn column, string name)
		{
			// Shares the foreign key drop, since external references are added as ordinary foreign
			// keys.
			return this.DropForeignKeyConstraint(column, name);
		}

		#endregion

        /// <summary>
        /// The ISQL member forwards to the SafeName of the MySQL base class.
        /// </summary>
        string ISQL.SafeName(string name) {
            return this.SafeName(name);
        }
    }
}
