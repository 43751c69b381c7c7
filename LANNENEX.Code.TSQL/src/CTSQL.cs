/*
 * Builds T-SQL script text from model objects (tables, columns, indexes, views and seed data
 * rows); nothing is executed here, and every public method returns a string that callers
 * concatenate into a larger script. Most statements are guarded by an if exists / if not exists
 * probe against sysobjects, syscolumns or sysindexes, so a script can run against a database
 * already partly at the target shape. DropTable and DropColumn rename objects to a "d" name
 * instead of removing them. Seed rows are tracked in t_lannenex_u_object, so inserts happen once
 * and updates apply only while a row's state is 'i'. The protected helpers ExecuteScope,
 * AlterColumnInner, MapType and MapDataType supply the shared fragments.
 */
using System;
using System.Collections.Generic;

using LANNENEX.SQL;
using LANNENEX.Engine;

namespace LANNENEX.Code.TSQL
{
	public class CTSQL : ISQL
	{
		# region unique numbers

		/// <summary>
		/// Backing counter for UniqueNumber; it starts at 0 for each CTSQL instance.
		/// </summary>
		private int					_uniqueNumber			= 0;
		/// <summary>
		/// Reading this property has a side effect: it returns the current counter and then
		/// increments it, so three reads give 0, 1, 2.
		/// </summary>
		protected int UniqueNumber
		{
			get { return _uniqueNumber++; }
		}

		#endregion

		#region db updating methods

		/// <summary>
		/// Emits a single guarded create table statement. Constraints and indexes are not part of
		/// it and come from AddConstraints.
		/// </summary>
		public string CreateTable(CSQLTable table)
		{
			string sql = string.Empty;

			// A T-SQL if governs only the next statement, so the trailing space lets the create
			// table below become that statement and be skipped when the table already exists.
			sql = TableExists(false, table.MakeName());
			sql+="\r\n  create table [" + table.MakeName() + "]\r\n  (\r\n";

			string columns = string.Empty;
			foreach(CSQLColumn column in table.Columns)
			{
				// Each column renders as name, mapped type, optional size and scale, specifiers
				// and nullability. For example, a decimal column with size 10, scale 2, no
				// specifiers and Nullable false gives "[name] decimal(10,2) not null". The first
				// column gets no leading comma.
				columns+=(columns != string.Empty ? ",\r\n    " : "    ") + "[" + column.MakeName() + "] " + MapDataType(column.DataType) + (column.HasDataSize ? "(" + column.DataSize.ToString() + (column.HasDataScale ? "," + column.DataScale.ToString() : "") + ")" : "") + " " + (column.Specifiers != string.Empty ? column.Specifiers + " " : "") + (column.Nullable ? "null" : "not null");
			}

			sql+=columns + "\r\n  )\r\n";
			
			return sql;
		}

		/// <summary>
		/// The column is always added as null first. A not null column without a default cannot be
		/// added to a table that already has rows, so tightening to not null is left to
		/// AlterColumn.
		/// </summary>
		public string AddColumn(CSQLColumn column)
		{
			string sql = ColumnExists(false, column.Table.MakeName(), column.MakeName());
			sql+="\r\n  alter table [" + column.Table.MakeName() + "] add [" + column.MakeName() + "] " + MapDataType(column.DataType) + (column.HasDataSize ? "(" + column.DataSize.ToString() + (column.HasDataScale ? "," + column.DataScale.ToString() : "") + ")" : "") + " " + (column.Specifiers != string.Empty ? column.Specifiers + " " : "") + "null\r\n";
			if(!column.Nullable)
			{
				sql+=AlterColumn(column);
			}
			return sql;
		}

		/// <summary>
		/// For a non-nullable column this builds a runtime choice: if no row holds null, the column
		/// is altered to not null; otherwise the else branch alters it to null, so the script does
		/// not fail on existing data.
		/// </summary>
		public string AlterColumn(CSQLColumn column)
		{
			string sqlx = string.Empty;
			
			if(!column.Nullable)
			{
				sqlx+="if(not exists(select * from [" + column.Table.MakeName() + "] where [" + column.MakeName() + "] is null)) ";
			}
			// Line breaks are stripped so the if/else stays one statement inside the execute
			// string.
			sqlx+=AlterColumnInner(column).Replace("\r\n", "");
			if(!column.Nullable)
			{
				sqlx+=" else ";
				sqlx+=AlterColumnInner(column, true).Replace("\r\n", "");
			}

			// ExecuteScope runs the combined text as dynamic SQL; quotes inside it are doubled
			// there.
			return ExecuteScope(sqlx) + "\r\n";
		}

