using System;
using System.Collections.Generic;
using LANNENEX.Code;
using LANNENEX.Engine;

namespace LANNENEX.Code.Postgres
{
  /// <summary>
  /// An Postgres implementation of ISQL based on plpgsql procedural language.
  /// </summary>
  public class PostgresSqlGenerator: LANNENEX.SQL.ISQL
  {
    private CPostgreSQLProperties _properties;
    private int _uniqueNumber;

    protected int UniqueNumber
    {
      get
      {
        // Returns the current value and then increments it, so each read yields a new number
        // starting at 0.
        return _uniqueNumber++;
      }
    }

    protected PostgresSqlGenerator()
    {
    }

    public PostgresSqlGenerator( CPostgreSQLProperties prop )
    {
      _properties = prop;
    }

    #region ISQL implementation
    /// <summary>
    /// Create the given table.
    /// </summary>
    /// <param name="table">The CSQLTable.</param>
    /// <returns>The SQL to create the given table.</returns>
    public string CreateTable(LANNENEX.SQL.CSQLTable table)
    {
      // Opens "if not exists" on the table; the "end if;" below closes it, so the create and the
      // primary key only run for a missing table.
      string result=TableExists(false,table.MakeName());
      result+=@"
  create table  """+_properties.schema+"\".\""
      +table.MakeName()+@"""
  (
";
      string columns=string.Empty;

      foreach (LANNENEX.SQL.CSQLColumn column in table.Columns)
      {
        columns+=(columns!=string.Empty? @",
    " : @"    ")+@"""" + column.MakeName()+@""" "+ MapDataType(column)
+(!column.HasDataSize?"":
  "("+column.DataSize+(!column.HasDataScale?"":
  ","+column.DataScale)+")")
          +@" "
          + (column.Nullable?@"null":@"not null");
      }
      result+=columns+@"
  );
";

      // a table is not complete without an id
      // every table gets a primary key constraint on its id column.
      {
        // The pk constraint name is made unique by a per-prefix sequence in the chosen schema,
        // which must exist before the script runs; execute is needed because the name is built at
        // run time.
        result+=
          @"  execute 'alter table """
          +_properties.schema
          +@"""."""+table.MakeName()
          +@""" add constraint "+@"""pk_"+table.Model.ModelInfo.Prefix+"_"
          +@"' || nextval('"""+_properties.schema+@""".""pk_"+table.Model.ModelInfo.Prefix
          +@"_constraint_seq""'::regclass) || '"+@""" primary key ("""
          +table.GetID().MakeName()
          +@""");';
";
        result+=@"end if;
";

        return result;
      }

    }

    /// <summary>
    /// Add the given column.
    /// </summary>
    /// <param name="column">The CSQLColumn.</param>
    /// <returns>The SQL to add a column.</returns>
    public string AddColumn(LANNENEX.SQL.CSQLColumn column)
    {
      // The column is added as nullable first, since adding a not-null column to a table that has
      // rows fails; not null is applied afterwards.
      string result=ColumnExists(false,column.Table.MakeName(),
        column.MakeName());
      result+=
        @"
  alter table """ +_properties.schema
        +@""".""" + column.Table.MakeName()
        + @""" add column """
        + column.MakeName()+@""" "+ MapDataType(column)
        + (column.HasDataSize?"("+column.DataSize.ToString()+(column.HasDataScale?","+column.DataScale.ToString():"")+")":"")
        + @" null;
";

      // add required constaints after we added it as nullable
      if (!column.Nullable)
      {
        result+=@"  "+AlterColumnNull(column,column.Nullable)+
        @"
";
      }

      result+=@"end if;
";

      return result;
    }

    /// <summary>
    /// Alter the given column.
    /// </summary>
    /// <param name="column">The CSQLColumn.</param>
    /// <returns>The SQL to alter a column.</returns>
    public string AlterColumn(LANNENEX.SQL.CSQLColumn column)
    {
      string result=string.Empty;
      result+=
        ColumnExists(true,column.Table.MakeName(),column.MakeName())
        +"\r\n";
      // Setting not null fails while nulls exist, so the script checks for nulls first and, if any
      // are present, alters the type while keeping the column nullable.
      if (!column.Nullable)
      {
        result+=
          @"  if not exists(select * from """ +_properties.schema
          +@""".""" + column.Table.MakeName()
          + @""" where """+column.MakeName()+@""" is null) then
";
        result+=AlterColumnInner(@"    ",column)
          +"\r\n";
        result+=
          @"  else
";
        // true keeps the column nullable in this branch.
        result+=AlterColumnInner(@"    ",column,true)
          +"\r\n";
        result+=@"  end if;
";
      }
      else
      {
          result+=AlterColumnInner(@"  ",column)
          +"\r\n";
      }

      result+=@"end if;
";

      return result;
    }

    /// <summary>
    /// Increase the size of the given column to the maximum allowed
    /// size based on the database type.
    /// </summary>
    /// <param name="column">The CSQLColumn to resize.</param>
    /// <returns>The SQL to resize the given column.</returns>
    public string ResizeColumn(LANNENEX.SQL.CSQLColumn column)
    {
      string result=string.Empty;
      result+=AlterColumnInner(@"",column)
        +"\r\n";
      return result;
    }

    /// <summary>
    /// Create the given constraint on the given column.
    /// </summary>
    /// <param name="type">The constraint type.</param>
    /// <param name="column">The CSQLColumn.</param>
    /// <returns>The SQL to create the given constraint on the given
    /// column.</returns>
    public string AddConstraint(LANNENEX.SQL.EConstraint type,
     LANNENEX.SQL.CSQLColumn column)
    {
      string result=string.Empty;
      // Constraint names come from the model's naming scheme so that DropConstraint computes the
      // same name later.
      string constraintName=column.Model.Naming.DbNaming.
        ConstraintName(type.ToString(), new LANNENEX.Engine.CDBNamingArgs(
        column.Model.ModelInfo.Prefix,column.Table.Type,column.Table.Name,
        column.Type,column.Name));

      // Defaults run unguarded because set default can be repeated without error.
      if (type==LANNENEX.SQL.EConstraint.df_ &&
        column.Default!=null && column.Default!=string.Empty)
      {
        result+=@"
alter table """ +_properties.schema
   +@""".""" + column.Table.MakeName()
   +@""" alter column """
   + column.MakeName()+@""" set default "
   + column.Default+@";
";
      }
      else if (type==LANNENEX.SQL.EConstraint.ix_
        && column.Unqiue)
      {
        result+=ConstraintExists(false,MapType(type),constraintName);
        result+=@"
  alter table """ +_properties.schema
        +@""".""" + column.Table.MakeName()
        + @""" add constraint """+constraintName+@""" unique ("""
        + column.MakeName()+@""");
";
        result+=@"end if;
";
      }
      else if (type==LANNENEX.SQL.EConstraint.fk_
        && column.IsFK  && column.TargetName!=null
        && column.TargetName!=string.Empty)
      {
        result+=ConstraintExists(false,MapType(type),constraintName);

        result+=@"
  alter table """ +_properties.schema
        +@""".""" + column.Table.MakeName()
        + @""" add constraint """+constraintName+
        @""" foreign key ("""
        + column.MakeName()+@""") references """ +_properties.schema
        +@""".""" + column.Model.Naming.DbNaming.
          TableName("t",column.Model.ModelInfo.Prefix,"u",column.TargetName)
        +@""" ("""
        + column.Model.Naming.DbNaming.ColumnName("c","id","")+@""");
";
        result+=@"end if;
";
      }
      else if (type==LANNENEX.SQL.EConstraint.ck_
        && column.Constraint!=null
        && column.Constraint!=string.Empty)
      {
        result+=ConstraintExists(false,MapType(type),constraintName);

        result+=@"
  alter table """ +_properties.schema
        +@""".""" + column.Table.MakeName()
        + @""" add constraint """+constraintName+@""" check ("
        + column.Constraint +@");
";
        result+=@"end if;
";
      }
      else if (type==LANNENEX.SQL.EConstraint.xk_
        && column.IsExternalRef
        && column.ExtTable!=null && column.ExtTable!=string.Empty
        && column.ExtColumn!=null && column.ExtColumn!=string.Empty)
      {
        result+=ConstraintExists(false,MapType(type),constraintName);

        result+=@"
  alter table """ +_properties.schema
        +@""".""" + column.Table.MakeName()
        + @""" add constraint """+constraintName+
        @""" foreign key ("""
        + column.MakeName()+@""") references "
        + column.ExtTable + " (" + column.ExtColumn + @");
";
        result+=@"end if;
";
      }

      return result;
    }

    /// <summary>
    /// Create the given constraints of the given table.
    /// </summary>
    /// <param name="table">The CSQLTable.</param>
    /// <returns>The SQL to create the all constraints of the
    /// given table.</returns>
    public string AddConstraints(LANNENEX.SQL.CSQLTable table)
    {
      string result=string.Empty;

      foreach (LANNENEX.SQL.CSQLColumn column in table.Columns)
      {

        if (column.Unqiue)
        {
          result+=AddConstraint(LANNENEX.SQL.EConstraint.ix_,column);
        }

        if (column.Default != null)
        {
          result+=AddConstraint(LANNENEX.SQL.EConstraint.df_,column);
        }

        if (column.Constraint!=null)
        {
          result+=AddConstraint(LANNENEX.SQL.EConstraint.ck_,column);
        }

        if (column.IsFK)
        {
          result+=AddConstraint(LANNENEX.SQL.EConstraint.fk_,column);
        }

        if (column.IsExternalRef)
        {
          result+=AddConstraint(
            LANNENEX.SQL.EConstraint.xk_,column);
        }
      }
      foreach (LANNENEX.SQL.CSQLIndex index in table.Indexes)
      {
        result+=CreateIndex(index);
      }

      return result;
    }

    /// <summary>
    /// Create the given constraints of the given column.
    /// </summary>
    /// <param name="column">The CSQLColumn.</param>
    /// <returns>The SQL to create the all constraints of the
    /// given column.</returns>
    public string AddConstraints(LANNENEX.SQL.CSQLColumn column)
    {
      string result=string.Empty;

      if (column.Unqiue)
      {
        result+=AddConstraint(LANNENEX.SQL.EConstraint.ix_,column);
      }

      if (column.Default != null)
      {
        result+=AddConstraint(LANNENEX.SQL.EConstraint.df_,column);
      }

      if (column.Constraint!=null)
      {
        result+=AddConstraint(LANNENEX.SQL.EConstraint.ck_,column);
      }

      if (column.IsFK)
      {
        result+=AddConstraint(LANNENEX.SQL.EConstraint.fk_,column);
      }

      if (column.IsExternalRef)
      {
        result+=AddConstraint(LANNENEX.SQL.EConstraint.xk_,column);
      }

      // add indices last so the reference columns are already properly
      // constrained
      List<LANNENEX.SQL.CSQLIndex> indexes = column.Table.Indexes.FindAll(
        new LANNENEX.SQL.CSQLIndexFinder( column ).Find );
      foreach (LANNENEX.SQL.CSQLIndex index in indexes)
      {
        result+=CreateIndex(index);
      }

      return result;
    }


    /// <summary>
    /// Drop the given constraints of the given table.
    /// </summary>
    /// <param name="table">The CSQLTable.</param>
    /// <returns>The SQL to drop the all constraints of the
    /// given table.</returns>
    public string DropConstraints(LANNENEX.SQL.CSQLTable table)
    {
      string result=string.Empty;

      // Indexes are dropped before the column constraints.
      foreach (LANNENEX.SQL.CSQLIndex index in table.Indexes)
      {
        result+=DropIndex(index);
      }

      foreach (LANNENEX.SQL.CSQLColumn column in table.Columns)
      {
        if (column.Unqiue)
        {
          result+=DropConstraint(LANNENEX.SQL.EConstraint.ix_,column);
        }

        if (column.Default != null)
        {
          result+=DropConstraint(LANNENEX.SQL.EConstraint.df_,column);
        }

        if (column.Constraint!=null)
        {
          result+=DropConstraint(LANNENEX.SQL.EConstraint.ck_,column);
        }

        if (column.IsFK)
        {
          result+=DropConstraint(LANNENEX.SQL.EConstraint.fk_,column);
        }

        if (column.IsExternalRef)
        {
          result+=DropConstraint(
            LANNENEX.SQL.EConstraint.xk_,column);
        }
      }

      return result;
    }

    /// <summary>
    /// Drop the given constraints of the given column.
    /// </summary>
    /// <param name="column">The CSQLColumn.</param>
    /// <returns>The SQL to drop the all constraints of the
    /// given column.</returns>
    public string DropConstraints(LANNENEX.SQL.CSQLColumn column)
    {
      string result=string.Empty;

      List <LANNENEX.SQL.CSQLIndex> indexes = column.Table.Indexes.FindAll( 
        new LANNENEX.SQL.CSQLIndexFinder( column ).Find );
      foreach (LANNENEX.SQL.CSQLIndex index in indexes)
      {
        result+=DropIndex(index);
      }

      if (column.Unqiue)
      {
        result+=DropConstraint(LANNENEX.SQL.EConstraint.ix_,column);
      }

      if (column.Default != null)
      {
        result+=DropConstraint(LANNENEX.SQL.EConstraint.df_,column);
      }

      if (column.Constraint!=null)
      {
        result+=DropConstraint(LANNENEX.SQL.EConstraint.ck_,column);
      }

      if (column.IsFK)
      {
        result+=DropConstraint(LANNENEX.SQL.EConstraint.fk_,column);
      }

      if (column.IsExternalRef)
      {
        result+=DropConstraint(
          LANNENEX.SQL.EConstraint.xk_,column);
      }

      return result;
    }

    /// <summary>
    /// Drop the given constraint of the given column.
    /// </summary>
    /// <param name="type">The constraint type.</param>
    /// <param name="column">The CSQLColumn.</param>
    /// <returns>The SQL to drop the given constraint.</returns>
    public string DropConstraint(LANNENEX.SQL.EConstraint type,
      LANNENEX.SQL.CSQLColumn column)
    {
      string result=string.Empty;
      string constraintName=column.Model.Naming.DbNaming.
        ConstraintName(type.ToString(), new LANNENEX.Engine.CDBNamingArgs(
        column.Model.ModelInfo.Prefix,column.Table.Type,column.Table.Name,
        column.Type,column.Name));
      // Shared tail for all guarded drops; it includes the "end if;" that closes ConstraintExists.
      string sql=@"
  alter table """ +_properties.schema
                  +@""".""" + column.Table.MakeName()
                  + @""" drop constraint """
                  +constraintName+@""";
end if;
";

      // Dropping a default needs no guard because drop default does not fail when no default is
      // set.
      if ( type==LANNENEX.SQL.EConstraint.df_
        && column.Default!=null && column.Default!=string.Empty)
      {
        result+=@"
  alter table """ +_properties.schema
               +@""".""" + column.Table.MakeName()
               + @""" alter column """
               + column.MakeName()+@""" drop default;
";
      }
      // is it a unqiue constraint?
      else if (type==LANNENEX.SQL.EConstraint.ix_
        && column.Unqiue)
      {
        result+=ConstraintExists(true,MapType(type),constraintName);
        result+=sql;
      }
      // is it a foreign key constraint?
      else if (type==LANNENEX.SQL.EConstraint.fk_
        && column.IsFK
        && column.TargetName!=null && column.TargetName!=string.Empty)
      {
        result+=ConstraintExists(true,MapType(type),constraintName);
        result+=sql;
      }
      else if ((type==LANNENEX.SQL.EConstraint.ck_
        && column.Constraint!=null)
        && column.Constraint!=string.Empty)
      {
        result+=ConstraintExists(true,MapType(type),constraintName);
        result+=sql;
      }
      else if ((type==LANNENEX.SQL.EConstraint.xk_
        && column.IsExternalRef
        && column.ExtTable!=null && column.ExtTable!=string.Empty
        && column.ExtColumn!=null && column.ExtColumn!=string.Empty))
      {
        result+=ConstraintExists(true,MapType(type),constraintName);
        result+=sql;
      }

      return result;
    }


    /// <summary>
    /// Drop the given table.
    /// </summary>
    /// <param name="table">The CSQLTable to be dropped.</param>
    /// <returns>The SQL to drop the table.</returns>
    public string DropTable(LANNENEX.SQL.CSQLTable table)
    {
      // A dropped table is renamed with the "d" state in its name instead of being deleted, so its
      // data remains.
      return
        TableExists(true,table.MakeName())+
  @"
  alter table """
     +_properties.schema
     +@""".""" + table.MakeName()
     + @""" rename to """
     + table.MakeName(table.Name,"d")
     +@""";
end if;
";
    }

    /// <summary>
    /// Drop the given column.
    /// </summary>
    /// <param name="column">The CSQLColumn to be dropped.</param>
    /// <returns>The SQL to drop the column.</returns>
    public string DropColumn(LANNENEX.SQL.CSQLColumn column)
    {
      string result=string.Empty;

      // Columns are also renamed with the "d" state instead of being removed.
      result+=
        ColumnExists(true,column.Table.MakeName(),column.MakeName())
        +@"
  alter table """ +_properties.schema
        +@""".""" + column.Table.MakeName()
        + @""" rename column """+column.MakeName()+@""" to """
        + column.MakeName(column.Name,"d")+@""";
";

      // Not null is lifted from the renamed column so inserts that no longer supply it succeed.
      if (!column.Nullable)
      {
        result+=
          @"  "+ColumnExists(true,column.Table.MakeName(),
          column.MakeName(column.Name,"d"))+
          @"
    alter table """ +_properties.schema
          +@""".""" + column.Table.MakeName()
          + @""" alter column """+column.MakeName(column.Name,"d")
          +@""" drop not null;
  end if;
";
      }

      result+=@"end if;
";


      return result;
    }

    /// <summary>
    /// Rename the given table.
    /// </summary>
    /// <param name="table">The CSQLTable to be renamed.</param>
    /// <param name="newTableName">The new table name.</param>
    /// <param name="renameRelated">If true all comments, constraints, and
    /// references are renamed, else no renaming is done.</param>
    /// <returns>The SQL to rename the table.</returns>
    public string RenameTable(
      LANNENEX.SQL.CSQLTable table, string newTableName, bool renameRelated)
    {
      // dropping constraints may look odd, but its easier since we
      // don't want to rename system generated constraints
      string result=string.Empty;
      if (renameRelated)
      {
        result+=DropConstraints(table);
      }

      // Renames only when the old name exists and the new one does not, so a rerun does nothing.
      result+=TableExists(true,table.MakeName())+
        @"
  "+TableExists(false,table.MakeName(newTableName,table.State))
        + @"
    alter table """ +_properties.schema
        +@""".""" + table.MakeName()
        + @""" rename to """+table.MakeName(newTableName,table.State)
        +@""";";

      result+=
  @"
  end if;
end if;
";

      if (renameRelated)
      {
        // The serial id sequence is named table_column_seq; it is renamed so its name follows the
        // table.
        result+="if exists(select * from pg_statio_all_sequences where schemaname='" +_properties.schema
          +"' and relname='"+table.MakeName()
          +"_"+table.GetID().MakeName()+@"_seq') then
";
        result+=@"  alter sequence """ +_properties.schema
          +@""".""" + table.MakeName()
          + @"_"+table.GetID().MakeName()+@"_seq"" rename to """
          + table.MakeName(newTableName,table.State)
          + @"_"+table.GetID().MakeName()+@"_seq"";
";

        result+=
  @"end if;
";

        // now create the constraints with the new table name
        result+=AddConstraints(LANNENEX.SQL.CSQLDDL.DuplicateTable(
          table,newTableName));
      }

      return result;
    }

    /// <summary>
    /// Rename the given column.
    /// </summary>
    /// <param name="column">The CSQLColumn to be renamed.</param>
    /// <param name="newColumnName">The new column name.</param>
    /// <param name="renameRelated">If true all constraints and
    /// indices are renamed, else no renaming is done.</param>
    /// <returns>The SQL to rename the column.</returns>
    public string RenameColumn(LANNENEX.SQL.CSQLColumn column,
      string newColumnName, bool renameRelated)
    {

      // dropping constraints may look odd, but its easier since we
      // don't want to rename system generated constraints
      string result=string.Empty;
      if (renameRelated)
      {
        result+=DropConstraints(column);
      }

      // Both checks nest, so the rename is skipped when the old column is gone or the new name is
      // taken.
      result+=ColumnExists(true,column.Table.MakeName(),column.MakeName())+
        @"
  "+ColumnExists(false,column.Table.MakeName(),
          column.MakeName(newColumnName))+
        @"
    alter table """ +_properties.schema
        +@""".""" + column.Table.MakeName()
        + @""" rename column """
        + column.MakeName() +@""" to """
        + column.MakeName(newColumnName) +@""";
  end if;
end if;
";

      if (renameRelated)
      {
        result+=AddConstraints(LANNENEX.SQL.CSQLDDL.DuplicateColumn(column,
          newColumnName));
      }

      return result;
    }

