/*
 * Generates PHP source, as statement trees, that uses the mysqli extension to run the insert,
 * delete, get, set, list, upload and download methods of an interface against MySQL. Each Write
 * method builds the SQL text, through the MySQL statement builders or by string concatenation, and
 * assigns it to the generated `$sql_stmt` variable. ToolboxPrepareBindExec then emits the prepare
 * call and its failure check, and fills a try block with binding, long-data sending and execute;
 * the caller keeps appending result binding, fetching and close to that same try block. Its catch
 * closes the statement and rethrows. The generated class receives its connection in its
 * constructor, and ToolboxGenerateWebServiceCreateConnection opens one from the constants that
 * GenerateWebServiceConfig defines under the model prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using LANNENEX.Code.PHP.lang;
using LANNENEX.Code.PHP.lang.expressions;
using LANNENEX.Code.PHP.lang.statements.control;
using LANNENEX.Code.PHP.lang.statements;
using LANNENEX.Code.PHP.lang.statements.Exception;

using LANNENEX.Interface;

using LANNENEX.MySQL;
using LANNENEX.MySQL.Expressions;
using LANNENEX.MySQL.Statements;
using LANNENEX.SQL;

using LANNENEX.Engine;

using CParameter = LANNENEX.Interface.CIFParameter;
using Statement = LANNENEX.Code.PHP.lang.Statement;
using Expression = LANNENEX.Code.PHP.lang.Expression;
using IdentifierExpression = LANNENEX.Code.PHP.lang.expressions.IdentifierExpression;
using FunctionCallExpression = LANNENEX.Code.PHP.lang.expressions.FunctionCallExpression;

using LANNENEX.Code.PHP.Generators;

namespace LANNENEX.Code.PHP.Generators
{
  public class MySQLforPHP : PHP5DB, ICodeGenerator
  {

    #region Types

    /// <summary>
    /// PHP identifiers and variables built once in the constructor and reused in every generated
    /// method; `mysqli_stmt_close` is the expression `$mysqli_stmt-&gt;close()`, emitted after each
    /// successful run and in every catch.
    /// </summary>
    protected readonly IdentifierExpression mysqli;
    protected readonly IdentifierExpression MYSQLI_CLIENT_FOUND_ROWS;
    protected readonly IdentifierExpression MYSQLI_INIT_COMMAND;
    protected readonly VariableExpression mysqli_stmt;
    protected readonly FunctionCallExpression mysqli_stmt_close;

    /// <summary>
    /// SQL builder whose output is turned into strings for the generated code; its Delimiter is
    /// trimmed off each built statement.
    /// </summary>
    protected readonly LANNENEX.MySQL.MySQL MySQL = new LANNENEX.MySQL.MySQL();

    /// <summary>
    /// Generated PHP `if` that throws when the connection attribute of `$this` is null.
    /// </summary>
    protected readonly Statement EnsureConnectionResource;


    protected readonly VariableExpression sql_params;

    #endregion
    #region CGCommunicator members

    public ELicenseMode LicenseMode { get { return ELicenseMode.NotApplicable; } }

    public string License { get { return string.Empty; } set { } }

    #endregion

    #region Properties

    /// <summary>
    /// Forwards to the properties object; the `as` cast yields null, and so a
    /// NullReferenceException, if `_GeneratorProperties` holds anything other than
    /// MySQLforPHPProperties. When true, inserts also write the table defaults of columns the
    /// method does not supply.
    /// </summary>
    public bool manualDefaults
    {
      get { return (_GeneratorProperties as MySQLforPHPProperties).manualDefaults; }
      set { (_GeneratorProperties as MySQLforPHPProperties).manualDefaults = value; }
    }

    public override string Description
    {
      get { return "PHP for MySQL Code Generator"; }
    }

    #endregion Properties

    #region Costructor

    public MySQLforPHP()
    {
      _GeneratorProperties = new MySQLforPHPProperties();

      this.mysqli = Id("mysqli");
      this.MYSQLI_INIT_COMMAND = Id("MYSQLI_INIT_COMMAND");
      this.MYSQLI_CLIENT_FOUND_ROWS = Id("MYSQLI_CLIENT_FOUND_ROWS");

      this.mysqli_stmt = Var("mysqli_stmt");
      this.mysqli_stmt_close = this.mysqli_stmt.InstAttr("close").Call();

      // The exception text is built at generation time from the expression's printed form, so the
      // generated message names the attribute literally.
      this.EnsureConnectionResource = this.If(is_null(this.ThisAttr(ConnectionResourceName)), this.ThrowException(this.ThisAttr(ConnectionResourceName).ToString() + " is null!"));


      this.sql_params = Var("sql_params");

    }

    #endregion

    #region CG methods

    /// <summary>
    /// Emits `define` calls for host, username, password and database with placeholder strings, and
    /// for port and socket with null. The names are the model prefix plus a suffix and must stay in
    /// step with the identifiers read by ToolboxGenerateWebServiceCreateConnection. A null list is
    /// replaced by a new one.
    /// </summary>
    protected override List<Statement> GenerateWebServiceConfig(CIFInterface inter, List<Statement> statements)
    {
      if (statements == null)
        statements = new List<Statement>();

      statements.Add(this.Define(this.@_(inter.Model.ModelInfo.Prefix + "_Host"), this.@_("__HOST_HERE__")));
      statements.Add(this.Define(this.@_(inter.Model.ModelInfo.Prefix + "_Username"), this.@_("__USERNAME_HERE__")));
      statements.Add(this.Define(this.@_(inter.Model.ModelInfo.Prefix + "_Password"), this.@_("__PASSWORD_HERE__")));
      statements.Add(this.Define(this.@_(inter.Model.ModelInfo.Prefix + "_Database"), this.@_("__DATABASE_NAME_HERE__")));

      statements.Add(this.Define(this.@_(inter.Model.ModelInfo.Prefix + "_Port"), this.Null));
      statements.Add(this.Define(this.@_(inter.Model.ModelInfo.Prefix + "_Socket"), this.Null));

      return statements;
    }

    /// <summary>
    /// Adds the connection attribute and a public `__construct` that takes the connection as its
    /// only parameter and stores it in that attribute, so every generated query goes through the
    /// caller's connection; the base class then fills in the rest of the class.
    /// </summary>
    protected override ClassStatement GenerateClassForInterface(ClassStatement cls, CIFInterface inter)
    {
      cls.AddVariable(this.ConnectionResourceName);

      FunctionStatement Constructor = this.Func(this.Mod(Visibility.PUBLIC), "__construct");
      Constructor.Parameters.Add(this.Var(this.ConnectionResourceName), null);
      cls.Functions.Add(Constructor);
      Constructor.CodeBlock.AddStatement(this.Stmt(this.Assign(this.ThisAttr(this.ConnectionResourceName), this.Var(this.ConnectionResourceName))));

      return base.GenerateClassForInterface(cls, inter);
    }

    #endregion CG methods
    #region Toolbox methods

    /// <summary>
    /// Appends one PHP variable per entry of `meth.Columns`, using the dictionary value as the
    /// variable name, and builds the matching bind-type string one character per entry, so its
    /// length always equals the number of expressions added. Example: an Int32 column followed by a
    /// string column gives "is". The order must match the order of the `?` placeholders in the SQL.
    /// </summary>
    private string ToolboxAppendSQLParameter(MethodInfo meth, List<Expression> expressions)
    {
      string ParamTypes = string.Empty;

      foreach (string mCol in meth.Columns.Values)
      {
        expressions.Add(this.Var(mCol));
        Type type = meth.Parameters[mCol].Type;

        // determine best type fit
        // b - blob
        // i - int
        // d - double
        // s - string
        string paramType = this.ToolboxTypeToBindChar(type);

        ParamTypes += paramType;
      }

      return ParamTypes;
    }

    /// <summary>
    /// Converts a model data type to its CLR type through CIFMethod2.TranslateToVariableInfo and
    /// then maps that type to a bind character.
    /// </summary>
    private string ToolboxTypeToBindChar(CModel model, EDataType? type)
    {
      CIFMethod2.VariableInfo info = CIFMethod2.TranslateToVariableInfo(model, type, false);
      
      return ToolboxTypeToBindChar(info.Type);
    }

    /// <summary>
    /// Maps CLR types to mysqli bind characters: byte[] to "b", bool, Int32 and Int64 to "i",
    /// double and decimal to "d", string and DateTime to "s". Any other type gives a single space.
    /// </summary>
    private string ToolboxTypeToBindChar(Type type)
    {
      string returnType;

      if (typeof(byte[]).Equals(type))
        returnType = "b";
      else
        if (typeof(bool).Equals(type))
          returnType = "i";
        else
          if (typeof(DateTime).Equals(type))
            returnType = "s";
          else
            if (typeof(double).Equals(type))
              returnType = "d";
            else
              if (typeof(Int64).Equals(type))
                returnType = "i";
              else
                if (typeof(Int32).Equals(type))
                  returnType = "i";
                else
                  if (typeof(string).Equals(type))
                    returnType = "s";
                  else
                    if (typeof(decimal).Equals(type))
                      returnType = "d";
                    else
                      returnType = " ";

      return returnType;
    }


    /// <summary>
    /// Emits connection code: init, then `options` setting `sql_mode = 'ANSI'` before connecting.
    /// ANSI mode makes MySQL read double quotes as identifier quotes, which the hand-built DELETE,
    /// UPDATE and SELECT strings in this class rely on. The `MYSQLI_CLIENT_FOUND_ROWS` flag makes
    /// affected_rows count matched rows rather than changed rows. Connect failures and charset
    /// failures each throw with the connection's error text.
    /// </summary>
    protected override List<Statement> ToolboxGenerateWebServiceCreateConnection(CIFInterface inter)
    {
      List<Statement> statements = new List<Statement>();

      statements.Add(this.Stmt(this.Assign(this.ConnectionResource, this.Call("MySQLi_init"))));
      statements.Add(this.Stmt(this.ConnectionResource.InstAttr("options").Call(this.MYSQLI_INIT_COMMAND, this.@_("SET sql_mode = 'ANSI'"))));

      statements.Add(this.If(this.Not(this.ConnectionResource.InstAttr("real_connect").Call(this.Id(inter.Model.ModelInfo.Prefix + "_Host"), this.Id(inter.Model.ModelInfo.Prefix + "_Username"), this.Id(inter.Model.ModelInfo.Prefix + "_Password"), this.Id(inter.Model.ModelInfo.Prefix + "_Database"), this.Id(inter.Model.ModelInfo.Prefix + "_Port"), this.Id(inter.Model.ModelInfo.Prefix + "_Socket"), this.MYSQLI_CLIENT_FOUND_ROWS)), this.ThrowException(this.Concat(this.@_("Unable to connect to MySQL: "), this.ConnectionResource.InstAttr("connect_error")))));

      statements.Add(this.If(this.Not(this.ConnectionResource.InstAttr("set_charset").Call(this.@_("utf8"))), this.ThrowException(this.Concat(this.@_("Error loading character set utf8: "), this.ConnectionResource.InstAttr("error")))));

      return statements;
    }

    /// <summary>
    /// Emits one check that stores the result set and, if there is anything to bind, binds the
    /// result columns. With `bind` null, for example when a caller passes a literal null, the
    /// result-column variables of the method are used; otherwise the given expressions are used.
    /// With nothing to bind, only `store_result` is checked. The generated `||` means `bind_result`
    /// runs only after `store_result` succeeds.
    /// </summary>
    protected List<Statement> ToolboxStoreAndBindResult(MethodInfo method, VariableExpression mysqli_stmt, params Expression[] bind)
    {
      List<Expression> res = new List<Expression>();

      if (bind != null)
      {
        res.AddRange(bind);
      }
      else
        foreach (CIFMethod2.VariableInfo info in method.ResultColumns.Values)
        {
          res.Add(this.Var(info.Name));
        }

      List<Statement> statements = new List<Statement>();

      statements.Add
        (this.If
          (

            res.Count <= 0
            ? this.Not(mysqli_stmt.InstAttr("store_result").Call())
            : this.BinOpMulti("||", this.Not(mysqli_stmt.InstAttr("store_result").Call()), this.Not(mysqli_stmt.InstAttr("bind_result").Call(res.ToArray())))


          , this.ThrowException(this.Concat(this.@_("Unable to store or bind results of query: "), mysqli_stmt.InstAttr("error")))
          )
        );

      return statements;
    }

    /// <summary>
    /// Builds an array literal mapping each result column name to the variable of the same name,
    /// which `bind_result` filled on the last fetch. It casts that array to an object, assigns it
    /// to `rowArrayVar`, and then lets the base add its own statements to the same list.
    /// </summary>
    protected override List<Statement> ToolboxGenerateReadRow(MethodInfo method, VariableExpression result, VariableExpression rowArrayVar, List<Statement> statements)
    {
      ArrayExpression retArray = this.array();

      foreach (CIFMethod2.VariableInfo var in method.ResultColumns.Values)
      {
        retArray.OrderedMap.Add(this.Pair(var.Name, this.Var(var.Name)));
      }

      statements.Add(this.Stmt(this.Assign(rowArrayVar, this.CastObj(retArray))));

      return base.ToolboxGenerateReadRow(method, result, rowArrayVar, statements);
    }


    /// <summary>
    /// Returns the prepare assignment, its `=== false` check and the try statement with a catch
    /// that closes the statement and rethrows. With `types` null nothing else is placed in the try
    /// block, so the caller must emit binding and execute itself.
    /// </summary>
    protected List<Statement> ToolboxPrepareBindExec(Expression sql, TryStatement tryStmt, string types, params Expression[] bindable)
    {
      List<Statement> statements = new List<Statement>()
      {
        this.Stmt(this.Assign(this.mysqli_stmt, this.ThisAttr(this.ConnectionResourceName).InstAttr("prepare").Call(sql))),
        this.If
        (
          this.BinOp(this.mysqli_stmt, "===", this.False),
          this.ThrowException(this.Concat(sql, this.@_(": prepare statement failed: "), this.ThisAttr(this.ConnectionResourceName).InstAttr("error")))
        )
      };


      if (types != null)
      {
        // Thrown at generation time, not in PHP, so a method whose placeholder count and type
        // string disagree cannot be generated.
        if (types.Length != bindable.Length)
          throw new System.Exception("Parameter type specification and number of parameters mismatch");

        // An empty type string skips `bind_param` but still emits execute, as the LAST_INSERT_ID
        // query needs.
        if (types.Length > 0)
        {
          FunctionCallExpression call =  mysqli_stmt.InstAttr("bind_param").Call(this.@_(types));

          call.Parameters.AddRange(bindable);

          tryStmt.CodeBlock.Add(this.If(this.Not(call), this.ThrowException(this.Concat(this.@_("Bind parameters failed: "), this.mysqli_stmt.InstAttr("error")))));

          // Finds the position of each "b" in `types` by splitting on it: the running sum of
          // segment lengths plus the post-increment gives each blob index. Example: "sbsb" splits
          // into "s","s","", giving indexes 1 and 3; the trailing segment pushes `step` to 4,
          // which fails the bounds test. Each blob is then sent with `send_long_data`.
          int step = 0;
          foreach (string str in types.Split('b'))
          {
            step += str.Length;

            if (step < types.Length)
            {
              // A variable printed as `$fileHandle` is sent as the result of `file_get_contents`
              // on it; any other blob is sent as the bound value itself.
              if (bindable[step] is VariableExpression && (bindable[step] as VariableExpression).ToString() == "$fileHandle")
                tryStmt.CodeBlock.Add(this.If(this.Not(mysqli_stmt.InstAttr("send_long_data").Call(this.@_(step), Call("file_get_contents", bindable[step++]))), this.ThrowException(this.Concat(this.@_("Bind long parameters failed: "), this.mysqli_stmt.InstAttr("error")))));
              else
                tryStmt.CodeBlock.Add(this.If(this.Not(mysqli_stmt.InstAttr("send_long_data").Call(this.@_(step), bindable[step++])), this.ThrowException(this.Concat(this.@_("Bind atomic binary parameters failed: "), this.mysqli_stmt.InstAttr("error")))));
            }
          }

        }

        tryStmt.CodeBlock.Add(this.If(this.Not(mysqli_stmt.InstAttr("execute").Call()), this.ThrowException(this.Concat(sql, this.@_(": "), this.mysqli_stmt.InstAttr("error")))));
      }

      // The try statement goes into `statements` here, but callers append to `tryStmt.CodeBlock`
      // after this returns, so the prepare check precedes everything they add.
      statements.Add(tryStmt.AddCatch(this.Catch(this.Exception, this.Var("e"), this.Stmt(mysqli_stmt_close), this.Throw(this.Var("e")))));

      return statements;
    }

    /// <summary>
    /// Returns the first input argument flagged IsID; a method without one fails generation with an
    /// exception.
    /// </summary>
    private CParameter ToolboxGetIDParameter(CIFMethod method)
    {
      CParameter p = method.InArgs.Find((CParameter par) => { return par.IsID; });

      if (p == null)
        throw new System.Exception("ID parameter not found in argument list of '" + method.Name + "'!");

      return p;
    }

    /// <summary>
    /// Returns the first input argument flagged IsUnique; fails generation if none exists.
    /// </summary>
    private CParameter ToolboxGetUniqueParameter(CIFMethod method)
    {
      CParameter p = method.InArgs.Find((CParameter par) => { return par.IsUnique; });

      if (p == null)
        throw new System.Exception("No unique parameter not found in argument list of '" + method.Name + "'!");

      return p;
    }

    #endregion Toolbox methods

    #region CG method generation

    #region InsertMethod

    /// <summary>
    /// Generates an INSERT followed by `SELECT LAST_INSERT_ID()` on the same connection, casting
    /// the fetched id to int into ReturnVar.
    /// </summary>
    protected override void WriteNewMethodReturnInt(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar)
    {
      CIFMethod m = meth.Method;

      InsertStatement InsertSql = new InsertStatement(MySQL, new LANNENEX.MySQL.Expressions.IdentifierExpression(MySQL, m.Table.MakeName()));

      List<CSQLColumn> WritableColumns = new List<CSQLColumn>(m.Table.Columns);
      List<object> BindableValues = new System.Collections.Generic.List<object>();

      // Only method columns that match a table column by name become `?` placeholders. Each match
      // is removed from WritableColumns, so the defaults pass below covers only columns the method
      // does not supply.
      foreach (KeyValuePair<string, string> kvp in meth.Columns)
      {
        CSQLColumn Column = WritableColumns.Find((CSQLColumn c) => { return c.MakeName() == kvp.Key; });

        if (Column != null)
        {
          InsertSql.AddColumns(Column.MakeName());
          BindableValues.Add(new RawExpression(MySQL, "?"));
          WritableColumns.Remove(Column);
        }
      }

      // Defaults that are not blank are inserted as raw SQL text, not bound parameters.
      if (manualDefaults)
        foreach (CSQLColumn Column in WritableColumns)
        {
          if (Column.Default != null && !string.Empty.Equals(Column.Default.Trim()))
          {
            InsertSql.AddColumns(Column.MakeName());
            BindableValues.Add(new RawExpression(MySQL, Column.Default));
          }
        }

      InsertSql.AddRow(BindableValues.ToArray());

      List<Expression> expressions = new List<Expression>();

      string ParamTypes = ToolboxAppendSQLParameter(meth, expressions);

      List<Statement> statements = func.CodeBlock.Statements;

      // The builder's trailing delimiter is trimmed so the prepared string is a single statement
      // without a terminator.
      statements.Add(this.Stmt(this.Assign(this.sql_stmt, this.@_(InsertSql.ToString().Trim().TrimEnd(MySQL.Delimiter.ToCharArray())))));
      TryStatement tryStmt = this.Try();
      statements.AddRange(this.ToolboxPrepareBindExec(this.sql_stmt, tryStmt, ParamTypes, expressions.ToArray()));
      tryStmt.CodeBlock.Add(this.Stmt(this.mysqli_stmt_close));

      statements.Add(this.Stmt(this.Assign(this.sql_stmt, this.@_("SELECT LAST_INSERT_ID()"))));
      tryStmt = this.Try();
      // An empty type string with no bindables passes the length check and emits prepare and
      // execute only.
      statements.AddRange(this.ToolboxPrepareBindExec(this.sql_stmt, tryStmt, string.Empty));
      tryStmt.CodeBlock.Statements.AddRange(this.ToolboxStoreAndBindResult(meth, this.mysqli_stmt, ReturnVar));
      tryStmt.CodeBlock.Add(this.Stmt(this.mysqli_stmt.InstAttr("fetch").Call()));
      tryStmt.CodeBlock.Add(this.Stmt(this.Assign(ReturnVar, this.CastInt(ReturnVar))));
      tryStmt.CodeBlock.Add(this.Stmt(this.mysqli_stmt_close));
    }

    #endregion

    #region DeleteMethod

    /// <summary>
    /// Deletes by ID with a double-quoted hand-built statement and returns affected_rows as an int,
    /// so 0 means no row had that ID. The bind character comes from the model's dtID type.
    /// </summary>
    protected override void WriteDeleteMethodReturnInt(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar)
    {
      CIFMethod m = meth.Method;
      
      List<Statement> statements = func.CodeBlock.Statements;

      statements.Add(this.Stmt(this.Assign(this.sql_stmt, this.@_("DELETE FROM \"" + m.Table.MakeName() + "\" WHERE \"" + m.Table.GetID().MakeName() + "\" = ?"))));

      TryStatement tryStmt = this.Try();

      statements.AddRange(this.ToolboxPrepareBindExec(this.sql_stmt, tryStmt, ToolboxTypeToBindChar(m.Model, EDataType.dtID), this.Var(ToolboxGetIDParameter(m).SafeName)));

      tryStmt.CodeBlock.Add(this.Stmt(this.Assign(ReturnVar, this.CastInt(this.mysqli_stmt.InstAttr("affected_rows")))));
      tryStmt.CodeBlock.Add(this.Stmt(this.mysqli_stmt_close));
    }

    #endregion

    #region GetMethod / ObjectMethod

    /// <summary>
    /// Selects one row by the method's unique parameter into ReturnVar as an object.
    /// </summary>
    protected override void WriteGetMethodReturnObject(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar)
    {
      CIFMethod method = meth.Method;

      List<Statement> statements = func.CodeBlock.Statements;

      CParameter param = ToolboxGetUniqueParameter(method);

      SelectStatement sqlSelect = new SelectStatement(MySQL, new SelectExpression(MySQL, null, method.Table.MakeName(), new BinaryExpression(MySQL, "=", new LANNENEX.MySQL.Expressions.IdentifierExpression(MySQL, param.Column.MakeName()), new RawExpression(MySQL, "?"))));

      foreach (string col in meth.ResultColumns.Keys)
        sqlSelect.SelectExpression.SelectionExpressions.Add(new LANNENEX.MySQL.Expressions.IdentifierExpression(MySQL, col));

      // We limit to 2 rows to see, if there are more than one - the input wasn't good
      sqlSelect.SelectExpression.Limit = 2;

      statements.Add(this.Stmt(this.Assign(this.sql_stmt, this.@_(sqlSelect.ToString().Trim().TrimEnd(MySQL.Delimiter.ToCharArray())))));

      TryStatement tryStmt = this.Try();

      statements.AddRange(this.ToolboxPrepareBindExec(this.sql_stmt, tryStmt, ToolboxTypeToBindChar(method.Model, param.DataType), this.Var(param.SafeName)));

      tryStmt.CodeBlock.Statements.AddRange(this.ToolboxStoreAndBindResult(meth, this.mysqli_stmt, null));

      CodeBlock resultCB = tryStmt.CodeBlock;

      // The duplicate check comes first in the loop body and ToolboxGenerateReadRow appends after
      // it, so on the second row ReturnVar already holds the first row and the throw fires. With
      // no row, the loop never runs and ReturnVar is left as it was.
      WhileStatement whileStmt = this.While(this.mysqli_stmt.InstAttr("fetch").Call(), this.If(this.Not(this.is_null(ReturnVar)), this.ThrowException("Operation selected more than one row")));

      resultCB.Add(whileStmt);

      ToolboxGenerateReadRow(meth, null, ReturnVar, whileStmt.CodeBlock.Statements);

      tryStmt.CodeBlock.Add(this.Stmt(this.mysqli_stmt_close));
    }

    #endregion

    #region SetMethod

    /// <summary>
    /// Updates the method's columns of the row with the given ID and returns affected_rows; with
    /// the found-rows flag this counts matched rows.
    /// </summary>
    protected override void WriteSetMethodReturnInt(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar)
    {
      CIFMethod m = meth.Method;

      List<Statement> statements = func.CodeBlock.Statements;

      UpdateStatement sqlUpdate = new UpdateStatement(this.MySQL, new TableReference(this.MySQL, m.Table.MakeName()));

      // Placeholders follow the keys of `meth.Columns` while ToolboxAppendSQLParameter follows its
      // values; both walk the same dictionary, so the two line up.
      foreach (string col in meth.Columns.Keys)
        sqlUpdate.SetExpressions.Add
          (
            new BinaryExpression
            (
              this.MySQL,
              "=",
              new LANNENEX.MySQL.Expressions.IdentifierExpression(this.MySQL, col),
              new RawExpression(this.MySQL, "?")
            )
          );

      sqlUpdate.WhereCondition = new BinaryExpression(this.MySQL, "=", m.Table.GetID().MakeName(), new RawExpression(this.MySQL, "?"));

      statements.Add(this.Stmt(this.Assign(this.sql_stmt, this.@_(sqlUpdate.ToString().Trim().TrimEnd(MySQL.Delimiter.ToCharArray())))));

      List<Expression> expressions = new List<Expression>();

      string ParamTypes = ToolboxAppendSQLParameter(meth, expressions);

      // The ID is bound last with "i" to match the trailing WHERE placeholder. Example: columns
      // typed string and int give "si" plus "i", so "sii".
      expressions.Add(this.Var(ToolboxGetIDParameter(m).SafeName));
      ParamTypes += "i";


      TryStatement tryStmt = this.Try();

      statements.AddRange(this.ToolboxPrepareBindExec(this.sql_stmt, tryStmt, ParamTypes, expressions.ToArray()));
      tryStmt.CodeBlock.Add(this.Stmt(this.Assign(ReturnVar, this.CastInt(this.mysqli_stmt.InstAttr("affected_rows")))));
      tryStmt.CodeBlock.Add(this.Stmt(this.mysqli_stmt_close));
    }

    #endregion

    #region ListMethod / CollectionMethod

    /// <summary>
    /// Builds the list query at runtime and appends each fetched row object to the ReturnVar array.
    /// </summary>
    protected override void WriteListMethodReturnArray(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar)
    {
      CIFMethod m = meth.Method;

      List<Statement> statements = func.CodeBlock.Statements;

      // This is the same variable as `sql_stmt`: the base-generated SQL body gets an optional
      // LIMIT and then the "SELECT " prefix.
      VariableExpression sqlLimitVar = this.sql_stmt;

      statements.AddRange(this.ToolboxListMethodGenerateSQLStatementCode(m, this.sql_stmt));

      VariableExpression maxRowsToReturn = this.Var("maxRowsToReturn");
      // `$maxRowsToReturn` is appended only when truthy and fully matching the pattern, for
      // example "10" or "20, 10". An empty value is skipped by the truthiness test.
      statements.Add
      (
        this.If
        (
          this.BinOp
          (
            maxRowsToReturn,
            "&&",
            this.BinOp
            (
              this.Call("preg_match", this.@_("/^\\s*\\d*(\\s*,\\s*\\d+)?\\s*$/"), maxRowsToReturn),
              "==",
              this.@_((int)1)
            )
          ),
          this.Stmt
          (
            this.Assign
            (
              sqlLimitVar,
              this.Concat(sqlLimitVar, this.@_(" LIMIT "), maxRowsToReturn)
            )
          )
        )
      );
      statements.Add
      (
        this.Stmt
        (
          this.Assign
          (
            sqlLimitVar,
            this.Concat
            (
              this.@_("SELECT "),
              sqlLimitVar
            )
          )
        )
      );

      TryStatement tryStmt = this.Try();

      List<Expression> expressions = new List<Expression>();
      string types = string.Empty;
      // Bind types and variables come from `m.Bind` in order, one character per parameter.
      foreach (CParameter param in m.Bind)
      {
        types += ToolboxTypeToBindChar(m.Model, param.DataType);
        expressions.Add(this.Var(param.SafeName));
      }

      // With ExtendedQuery the helper is called with null types, so it only prepares. Binding is
      // then done at runtime: `$bind` holds the statement, the type string and the variables, and
      // each entry of `$extendedParameters` is appended with an extra "s". The array is then
      // passed to `call_user_func_array`.
      if (m.ExtendedQuery)
      {
        statements.AddRange(this.ToolboxPrepareBindExec(this.sql_stmt, tryStmt, null));

        expressions.Insert(0, this.@_(types));
        expressions.Insert(0, this.mysqli_stmt);
        VariableExpression bindVar = this.Var("bind");

        tryStmt.CodeBlock.Add(this.Stmt(this.Assign(bindVar, this.array(expressions.ToArray()))));

        tryStmt.CodeBlock.Add
        (
          this.For
          (
            this.Assign(this.Var("i"), this.@_(0)),
            this.BinOp(this.Var("i"), "<", this.count(this.Var("extendedParameters"))),
            this.BinOp(this.Var("i"), "++", null),
            this.Stmt(bindVar.AddArrayElement(this.Var("extendedParameters")[this.Var("i")])),
            this.Stmt(this.BinOp(bindVar[1], ".=", this.@_("s")))
          )
        );

        Statement bindParameterStmt = this.If
        (
          this.Not(Call("call_user_func_array", this.@_("mysqli_stmt_bind_param"), bindVar)),
          this.ThrowException(this.Concat(this.@_("Bind parameters failed: "), mysqli_stmt.InstAttr("error")))
        );

        // With no generation-time types, the bind call is wrapped so it runs only when `$bind[1]`
        // is non-empty, that is, when at least one extended parameter was added.
        if (string.IsNullOrEmpty(types))
          bindParameterStmt = this.If(this.strlen(bindVar[1]), bindParameterStmt);

        tryStmt.CodeBlock.Add(bindParameterStmt);

        // Execute is emitted here because the null-types call above left it out.
        tryStmt.CodeBlock.Add(this.If(this.Not(mysqli_stmt.InstAttr("execute").Call()), this.ThrowException(this.Concat(sql_stmt, this.@_(": "), mysqli_stmt.InstAttr("error")))));
      }
      else
        statements.AddRange(this.ToolboxPrepareBindExec(this.sql_stmt, tryStmt, types, expressions.ToArray()));

      tryStmt.CodeBlock.Statements.AddRange(this.ToolboxStoreAndBindResult(meth, this.mysqli_stmt, null));

      VariableExpression rowArray = this.Var("row");

      // The loop ends when `fetch` returns a falsy value; each pass builds `$row` from the bound
      // columns and appends it to the result.
      WhileStatement whileStmt = this.While(this.mysqli_stmt.InstAttr("fetch").Call());

      this.ToolboxGenerateReadRow(meth, null, rowArray, whileStmt.CodeBlock.Statements);
      whileStmt.CodeBlock.Add(this.Stmt(ReturnVar.AddArrayElement(rowArray)));

      tryStmt.CodeBlock.Add(whileStmt);
      tryStmt.CodeBlock.Add(this.Stmt(mysqli_stmt_close));
    }

    #endregion

    #region UploadMethod / DownloadMethod

    /// <summary>
    /// After the base upload code, emits a block that runs only when `$endOfTransaction` is true.
    /// It writes the blob column of the row with the given ID from `$fileHandle`, sent through
    /// `send_long_data` because of the "b" type, and then calls `unlink` on `$fileHandle`.
    /// </summary>
    protected override void WriteUploadMethodCode(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar)
    {
      CIFMethod m = meth.Method;

      base.WriteUploadMethodCode(meth, func, ReturnVar);

      List<Statement> statements = func.CodeBlock.Statements;

      IfStatement ifStmt = this.If(this.Var("endOfTransaction"));

      statements.Add(ifStmt);

      ifStmt.CodeBlock.Add(this.Stmt(this.Assign(this.sql_stmt, this.@_("UPDATE \"" + m.Table.MakeName() + "\" SET \"" + this.ToolboxUploadDownloadMethodGetBlobField(m, m.InArgs).Column.MakeName() + "\" = ? WHERE \"" + m.Table.GetID().MakeName() + "\" = ?"))));

      TryStatement tryStmt = this.Try();

      ifStmt.CodeBlock.AddStatement(this.ToolboxPrepareBindExec(this.sql_stmt, tryStmt, "bi", this.Var("fileHandle"), this.Var(this.ToolboxGetIDParameter(m).SafeName)).ToArray());
      tryStmt.CodeBlock.Add(this.Stmt(this.mysqli_stmt_close));
      ifStmt.CodeBlock.Add(this.Stmt(this.Call("unlink", this.Var("fileHandle"))));
    }

    /// <summary>
    /// Selects the blob column of the row with the given ID and binds it to `$transactionId`. It
    /// requires exactly one row, which is readable through `num_rows` because `store_result` ran
    /// first, and a fetch returning true; the base then continues in the same statement list. A
    /// null list is replaced by a new one.
    /// </summary>
    protected override void WriteDownloadMethodCode(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar, List<Statement> statements)
    {
      CIFMethod m = meth.Method;

      if (statements == null)
        statements = new List<Statement>();

      statements.Add(this.Stmt(this.Assign(this.sql_stmt, this.@_("SELECT \"" + this.ToolboxUploadDownloadMethodGetBlobField(m, m.OutArgs).Column.MakeName() + "\" FROM \"" + m.Table.MakeName() + "\" WHERE \"" + m.Table.GetID().MakeName() + "\" = ?"))));

      TryStatement tryStmt = this.Try();

      statements.AddRange(this.ToolboxPrepareBindExec(this.sql_stmt, tryStmt, "i", this.Var(this.ToolboxGetIDParameter(m).SafeName)));

      tryStmt.CodeBlock.Statements.AddRange(this.ToolboxStoreAndBindResult(meth, this.mysqli_stmt, this.Var("transactionId")));

      tryStmt.CodeBlock.Add(this.If(this.BinOp(this.mysqli_stmt.InstAttr("num_rows"), "!==", this.@_(1)), this.ThrowException("More or less than 1 row of data selected!")));
      tryStmt.CodeBlock.Add(this.If(this.BinOp(this.mysqli_stmt.InstAttr("fetch").Call(), "!==", this.True), this.ThrowException(this.Concat(this.@_("Unable to read results of query: "), this.mysqli_stmt.InstAttr("error")))));

      tryStmt.CodeBlock.Add(this.Stmt(this.mysqli_stmt_close));

      base.WriteDownloadMethodCode(meth, func, ReturnVar, statements);
    }

    #endregion

    #endregion CG methods
  }
}