		/// <summary>
		/// Alters the type and size using the column's own nullability, with no existence guard.
		/// </summary>
		public string ResizeColumn(CSQLColumn column)
		{
			string sql = string.Empty;

			sql+=AlterColumnInner(column);

			return sql;
		}

		/// <summary>
		/// For every column, constraints are emitted in a fixed order (unique, default, check, FK,
		/// external reference), then every table index is created. The outer tests only look for
		/// null; AddConstraint rechecks for empty strings, so an empty Default or Constraint yields
		/// no text.
		/// </summary>
		public string AddConstraints(CSQLTable table)
		{
			string sql = string.Empty;

			foreach(CSQLColumn column in table.Columns)
			{
				// unique
				if(column.Unqiue)
				{
					sql+=AddConstraint(EConstraint.ix_, column);
				}

				// default
				if(column.Default != null)
				{
					sql+=AddConstraint(EConstraint.df_, column);
				}

				// constraint
				if(column.Constraint != null)
				{
					sql+=AddConstraint(EConstraint.ck_, column);
				}

				// FK
				if(column.IsFK)
				{
					sql+=AddConstraint(EConstraint.fk_, column);
				}

				// ExternalRef
				if(column.IsExternalRef)
				{
					sql+=AddConstraint(EConstraint.xk_, column);
				}
			}

			foreach(CSQLIndex i in table.Indexes)
			{
				sql+=CreateIndex(i);
			}

			return sql;
		}

		/// <summary>
		/// Same as the table overload for one column. The indexes are limited to those where
		/// CSQLIndexFinder.Find returns true for this column.
		/// </summary>
		public string AddConstraints(CSQLColumn column)
		{
			string sql = string.Empty;

			// unique
			if(column.Unqiue)
			{
				sql+=AddConstraint(EConstraint.ix_, column);
			}

			// default
			if(column.Default != null)
			{
				sql+=AddConstraint(EConstraint.df_, column);
			}

			// constraint
			if(column.Constraint != null)
			{
				sql+=AddConstraint(EConstraint.ck_, column);
			}

			// FK
			if(column.IsFK)
			{
				sql+=AddConstraint(EConstraint.fk_, column);
			}

			// ExternalRef
			if(column.IsExternalRef)
			{
				sql+=AddConstraint(EConstraint.xk_, column);
			}

			// FindAll returns a new list, so the table's index list is not modified.
			List<CSQLIndex> indexes = column.Table.Indexes.FindAll(new Predicate<CSQLIndex>(new CSQLIndexFinder(column).Find));
			foreach(CSQLIndex i in indexes)
			{
				sql+=CreateIndex(i);
			}

			return sql;
		}