    /// <summary>
    /// Drop the given view.
    /// </summary>
    /// <param name="view">The CSQLView to be dropped.</param>
    /// <returns>The SQL to drop the view.</returns>
    public string DropView(LANNENEX.SQL.CSQLView view)
    {
      return
        @"if exists(select * from pg_catalog.pg_views where schemaname='"+_properties.schema
        +@"' and viewname = '"+view.MakeName()+@"') then
  drop view """ +_properties.schema
        +@""".""" + view.MakeName()
        +@""";
end if;
";
    }

    /// <summary>
    /// Create the given view.
    /// </summary>
    /// <param name="view">The CSQLView to be created.</param>
    /// <returns>The SQL to create the view.</returns>
    public string CreateView(LANNENEX.SQL.CSQLView view)
    {
      string result = @"create view """+_properties.schema+@""".""" + view.MakeName() + @"""
(
";
      string columns=string.Empty;
      string columnstr = string.Empty;

      // Must run before the columns are read, since PostProcess and names depend on updated tags.
      view.UpdateTextTags();

      foreach (LANNENEX.SQL.CSQLViewColumn x in view.Columns)
      {
        columns+=(columns!=string.Empty? @",
  ": @"  ")+@"""" + x.Name+@"""";
        // PostProcess is a format string whose {0} receives the qualified column, for example
        // "j"."c_name" or t."c_name" for the from table.
        string values = string.Format( x.PostProcess,
          (x.Join.Name!=string.Empty?@"""" + x.Join.Name+@""".""":@"t.""") +
          x.MakeTargetName() + @"""" );
        columnstr = columnstr + ( columnstr != string.Empty ? ", " : "" )
                    + values;
      }
      result+=columns+@"
) as
select"
         +( view.Distinct ? " distinct " : " " )
         +columnstr
         + @"
  from """ +_properties.schema
         +@""".""" + view.FromTable.MakeName() +
          @""" t";

      foreach (LANNENEX.SQL.CSQLJoin join in view.Joins)
      {
        // NOTE: from tables don't need to be declared
        // so don't generate it here.
        if (!join.IsFrom && join.Chain.Count>=2)
        {
          string joinString=string.Empty;
          joinString+= join.Mandatory? "  join " :  "  left outer join ";

          // Longer chains are turned into a subquery joining the intermediate tables in pairs,
          // exposed under the join's alias.
          if (join.Chain.Count>2)
          {
            joinString+= @"(select """ + _properties.schema
              + @""".""" + join.Chain[1].MakeName()
              + @""".""" + join.Chain[1].MakeColumnName()
              + @""" as """ + join.Chain[1].MakeColumnName()
              + @"""";

            foreach (LANNENEX.SQL.CSQLViewColumn x in view.ColumnsOfJoin(join) )
            {
              joinString+= @", """ +_properties.schema
                + @""".""" + join.MakeName()
                + @""".""" + x.MakeTargetName() + @""" as """
                + x.MakeTargetName() + @"""";
            }

            joinString+= @" from """ +_properties.schema
              +@""".""" + join.MakeName()+@"""";
            // Steps back two links at a time, joining link i to link i+1; the link at index 1
            // becomes the subquery's key.
            for (int i=join.Chain.Count-2;i>0;i-=2)
            {
              joinString+=
                @" join """ + _properties.schema
                + @""".""" + join.Chain[i].MakeName()
                + @""" on (""" +_properties.schema
                + @""".""" + join.Chain[i].MakeName()
                + @""".""" + join.Chain[i].MakeColumnName() + @""""
                + @"=""" +_properties.schema
                + @""".""" + join.Chain[i+1].MakeName()
                + @""".""" + join.Chain[i+1].MakeColumnName()
                + @""")";
            }
            // The subquery is joined to the from table t on chain link 1 equals link 0.
            joinString+= @") """ + join.Name + @""" on ("""
                         + join.Name + @""".""" + join.Chain[1].MakeColumnName()
                         + @"""=t.""" + join.Chain[0].MakeColumnName() + @""")";
          }
          else
          {
            joinString+= @"""" + _properties.schema
                + @""".""" + join.MakeName()
                + @""" """+join.Name+@""" on ("""
                + join.Name +@""".""" + join.Chain[1].MakeColumnName() + @""""
                + @"=t.""" + join.Chain[0].MakeColumnName() + @""")";
          }

          result+=
            @"
" + joinString;
        }
      }

      if (view.Where!=null && view.Where!=string.Empty)
      {
        result+=
            @"
  where " +view.Where;
      }

      string groupBy=string.Empty;
      foreach (string gb in view.GroupBy)
      {
        groupBy = groupBy + ( groupBy == string.Empty ? "" : "," ) + gb;
      }

      if (groupBy != string.Empty)
      {
        result+=
            @"
  group by " +groupBy;
      }

      result+=@";
";

      return result;
    }

    /// <summary>
    /// Create the given index.
    /// </summary>
    /// <param name="index">The CSQLIndex to be created.</param>
    /// <returns>The SQL to create the index.</returns>
    public string CreateIndex(LANNENEX.SQL.CSQLIndex index)
    {
      string result=string.Empty;

      result+=IndexExists(false,index.MakeName());

      result+=
  @"
  create " + (index.Unique ? "unique " : "") +
  "index \"" + index.MakeName() + "\" on \"" +_properties.schema+ "\".\""
        + index.Table.MakeName()
  +"\"";

      string columns = string.Empty;
      foreach (LANNENEX.SQL.CSQLIndexColumn c in index.IndexColumns)
      {
        columns = columns + ( columns == string.Empty ? "\"" : ",\"" )
                  + c.Column.MakeName() + "\"";
      }

      result+=
  @" (" + columns + @");
";

      result+=@"end if;
";

      return result;
    }

    /// <summary>
    /// Drop the given index.
    /// </summary>
    /// <param name="index">The CSQLIndex to be dropped.</param>
    /// <returns>The SQL to drop the index.</returns>
    public string DropIndex(LANNENEX.SQL.CSQLIndex index)
    {
      string result=string.Empty;

      result+=IndexExists(true,index.MakeName());

      result+=
        @"
  drop index """+_properties.schema+"\".\"" + index.MakeName() + "\";" +
        @"
end if;
";