		/// <summary>
		/// Emits guarded DDL for one constraint kind. Each branch rechecks that the column actually
		/// carries that kind. If no branch matches, the result is an empty string.
		/// </summary>
		public string AddConstraint(EConstraint type, CSQLColumn column)
		{
			string sql = string.Empty;

			// The constraint name is derived from the model prefix, the table type and name, and
			// the column type and name. DropConstraint and RenameConstraint derive it the same
			// way, so all three must stay in step.
			string name = column.Model.Naming.DbNaming.ConstraintName(type.ToString(), new CDBNamingArgs(column.Model.ModelInfo.Prefix, column.Table.Type, column.Table.Name, column.Type, column.Name));
			if(type == EConstraint.df_ && column.Default != null && column.Default != string.Empty)
			{
				sql+=ConstraintExists(false, MapType(EConstraint.df_), name);
				// The whole begin...end block depends on the default constraint being absent.
				sql+="\r\nbegin\r\n  " + ExecuteScope("alter table [" + column.Table.MakeName() + "] add constraint [" + name + "] default (" + column.Default + ") for [" + column.MakeName() + "] with values") + "\r\n";
				// @@error here reflects the execute just before it, so a rejected default prints a
				// message and the script continues.
				sql+="  if(@@error <> 0) print 'default value ignored!'\r\n";
				// For a non-nullable column whose database column is still nullable, nulls are
				// filled with the default and the column is then tightened to not null. This
				// completes what AddColumn left nullable.
				if(!column.Nullable)
				{
					sql+="  else";
					sql+="\r\n  begin";
					sql+="\r\n    " + ColumnIsNullable(true, column.Table.MakeName(), column.MakeName());
					sql+="\r\n    begin";
					// The default expression is assigned to a typed variable first, so it is
					// evaluated once with the column's type before being written into every null
					// row.
					sql+="\r\n      " + ExecuteScope("declare @v_default " + MapDataType(column.DataType) + (column.HasDataSize ? "(" + column.DataSize.ToString() + (column.HasDataScale ? "," + column.DataScale.ToString() : "") + ")" : "") + " set @v_default = " + column.Default + " update [" + column.Table.MakeName() + "] set [" + column.MakeName() + "]=@v_default where [" + column.MakeName() + "] is null");
					sql+="\r\n      " + AlterColumnInner(column);
					sql+="\r\n    end";
					sql+="\r\n  end\r\n";
				}
				sql+="\r\nend\r\n";
			}
			else if(type == EConstraint.ix_ && column.Unqiue)
			{
				sql+=ConstraintExists(false, MapType(EConstraint.ix_), name);
				sql+="\r\n  alter table [" + column.Table.MakeName() + "] add constraint [" + name + "] unique nonclustered ([" + column.MakeName() + "])\r\n";
			}
			else if(type == EConstraint.fk_ && column.IsFK && column.TargetName != null && column.TargetName != string.Empty)
			{
				sql+=ConstraintExists(false, MapType(EConstraint.fk_), name);
				// The referenced table and its id column are built through the naming service from
				// TargetName, not taken from the column's own table.
				sql+="\r\n  alter table [" + column.Table.MakeName() + "] add constraint [" + name + "] foreign key ([" + column.MakeName() + "]) references [" + column.Model.Naming.DbNaming.TableName("t", column.Model.ModelInfo.Prefix, "u", column.TargetName) + "]([" + column.Model.Naming.DbNaming.ColumnName("c", "id", "") + "])\r\n";
			}
			else if(type == EConstraint.ck_ && column.Constraint != null && column.Constraint != string.Empty)
			{
				sql+=ConstraintExists(false, MapType(EConstraint.ck_), name);
				sql+="\r\nbegin\r\n  " + ExecuteScope("alter table [" + column.Table.MakeName() + "] add constraint [" + name + "] check (" + column.Constraint + ")") + "\r\n";
				sql+="  if(@@error <> 0) print 'constraint ignored!'\r\nend\r\n";
			}
			else if(type == EConstraint.xk_ && column.IsExternalRef && column.ExtTable != null && column.ExtTable != string.Empty && column.ExtColumn != null && column.ExtColumn != string.Empty)
			{
				// External references are sysobjects foreign keys, so the existence check uses the
				// fk_ type code.
				sql+=ConstraintExists(false, MapType(EConstraint.fk_), name);
				sql+="\r\n  alter table [" + column.Table.MakeName() + "] add constraint [" + name + "] foreign key ([" + column.MakeName() + "]) references [" + column.ExtTable + "]([" + column.ExtColumn + "])\r\n";
			}
			
			return sql;
		}

		/// <summary>
		/// Mirrors AddConstraint with the same preconditions and name derivation, so a drop is
		/// emitted only where an add would have been. The drop statement is built once and shared
		/// by all branches.
		/// </summary>
		public string DropConstraint(EConstraint type, CSQLColumn column)
		{
			string sql = string.Empty;

			string name = column.Model.Naming.DbNaming.ConstraintName(type.ToString(), new CDBNamingArgs(column.Model.ModelInfo.Prefix, column.Table.Type, column.Table.Name, column.Type, column.Name));
			string drop = "\r\n  alter table [" + column.Table.MakeName() + "] drop constraint [" + name + "]\r\n";
			if(type == EConstraint.df_ && column.Default != null && column.Default != string.Empty)
			{
				sql+=ConstraintExists(true, MapType(EConstraint.df_), name);
				sql+=drop;
			}
			else if(type == EConstraint.ix_ && column.Unqiue)
			{
				sql+=ConstraintExists(true, MapType(EConstraint.ix_), name);
				sql+=drop;
			}
			else if(type == EConstraint.fk_ && column.IsFK && column.TargetName != null && column.TargetName != string.Empty)
			{
				sql+=ConstraintExists(true, MapType(EConstraint.fk_), name);
				sql+=drop;
			}
			else if(type == EConstraint.ck_ && column.Constraint != null && column.Constraint != string.Empty)
			{
				sql+=ConstraintExists(true, MapType(EConstraint.ck_), name);
				sql+=drop;
			}
			else if(type == EConstraint.xk_ && column.IsExternalRef && column.ExtTable != null && column.ExtTable != string.Empty && column.ExtColumn != null && column.ExtColumn != string.Empty)
			{
				sql+=ConstraintExists(true, MapType(EConstraint.fk_), name);
				sql+=drop;
			}

			return sql;
		}

		/// <summary>
		/// The table is kept: it is renamed to its "d" form, so its data stays in the database.
		/// </summary>
		public string DropTable(CSQLTable table)
		{
			return
				  TableExists(true, table.MakeName())
				+ "\r\n  exec sp_rename N'[" + table.MakeName() + "]',N'" + table.MakeName(table.Name, "d") + "'\r\n"
				;
		}

		/// <summary>
		/// The column is renamed to its "d" form instead of being dropped.
		/// </summary>
		public string DropColumn(CSQLColumn column)
		{
			string sql = string.Empty;

			sql+=ColumnExists(true, column.Table.MakeName(), column.MakeName());
			sql+="\r\n  exec sp_rename N'[" + column.Table.MakeName() + "].[" + column.MakeName() + "]',N'" + column.MakeName(column.Name, "d") + "','COLUMN'\r\n";

			// A retained not null column would make later inserts that omit it fail, so the
			// renamed column is relaxed to null.
			if(!column.Nullable)
			{
				sql+=ColumnExists(true, column.Table.MakeName(), column.MakeName(column.Name, "d"));
				sql+="\r\n  alter table [" + column.Table.MakeName() + "] alter column [" + column.MakeName(column.Name, "d") + "] " + MapDataType(column.DataType) + (column.HasDataSize ? "(" + column.DataSize.ToString() + (column.HasDataScale ? "," + column.DataScale.ToString() : "") + ") " : " ") + "null\r\n";
			}

			return sql;
		}

		/// <summary>
		/// Runs in reverse of AddConstraints: indexes go first, then the per-column constraints.
		/// </summary>
		public string DropConstraints(CSQLTable table)
		{
			string sql = string.Empty;

			foreach(CSQLIndex i in table.Indexes)
			{
				sql+=DropIndex(i);
			}

			foreach(CSQLColumn column in table.Columns)
			{
				// unique
				if(column.Unqiue)
				{
					sql+=DropConstraint(EConstraint.ix_, column);
				}

				// default
				if(column.Default != null)
				{
					sql+=DropConstraint(EConstraint.df_, column);
				}

				// constraint
				if(column.Constraint != null)
				{
					sql+=DropConstraint(EConstraint.ck_, column);
				}

				// FK
				if(column.IsFK)
				{
					sql+=DropConstraint(EConstraint.fk_, column);
				}

				// ExternalRef
				if(column.IsExternalRef)
				{
					sql+=DropConstraint(EConstraint.xk_, column);
				}
			}

			return sql;
		}

		public string DropConstraints(CSQLColumn column)
		{
			string sql = string.Empty;

			List<CSQLIndex> indexes = column.Table.Indexes.FindAll(new Predicate<CSQLIndex>(new CSQLIndexFinder(column).Find));
			foreach(CSQLIndex i in indexes)
			{
				sql+=DropIndex(i);
			}

			// unique
			if(column.Unqiue)
			{
				sql+=DropConstraint(EConstraint.ix_, column);
			}

			// default
			if(column.Default != null)
			{
				sql+=DropConstraint(EConstraint.df_, column);
			}

			// constraint
			if(column.Constraint != null)
			{
				sql+=DropConstraint(EConstraint.ck_, column);
			}

			// FK
			if(column.IsFK)
			{
				sql+=DropConstraint(EConstraint.fk_, column);
			}

			// ExternalRef
			if(column.IsExternalRef)
			{
				sql+=DropConstraint(EConstraint.xk_, column);
			}

			return sql;
		}

		/// <summary>
		/// Related indexes and constraints are renamed first. RenameConstraint and RenameIndex
		/// address objects through the table's current name, so this has to happen before the table
		/// itself is renamed.
		/// </summary>
		public string RenameTable(CSQLTable table, string newTableName, bool renameRelated)
		{
			string sql = string.Empty;

			// rename indexes
			if(renameRelated)
			{
				foreach(CSQLIndex i in table.Indexes)
				{
					// Only the table part of the index name changes; the index keeps i.Name.
					sql+=RenameIndex(i, newTableName, i.Name);
				}

				// rename constraints
				foreach(CSQLColumn column in table.Columns)
				{
					// unique
					if(column.Unqiue)
					{
						sql+=RenameConstraint(EConstraint.ix_, column, newTableName, column.Name);
					}

					// default
					if(column.Default != null)
					{
						sql+=RenameConstraint(EConstraint.df_, column, newTableName, column.Name);
					}

					// constraint
					if(column.Constraint != null)
					{
						sql+=RenameConstraint(EConstraint.ck_, column, newTableName, column.Name);
					}

					// FK
					if(column.IsFK)
					{
						sql+=RenameConstraint(EConstraint.fk_, column, newTableName, column.Name);
					}
							
					// Ext. Ref.
					if(column.IsExternalRef)
					{
						sql+=RenameConstraint(EConstraint.xk_, column, newTableName, column.Name);
					}
				}
			}

			// rename table
			{
				sql+=TableExists(true, table.MakeName());
				// The nested if means the rename runs only when the old table exists and no table
				// with the new name exists yet.
				sql+="\r\n  " + TableExists(false, table.MakeName(newTableName, table.State)); 
				sql+="\r\n    exec sp_rename N'[" + table.MakeName() + "]',N'" + table.MakeName(newTableName, table.State) + "'\r\n";
			}

			return sql;
		}