      return result;
    }

    /// <summary>
    /// Rename the given index.
    /// </summary>
    /// <param name="index">The CSQLIndex to be renamed.</param>
    /// <param name="newTableName">The new table name.</param>
    /// <param name="newIndexName">The new index name.</param>
    /// <returns>The SQL to rename the index.</returns>
    public string RenameIndex(LANNENEX.SQL.CSQLIndex index,
         string newTableName, string newIndexName)
    {
      string result=string.Empty;

      result+=IndexExists(true,index.MakeName());

      result+=
        @"
  alter index """ +_properties.schema
                  +@""".""" + index.MakeName()
                  + @""" rename to """ + index.MakeName(newTableName,
                                         newIndexName) + @""";" +
        @"
end if;
";

      return result;
    }

    /// <summary>
    /// Convert to a safe name for the given database.
    /// </summary>
    /// <param name="name">The name to convert.</param>
    /// <returns>The converted name.</returns>
    public string SafeName(string name)
    {
      // Only wraps the name in double quotes; embedded quotes are not doubled.
      return "\"" + name + "\"";
    }
    #endregion

    /// <summary>
    /// Return the given string as a comment.
    /// </summary>
    /// <returns>The SQL to create the comment.</returns>
    public string Comment(string comment)
    {
      return "/*" + comment + "*/";
    }