		/// <summary>
		/// Check constraints are dropped and re-added under the new name. Other kinds are renamed
		/// in place with sp_rename 'OBJECT'. Both forms refer to the table by its current name.
		/// </summary>
		public string RenameConstraint(EConstraint type, CSQLColumn column, string newTableName, string newColumnName)
		{
			string oldName = column.Model.Naming.DbNaming.ConstraintName(type.ToString(), new CDBNamingArgs(column.Model.ModelInfo.Prefix, column.Table.Type, column.Table.Name, column.Type, column.Name));
			string newName = column.Model.Naming.DbNaming.ConstraintName(type.ToString(), new CDBNamingArgs(column.Model.ModelInfo.Prefix, column.Table.Type, newTableName, column.Type, newColumnName));
			if(type == EConstraint.ck_)
			{
				return
					  ConstraintExists(true, MapType(EConstraint.ck_), oldName)
					+ "\r\n  alter table [" + column.Table.MakeName() + "] drop constraint [" + oldName + "]\r\n"
					+ ConstraintExists(false, MapType(EConstraint.ck_), newName)
					+ "\r\n  " + ExecuteScope("alter table [" + column.Table.MakeName() + "] add constraint [" + newName + "] check (" + column.Constraint + ")")
					+ "\r\n"
					;
			}
			else
			{
				return
					  ConstraintExists(true, MapType(type), oldName)
					+ "\r\n  " + ConstraintExists(false, MapType(type), newName)
					+ "\r\n    exec sp_rename N'[" + oldName + "]',N'" + newName + "','OBJECT'\r\n"
					;
			}
		}

		/// <summary>
		/// Renames related objects first, then the column itself. The check constraint is dropped
		/// here and re-added only after the column has its new name.
		/// </summary>
		public string RenameColumn(CSQLColumn column, string newColumnName, bool renameRelated)
		{
			string sql = string.Empty;

			// rename indexes
			if(renameRelated)
			{
				foreach(CSQLIndex i in CSQLDDL.ColumnIndexes(column))
				{
					// NewName gives the index name with the old column name replaced by the new
					// one.
					sql+=RenameIndex(i, column.Table.Name, i.NewName(column.Name, newColumnName));
				}

				// rename constraints

				// unique
				if(column.Unqiue)
				{
					sql+=RenameConstraint(EConstraint.ix_, column, column.Table.Name, newColumnName);
				}

				// default
				if(column.Default != null)
				{
					sql+=RenameConstraint(EConstraint.df_, column, column.Table.Name, newColumnName);
				}

				// constraint
				if(column.Constraint != null)
				{
					// DropConstraint is used instead of RenameConstraint for check constraints;
					// the re-add happens after the rename further down.
					sql+=DropConstraint(EConstraint.ck_, column);
				}

				// FK
				if(column.IsFK)
				{
					sql+=RenameConstraint(EConstraint.fk_, column, column.Table.Name, newColumnName);
				}

				// ExternalRef
				if(column.IsExternalRef)
				{
					sql+=RenameConstraint(EConstraint.xk_, column, column.Table.Name, newColumnName);
				}
			}

			// rename column
			{
				sql+=ColumnExists(true, column.Table.MakeName(), column.MakeName());
				// The nested guards require that the old column exists and the new name is free.
				sql+="\r\n  " + ColumnExists(false, column.Table.MakeName(), column.MakeName(newColumnName)); 
				sql+="\r\n    exec sp_rename N'[" + column.Table.MakeName() + "].[" + column.MakeName() + "]',N'" + column.MakeName(newColumnName) + "','COLUMN'\r\n";

				if(renameRelated && column.Constraint != null)
				{
					// CloneColumn carries newColumnName, so the constraint name and the column
					// reference in the re-added check both use the new column name.
					sql+=AddConstraint(EConstraint.ck_, CSQLDDL.CloneColumn(column, newColumnName));
				}
			}

			return sql;
		}

		/// <summary>
		/// Only objects of type 'V' match, so a table with the same name is never dropped here.
		/// </summary>
		public string DropView(CSQLView view)
		{
			return "if exists(select * from sysobjects where name=N'" + view.MakeName() + "' and type='V')\r\n  drop view [" + view.MakeName() + "]\r\n";
		}

		/// <summary>
		/// Builds create view with an explicit column list. The base table is always aliased t, and
		/// each join gets its own alias from join.Name.
		/// </summary>
		public string CreateView(CSQLView view)
		{
			string sql = "create view [" + view.MakeName() + "]\r\n(\r\n";

			string text1 = string.Empty, text2 = string.Empty;
			// UpdateTextTags is called before the view columns and joins are read below.
			view.UpdateTextTags();
			foreach(CSQLViewColumn column in view.Columns)
			{
				text1 = text1 + (text1 != string.Empty ? ",\r\n  " : "  ") + "[" + column.Name + "]";
				// PostProcess is a format string whose {0} receives the qualified source column.
				// For example, "upper({0})" with no join name gives "upper(t.[col])".
				string text3 = string.Format(column.PostProcess, (column.Join.Name != string.Empty ? "[" + column.Join.Name + "].[" : "t.[") + column.MakeTargetName() + "]");
				text2 = text2 + (text2 != string.Empty ? ",\r\n  " : "  ") + text3;
			}
			sql+=text1 + "\r\n)\r\nas\r\nselect" + (view.Distinct ? " distinct" : "") + "\r\n" + text2 + "\r\nfrom [" + view.FromTable.MakeName() + "] t\r\n";

			foreach(CSQLJoin join in view.Joins)
			{
				// A join marked IsFrom or with fewer than two chain links adds nothing to the from
				// clause.
				if(join.IsFrom || join.Chain.Count < 2)
				{
					// ignore this join
					continue;
				}

				string text = string.Empty;
				text+=join.Mandatory ? "join " : "left outer join ";

				// A longer chain becomes a derived table that links its intermediate tables. For
				// example, with Count 4 the loop runs once with i = 2, joining Chain[2] to
				// Chain[3]. The derived table exposes Chain[1]'s column plus this join's view
				// columns.
				if(join.Chain.Count > 2)
				{
					text+="(select [" + join.Chain[1].MakeName() + "].[" + join.Chain[1].MakeColumnName() + "] as [" + join.Chain[1].MakeColumnName() + "]";
					foreach(CSQLViewColumn column in view.ColumnsOfJoin(join))
					{
						text+=", [" + join.MakeName() + "].[" + column.MakeTargetName() + "] as [" + column.MakeTargetName() + "]";
					}
					text+=" from [" + join.MakeName() + "]";
					for(int i = join.Chain.Count - 2; i > 0; i = i - 2)
					{
						text+=" join [" + join.Chain[i].MakeName() + "] on ([" + join.Chain[i].MakeName() + "].[" + join.Chain[i].MakeColumnName() + "]=[" + join.Chain[i + 1].MakeName() + "].[" + join.Chain[i + 1].MakeColumnName() + "])";
					}
					// The derived table takes the join's alias and is matched on Chain[1]'s column
					// against Chain[0]'s column on t.
					text+=") [" + join.Name + "] on ([" + join.Name + "].[" + join.Chain[1].MakeColumnName() + "]=t.[" + join.Chain[0].MakeColumnName() + "])";
				}
				else
				{
					// A two-link chain joins the target table directly under the join's alias, on
					// the same column pair as the derived form.
					text+="[" + join.MakeName() + "] [" + join.Name + "] on ([" + join.Name + "].[" + join.Chain[1].MakeColumnName() + "]=t.[" + join.Chain[0].MakeColumnName() + "])";
				}

				sql+=text + "\r\n";
			}

			// add where
			if(view.Where != null && view.Where != string.Empty)
			{
				sql+="where " + view.Where + "\r\n";
			}

			// add group by
			string group = string.Empty;
			// Group-by entries are joined with commas exactly as given. An empty list adds no
			// group by clause.
			foreach(string col in view.GroupBy)
			{
				group+=group == string.Empty ? "" :",";
				group+=col;
			}
			if(group != string.Empty)
			{
				sql+="group by " + group + "\r\n";
			}

			return sql;
		}

		/// <summary>
		/// Creates the index only when no index with that name exists. Each column is written as
		/// its bracketed name followed by the text of c.Order.
		/// </summary>
		public string CreateIndex(CSQLIndex index)
		{
			string sql = string.Empty;

			sql+=IndexExists(false, index.MakeName());
			sql+="\r\n  create " + (index.Unique ? "unique " : "") + "index [" + index.MakeName() + "] on [" + index.Table.MakeName() + "]";

			string columns = string.Empty;
			foreach(CSQLIndexColumn c in index.IndexColumns)
			{
				columns+=(columns == string.Empty ? "[" : ",[") + c.Column.MakeName() + "] " + c.Order;
			}

			sql+=" (" + columns + ")\r\n";

			return sql;
		}

		public string DropIndex(CSQLIndex index)
		{
			string sql = string.Empty;

			// drop old index
			sql+=IndexExists(true, index.MakeName());
			// Uses the drop index ... on table form, which names the owning table.
			sql+="\r\n  drop index [" + index.MakeName() + "] on [" + index.Table.MakeName() + "]\r\n";

			return sql;
		}