    /// <summary>
    /// Insert the given row if it does not exist yet and register it
    /// in the object table.
    /// </summary>
    public string InsertRow(LANNENEX.SQL.CSQLTable table, LANNENEX.SQL.CSQLDataRow row)
    {
      // The order matters: the existence check wraps both the insert and its registration, so
      // rerunning the script inserts nothing twice.
      string result=string.Empty;

      string columns = string.Empty;
      // build a value list for insert into
      string values = string.Empty;
      foreach (LANNENEX.SQL.CSQLDataColumn column in row.Columns)
      {
        // Only mandatory columns are inserted; everything else keeps its database default.
        if (column.IsMandatory)
        {
          columns = columns + ( columns == string.Empty ? "" : ", " )
                    + @"""" + column.Column.MakeName() + @"""";
          values = values + ( values == string.Empty ? "" : ", " )
                   + QuoteData( column.Column, column.Data );
        }
      }

      result+=RowDoesNotExist(table.MakeName(),row.InstanceID);
      result+="\r\n";

      // With no mandatory columns the row is still created using default values.
      if (columns!=string.Empty && values!=string.Empty)
      {
        result+=
          @"  insert into """+_properties.schema
          +@""".""" + table.MakeName()+
          @""" ("+columns+@") values ("+values+@");
";
      }
      else
      {
        result+=
          @"  insert into """+_properties.schema
          +@""".""" + table.MakeName()+@""" default values;
";
      }

      // lastval() returns the value last taken from a sequence in this session, here the serial id
      // of the row just inserted, so nothing may call nextval between the insert and this
      // statement.
      result+=
          @"  if found then
    insert into """+_properties.schema+
      @""".""t_lannenex_u_object"" (""c_u_tableName"",""c_u_lannenexID"",""c_u_dbID"",""c_u_state"") select N'" + table.MakeName()
          + @"','" + row.InstanceID
          + @"',lastval(),'i';
  end if;";

      result+=
@"
end if;
";


      return result;
    }

    /// <summary>
    /// Update only those values that are not defaulted.
    /// </summary>
    public string UpdateRow(LANNENEX.SQL.CSQLTable table,LANNENEX.SQL.CSQLDataRow row)
    {
      string result=string.Empty;

      string set = string.Empty;

      // generate set clause
      foreach (LANNENEX.SQL.CSQLDataColumn column in row.Columns)
      {
        if (column.Data != null)
        {
          // A value equal to the column default is skipped, so only differing values are written;
          // CompareTo is ordinal-culture string comparison, not a SQL comparison.
          if (column.Column.Default == null ||
              (column.Column.Default != null &&
               column.Column.Default.CompareTo( column.Data ) != 0))
          {
            // Each column gets its own update statement, locating the row by its database id
            // through t_lannenex_u_object.
            set = set + @"  update """+_properties.schema
                          +@""".""" + table.MakeName()
                          + @""" set """
                          + column.Column.MakeName()+@"""="
                          + QuoteData( column.Column, column.Data )
                          + @" where ""c_id"" in (select ""c_u_dbID"" from "
                          + @" """+_properties.schema+@""".""t_lannenex_u_object"" where ""c_u_tableName""=N'" + table.MakeName()
                          + @"' and ""c_u_lannenexID""='" + row.InstanceID
                          + @"') ;
";
          }
        }
      }

      result+=RowExistsWithState(table.MakeName(),row.InstanceID,"i")+"\r\n";

      if (set!=string.Empty)
      {
        result+=set;
      }
      else
      {
        result+=
        @"  -- No columns to update for instance = "+row.InstanceID+@"'
";
      }
      // The state moves from 'i' to 'u' even when no column was written, so this row is not
      // updated again by a later run.
      result+=@"  update """+_properties.schema+@""".""t_lannenex_u_object"" set ""c_u_state""='u' where ""c_u_tableName""=N'" + table.MakeName()
               + @"' and ""c_u_lannenexID""='" + row.InstanceID + @"';
";

      result+=@"end if;
";


      return result;
    }

    /// <summary>
    /// Opens an "if" that is true when the row's lannenexID is not yet registered for the table;
    /// InsertRow closes it.
    /// </summary>
    protected string RowDoesNotExist(string name, string lannenexID)
    {
      return
        @"if not exists(select ""c_u_dbID"" from """ + _properties.schema
        + @""".""t_lannenex_u_object"" where ""c_u_tableName"" = N'"
        + name + @"' and ""c_u_lannenexID"" = '" + lannenexID + @"') then";
    }

    /// <summary>
    /// Opens an "if" that is true only when the row is registered with the given state; UpdateRow
    /// passes "i" so a row is updated at most once after insertion.
    /// </summary>
    protected string RowExistsWithState(string name,string lannenexID,string state)
    {
      return
        @"if exists(select ""c_u_dbID"" from """ + _properties.schema
        + @""".""t_lannenex_u_object"" where ""c_u_tableName"" = N'"
        + name + @"' and ""c_u_lannenexID"" = '" + lannenexID
        + @"' and ""c_u_state"" = '" + state + @"') then";
    }

    /// <summary>
    /// Returns a SQL literal for one value: null becomes unquoted null, single quotes are doubled,
    /// and a foreign key becomes a subquery resolving the target row's lannenexID to its database id.
    /// </summary>
    protected string QuoteData(LANNENEX.SQL.CSQLColumn column,string data)
    {
      // default NULL is .Net assigned default value
      if (data != null)
      {
        // is this a foreign key, replace the value with a select that
        // returns the database id of the target row
        if (column.IsFK)
        {
          // Foreign key data holds the lannenexID of the referenced row, so the value is looked up in
          // t_lannenex_u_object for the target table; a missing row yields null.
          return @"(select ""c_u_dbID"" from """ + _properties.schema
            + @""".""t_lannenex_u_object"" where ""c_u_tableName"" = N'"
            + column.Table.MakeName(column.TargetName,"t","u")
            + @"' and ""c_u_lannenexID"" = '" + data.Replace(@"'", @"''") + @"')";
        }
        else if (column.DataType == "ntext" || column.DataType == "nvarchar")
        {
          // N'' prefix is kept for nvarchar/ntext; other types get a plain quoted literal.
          return @"N'" + data.Replace(@"'", @"''") + @"'";
        }
        else
        {
          return @"'" + data.Replace(@"'", @"''") + @"'";
        }
      }
      else
      {
        return @"null";
      }
    }

    /// <summary>
    /// Opens an "if" block on pg_tables; every caller must append a matching "end if;".
    /// </summary>
    protected string TableExists(bool exists,string tableName)
    {
      return
        @"if "+ ( exists? "exists" : "not exists")
        + @" (select * from pg_catalog.pg_tables where schemaname='"+_properties.schema
        + @"' and tablename='"+tableName+@"') then";
    }

    /// <summary>
    /// Uses the column's own nullability as the target state.
    /// </summary>
    protected string AlterColumnInner(string indent,
      LANNENEX.SQL.CSQLColumn column)
    {
      return AlterColumnInner(indent,column,column.Nullable);
    }

    /// <summary>
    /// The helper function is per model prefix and must already exist in the schema before this
    /// script runs.
    /// </summary>
    protected string AlterColumnInner(string indent,
      LANNENEX.SQL.CSQLColumn column,bool nullable)
    {
      string result =
        indent+
        @"perform """ +_properties.schema
        +@""".""" + @"f_lannenex_"+column.Model.ModelInfo.Prefix+"_altercolumn_helper"
        + @"""('"+_properties.schema+@"','" + column.Table.MakeName()
        + @"','" + column.MakeName() + @"','" + MapAttType(column)
        + @"'," + MapAttLen(column) + @");
";
      // ColumnIsNullable is given !nullable so the alter only runs when the current nullability
      // differs from the requested one.
      result+=indent+
        ColumnIsNullable(!nullable,column.Table.MakeName(),
        column.MakeName())+"\r\n";
      result+= indent+
          @"  "+ AlterColumnNull(column,nullable)
          +@"
";

      // Closes the if opened by ColumnIsNullable; the caller adds its own line break.
      result+=indent+@"end if;";

      return result;
    }

    protected string AlterColumnNull(LANNENEX.SQL.CSQLColumn column,
      bool nullable)
    {
      return @"alter table """ +_properties.schema
        +@""".""" + column.Table.MakeName()
        + @""" alter column """
        + column.MakeName()+@""" "+(nullable?"drop":"set")
        +@" not null;";
    }


    /// <summary>
    /// The pg_type/pg_attribute join finds a table's columns through the table's row type;
    /// attstattarget = -1 keeps only columns with the default statistics target.
    /// </summary>
    protected string ColumnIsNullable(bool isNullable,
                                      string tableName,
                                      string columnName)
    {
      // attnotnull '0' matches a nullable column and '1' a not-null one, so passing
      // isNullable=true tests for a column that currently allows nulls.
      string result=
        @"if exists (select * from pg_catalog.pg_type t join pg_catalog.pg_namespace n on (n.oid = t.typnamespace) join pg_catalog.pg_attribute a on (a.attstattarget = -1 and t.typrelid = a.attrelid) where a.attnotnull="+(isNullable?@"'0'":@"'1'")+@" and n.nspname='"+_properties.schema+@"' and t.typname='"+tableName+@"' and a.attname='"+columnName+@"') then";
      return result;
    }

    /// <summary>
    /// Same catalog join as ColumnIsNullable; opens an "if" block that the caller must close with
    /// "end if;".
    /// </summary>
    protected string ColumnExists(bool exists,string tableName,
      string columnName)
    {
      return
        @"if "+ ( exists? "exists" : "not exists")
        +@" (select * from pg_catalog.pg_type t join pg_catalog.pg_namespace n on (n.oid = t.typnamespace) join pg_catalog.pg_attribute a on (a.attstattarget = -1 and t.typrelid = a.attrelid) where n.nspname='"+_properties.schema+@"' and t.typname='"+tableName+@"' and a.attname='"+columnName+@"') then";
    }

    /// <summary>
    /// Constraint names are only matched within the schema plus contype, not per table, so
    /// constraint names must be unique per schema.
    /// </summary>
    protected string ConstraintExists(bool exists,
      string ctype,string constaintName)
    {
      return
        @"if "+ ( exists? "exists" : "not exists")
        +@" (select * from pg_catalog.pg_type t join "
        +@"pg_catalog.pg_namespace n on (n.oid = t.typnamespace) join "
        +@"pg_catalog.pg_constraint c on (c.conrelid=t.typrelid)"
        +@" where n.nspname='"+_properties.schema+@"' and c.conname='"+constaintName
        +@"' and c.contype='"+ctype+@"') then";
    }

    /// <summary>
    /// Opens an "if" block on pg_indexes within the schema; callers close it.
    /// </summary>
    protected string IndexExists(bool exists,string indexName)
    {
      return
        @"if "+ ( exists? "exists" : "not exists")
        +@" (select * from pg_catalog.pg_indexes where schemaname='"+_properties.schema
        +@"' and indexname='"+indexName+@"') then";
    }

    /// <summary>
    /// Returns the single-letter pg_constraint.contype code that ConstraintExists filters on;
    /// ForeignKey and ExternalRef both map to "f" because both are created as foreign keys.
    /// </summary>
    protected string MapType(LANNENEX.SQL.EConstraint type)
    {
      switch (type)
      {
        case LANNENEX.SQL.EConstraint.ck_:
           return "c";
        // Column defaults are set with alter column ... set default and never show up in
        // pg_constraint, so no lookup code exists for them.
        case LANNENEX.SQL.EConstraint.df_:
           throw new System.Exception("Postgres column default value is not "+
            "a constraint!");
        case LANNENEX.SQL.EConstraint.fk_:
           return "f";
        case LANNENEX.SQL.EConstraint.ix_:
           return "u";
        case LANNENEX.SQL.EConstraint.xk_:
           return "f";
        // An empty code makes ConstraintExists match no row.
        default:
           return string.Empty;
      }
    }

    /// <summary>
    /// Maps the model's datatype names to Postgres DDL types; any other name, including null,
    /// throws rather than producing a script.
    /// </summary>
    protected string MapDataType(LANNENEX.SQL.CSQLColumn column)
    {
      switch (column.DataType)
      {
        case "image": return "bytea";
        case "bit": return "bool";
        case "datetime": return "timestamp";
        case "decimal": return "numeric";
        case "float": return "double precision";
        // An id column of int becomes serial, which creates the table_column_seq sequence that
        // RenameTable later renames.
        case "int":
          if (!column.IsID) { return "int"; }
          else return "serial";
        case "bigint":
          if (!column.IsID) { return "bigint"; }
          else return "bigserial";
        case "nvarchar": return "varchar";
        case "ntext": return "text";
        default:
          throw new System.Exception("CPLpgSQL: failed to map datatype "
                                     + ( column.DataType ?? "<null>" ));
      }
    }

    /// <summary>
    /// Returns the internal catalog type names (int4, int8, float8) as stored in pg_type, unlike
    /// MapDataType which returns the DDL spelling; the altercolumn helper gets these names.
    /// </summary>
    protected string MapAttType(LANNENEX.SQL.CSQLColumn column)
    {
      switch (column.DataType)
      {
        case "image": return "bytea";
        case "bit": return "bool";
        case "datetime": return "timestamp";
        case "decimal": return "numeric";
        case "float": return "float8";
        case "int": return "int4";
        case "bigint": return "int8";
        case "nvarchar": return "varchar";
        case "ntext": return "text";
        default:
          throw new System.Exception("CPLpgSQL: failed to map datatype "
                                     + ( column.DataType ?? "<null>" ));
      }
    }
    /// <summary>
    /// Result feeds the altercolumn helper together with MapAttType, so both must describe the same
    /// catalog representation of the column.
    /// </summary>
    protected int MapAttLen(LANNENEX.SQL.CSQLColumn column)
    {
      switch ( column.DataType )
      {
        // Postgres atttypmod for varchar is the declared length plus a 4-byte header, so
        // nvarchar(50) is passed as 54; the helper compares against the catalog value in that
        // form.
        case "nvarchar": return ( column.DataSize ?? 0 ) + 4;
        // Postgres atttypmod for numeric packs precision and scale as ((precision << 16) | scale)
        // plus the 4-byte header.
        case "decimal":
          if (!column.HasDataSize) { return -1; }
          return ( ( ( column.DataSize ?? 0 ) << 16 )
            | ( column.HasDataScale ? Convert.ToInt32( column.DataScale ) : 0 ) ) + 4;
        // -1 is the atttypmod value for types without a length modifier.
        default: return -1;
      }
    }
  }
}