		public string RenameIndex(CSQLIndex index, string newTableName, string newIndexName)
		{
			string sql = string.Empty;

			sql+=IndexExists(true, index.MakeName());
			// The old index is addressed through its table's current name; the new name comes from
			// index.MakeName with the new table and index names.
			sql+="\r\n  exec sp_rename N'[" + index.Table.MakeName() + "].[" + index.MakeName() + "]',N'" + index.MakeName(newTableName, newIndexName) + "','INDEX'\r\n";

			return sql;
		}

		#endregion

		#region db composer methods

		/// <summary>
		/// Wraps the name in square brackets and changes nothing else.
		/// </summary>
		public string SafeName(string name)
		{
			return "[" + name + "]";
		}

		public string Comment(string comment)
		{
			return "/*" + comment + "*/";
		}

		// insert data

		public string InsertRow(CSQLTable table, CSQLDataRow row)
		{
			string sql = string.Empty;

			string columns = string.Empty;
			string values = string.Empty;
			foreach(CSQLDataColumn column in row.Columns)
			{
				if(column.IsMandatory)
				{
					columns+=(columns == string.Empty ? "" : ", ") + "[" + column.Column.MakeName() + "]";
					values+=(values == string.Empty ? "" : ", ") + QuoteData(column.Column, column.Data);
				}
			}

			// Seed rows are tracked in t_lannenex_u_object by table name and instance id, so a row
			// that was already inserted is not inserted twice.
			sql+=RowDoesNotExists(table.MakeName(), row.InstanceID);
			sql+="\r\nbegin\r\n";
			if(columns != string.Empty && values != string.Empty)
			{
				sql+="  insert into [" + table.MakeName() + "] (" + columns + ") values (" + values + ")\r\n";
			}
			else
			{
				sql+="  insert into [" + table.MakeName() + "] default values\r\n";
			}
			// Runs inside the same begin...end block, so the tracking row is written only when the
			// insert branch ran.
			sql+="  " + SetRowID(table.MakeName(), row.InstanceID);
			sql+="\r\nend\r\n";
			
			return sql;
		}

		// update data

		public string UpdateRow(CSQLTable table, CSQLDataRow row)
		{
			string sql = string.Empty;

			string columns = string.Empty;
			foreach(CSQLDataColumn column in row.Columns)
			{
				// only update columns that are not already at there default from the previous alter table create
				if(column.Data != null)
				{
					// CompareTo returning 0 means the value equals the default, so no update is
					// written for that column.
					if(column.Column.Default == null || (column.Column.Default != null && column.Column.Default.CompareTo(column.Data) != 0))
					{
						// create action to update column
						columns+="  update [" + table.MakeName() + "] set [" + column.Column.MakeName() + "]=" +  QuoteData(column.Column, column.Data) + " where [c_id] = dbo.f_lannenex_u_dbID(N'" + table.MakeName() + "','" + row.InstanceID + "')\r\n";
					}
				}
			}

			// The block runs only while the tracking row is in state 'i'. The state is then set to
			// 'u', so a rerun of the same script leaves the row alone.
			sql+=RowWithStateExists(table.MakeName(), row.InstanceID, "i");
			sql+="\r\nbegin\r\n";
			if(columns != string.Empty)
			{
				sql+=columns;
			}
			else
			{
				sql+="  print 'No columns needs updating for instance = " + row.InstanceID + "'\r\n";
			}
			sql+="  " + SetRowState(table.MakeName(), row.InstanceID, "u");
			sql+="\r\nend\r\n";

			return sql;
		}

		protected string RowDoesNotExists(string name, string lannenexID)
		{
			// Tests for a tracking row by table name and instance id; a row found here means the
			// seed insert already ran.
			return "if not exists(select [c_u_dbID] from [t_lannenex_u_object] where [c_u_tableName] = N'" + name + "' and [c_u_lannenexID] = '" + lannenexID + "') ";
		}

		protected string RowWithStateExists(string name, string lannenexID, string state)
		{
			// The generated test always checks for state 'i'.
			return "if exists(select [c_u_dbID] from [t_lannenex_u_object] where [c_u_tableName] = N'" + name + "' and [c_u_lannenexID] = '" + lannenexID + "' and [c_u_state] = 'i') ";
		}

		protected string SetRowID(string name, string lannenexID)
		{
			// Writes the tracking row only when the preceding insert raised no error. It records
			// SCOPE_IDENTITY() converted to int as the database id, with state 'i'.
			return "if (@@error = 0) insert into [t_lannenex_u_object] ([c_u_tableName],[c_u_lannenexID],[c_u_dbID],[c_u_state]) select N'" + name + "','" + lannenexID + "',convert(int,SCOPE_IDENTITY()),'i'";
		}

		protected string SetRowState(string name, string lannenexID, string state)
		{
			return "update [t_lannenex_u_object] set [c_u_state]='" + state + "' where [c_u_tableName]=N'" + name + "' and [c_u_lannenexID]='" + lannenexID + "'";
		}

		/// <summary>
		/// Renders a value as a SQL literal, and turns null into the keyword null. For a foreign
		/// key it returns a lookup call that resolves the target row's database id from its
		/// instance id.
		/// </summary>
		protected string QuoteData(CSQLColumn column, string data)
		{
			if(data != null)
			{
				if(column.IsFK)
				{
					// find db id
					return "dbo.f_lannenex_u_dbID(N'" + column.Table.MakeName(column.TargetName, "t", "u") + "','" + data + "')";
				}
				else if(column.DataType == "ntext" || column.DataType == "nvarchar")
				{
					// Each embedded quote closes the literal, appends char(39) and reopens it. For
					// example, O'Neil becomes N'O'+char(39)+N'Neil'.
					return "N'" + data.Replace("'", "'+char(39)+N'") + "'";
				}
				else
				{
					return "'" + data.Replace("'", "'+char(39)+'") + "'";
				}
			}
			else
			{
				return "null";
			}
		}

		protected string ExecuteScope(string innerSQL)
		{
			// Single quotes are doubled so the text survives inside the execute string. For
			// example, a = 'x' becomes execute('a = ''x''').
			return "execute('" + innerSQL.Replace("'", "''") + "')";
		}

		protected string TableExists(bool exists, string tableName)
		{
			// Matches sysobjects with xtype 'U' (user tables). The trailing space lets the next
			// statement serve as the if body.
			return "if " + (exists ? "exists" : "not exists") + "(select id from sysobjects where xtype='U' and name='" + tableName + "') ";
		}

		protected string AlterColumnInner(CSQLColumn column)
		{
			// Uses the column's own nullability; the overload below lets a caller force it.
			return AlterColumnInner(column, column.Nullable);
		}

		/// <summary>
		/// AlterColumn passes true here so its fallback branch leaves the column nullable.
		/// </summary>
		protected string AlterColumnInner(CSQLColumn column, bool nullable)
		{
			return "alter table [" + column.Table.MakeName() + "] alter column [" + column.MakeName() + "] " + MapDataType(column.DataType) + (column.HasDataSize ? "(" + column.DataSize.ToString() + (column.HasDataScale ? "," + column.DataScale.ToString() : "") + ") " : " ") + (nullable ? "null" : "not null") + "\r\n";
		}

		protected string ColumnExists(bool exists, string tableName, string columnName)
		{
			return "if " + (exists ? "exists" : "not exists") + "(select sc.id from syscolumns sc join sysobjects so on (so.id =sc.id and so.xtype ='U' and so.name='" + tableName + "') where sc.name='" + columnName + "') ";
		}

		protected string ColumnIsNullable(bool isNullable, string tableName, string columnName)
		{
			// Checks whether the column currently allows nulls (sc.isnullable = 1) on the named
			// user table.
			return "if " + (isNullable ? "exists" : "not exists") + "(select sc.id from syscolumns sc join sysobjects so on (so.id =sc.id and so.xtype ='U' and so.name='" + tableName + "') where sc.isnullable=1 and sc.name='" + columnName + "') ";
		}

		protected string ConstraintExists(bool exists, string ctype, string constaintName)
		{
			// ctype is a sysobjects xtype code produced by MapType.
			return "if " + (exists ? "exists" : "not exists") + "(select id from sysobjects where xtype='" + ctype + "' and name='" + constaintName + "') ";
		}

		protected string IndexExists(bool exists, string indexName)
		{
			// sysindexes is searched by index name alone, without restricting it to a table.
			return "if " + (exists ? "exists" : "not exists") + "(select id from sysindexes where name='" + indexName + "') ";
		}

		protected string MapType(EConstraint type)
		{
			// Maps constraint kinds to sysobjects xtype codes. External references share F with
			// foreign keys. Any other value yields an empty string.
			switch(type)
			{
				case EConstraint.ck_: return "C";
				case EConstraint.df_: return "D";
				case EConstraint.fk_: return "F";
				case EConstraint.ix_: return "UQ";
				case EConstraint.xk_: return "F";
			}
			return string.Empty;
		}

		protected string MapDataType(string dataType)
		{
			// image and ntext are emitted as varbinary(max) and nvarchar(max); every other type
			// name passes through unchanged.
			switch(dataType)
			{
				case "image": return "varbinary(max)";
				case "ntext": return "nvarchar(max)";
				default: return dataType;
			}
		}

		#endregion
	}
}
