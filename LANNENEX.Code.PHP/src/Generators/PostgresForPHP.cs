/*
 * Generates PHP source that reads and writes PostgreSQL through the pg_* extension functions, by
 * assembling statement trees with the builder helpers of PHP5DB. The constructor prepares shared
 * expressions such as the $pg_result variable and the pg_free_result call. Each Write*Method
 * override appends to the generated function's code block in a fixed order: value conversions, the
 * SQL text in sql_stmt, then ToolboxPrepareBindExec. That helper emits the prepare and puts the
 * execute into the caller's TryStatement. The caller keeps that TryStatement and appends row
 * handling and the final pg_free_result to it.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;

using LANNENEX.Interface;
using LANNENEX.SQL;
using LANNENEX.Code.PHP.lang;
using LANNENEX.Code.PHP.lang.expressions;
using LANNENEX.Code.PHP.lang.statements;
using LANNENEX.Code.PHP.lang.statements.control;
using LANNENEX.Code.PHP.lang.statements.Exception;
using LANNENEX.Engine;

namespace LANNENEX.Code.PHP.Generators
{
  public class PostgresForPHP : PHP5DB, ICodeGenerator
  {
    /// <summary>
    /// reusable variables
    /// </summary>
    protected readonly VariableExpression
    pg_result;

    /// <summary>
    /// reusable functions
    /// </summary>
    protected readonly FunctionCallExpression
    pg_result_close,
    pg_connection_error;

    /// <summary>
    /// reusable statements
    /// </summary>
    protected readonly Statement
    EnsureConnectionResource;

    /// <summary>
    /// Reusable variables for SQL code generation.
    /// </summary>
    protected readonly VariableExpression
    sql_params;


    #region ICodeGenerator Members


    /// <summary>
    /// Always NotApplicable, so no license text is needed for this generator.
    /// </summary>
    public ELicenseMode LicenseMode
    {
      get
      {
        return ELicenseMode.NotApplicable;
      }
    }

    /// <summary>
    /// Reads as an empty string, and any value assigned is discarded.
    /// </summary>
    public string License
    {
      get { return string.Empty; }
      set { }
    }

    public override string Description
    {
      get { return "PHP for PostgreSQL Code Generator"; }
    }

    #endregion

    public PostgresForPHP()
    {
      // must use a different _GeneratorProperties without causing the class to
      // be recompiled.  must happen before class initialization.
      this._GeneratorProperties = new PostgresforPHPProperties();

      // Every generated query stores its result in the same PHP variable $pg_result, so each
      // method frees it before the next query reuses it.
      pg_result = Var("pg_result");
      pg_result_close = Call("pg_free_result", pg_result);
      pg_connection_error = Call("pg_last_error", ThisAttr(ConnectionResourceName));

      // The exception message is built now, at generation time, from the text form of the property
      // expression, not from a runtime value.
      EnsureConnectionResource = If(is_null(ThisAttr(ConnectionResourceName)),
                                    ThrowException(ThisAttr(ConnectionResourceName).ToString() + " is null!"));
      
    }

    protected override List<Statement> 
    GenerateWebServiceConfig(CIFInterface inter, List<Statement> statements)
    {
      if (statements == null)
        statements = new List<Statement>();

      // Emits a PHP define whose name is the model prefix plus "_ConnectionString"; the pg_connect
      // call from ToolboxGenerateWebServiceCreateConnection refers to this constant by that same
      // name.
      statements.Add(Define(@_(inter.Model.ModelInfo.Prefix + "_ConnectionString"),
                            @_("host=_IPADDR_HERE_ port=5432 dbname=_DATABASE_HERE_ user=_USERID_HERE_ password=_PASSWORD_HERE_")));

      return statements;
    }

    protected override ClassStatement GenerateClassForInterface(ClassStatement cls, CIFInterface inter)
    {
      // Gives the generated class a property for the connection resource and a constructor that
      // copies its argument into it; the base class then adds the rest of the class after these
      // members.
      cls.AddVariable(ConnectionResourceName);

      FunctionStatement constructor;
      cls.Functions.Add(constructor = Func(Mod(Visibility.PUBLIC), "__construct"));
      constructor.Parameters.Add(Var(ConnectionResourceName), null);
      constructor.CodeBlock.AddStatement(
        Stmt(Assign(ThisAttr(ConnectionResourceName), Var(ConnectionResourceName))));

      return base.GenerateClassForInterface(cls, inter);
    }

    protected override List<Statement> ToolboxGenerateWebServiceCreateConnection(CIFInterface inter)
    {
      List<Statement> statements;

      statements = new List<Statement>();

      statements.Add(Stmt(Assign(ConnectionResource, 
                                 Call("pg_connect", 
                                      Id(inter.Model.ModelInfo.Prefix + "_ConnectionString")))));

      // pg_connect yields false when it fails, so the generated code throws with pg_last_error
      // text instead of continuing with an unusable resource.
      statements.Add(If(Not(ConnectionResource),
                        ThrowException(Concat(@_("Unable to connect to postgresql database: "), Call("pg_last_error", ConnectionResource)))));

      // The client encoding is set once, right after a successful connect, so every later query on
      // this connection exchanges text as UTF8.
      statements.Add(Stmt(Call("pg_set_client_encoding", ConnectionResource, @_("UTF8"))));

      return statements;
    }



    /// <summary>
    /// Fills a new stdClass with one property per result column, read by position from $pg_result
    /// at the given row. The index i follows the enumeration order of ResultColumns.Values, which
    /// matches the order of ResultColumns.Keys used to build the SELECT list. Example: columns id,
    /// name, data(blob) are read at indexes 0, 1, 2, and data is passed through pg_unescape_bytea.
    /// </summary>
    protected List<Statement>
    ToolboxGenerateReadRow(MethodInfo method,
                           VariableExpression result, 
                           VariableExpression rowArrayVar, 
                           Expression rowIndex,
                           List<Statement> statements)
    {
      statements.Add(Stmt(Assign(rowArrayVar, New("stdClass"))));

      int
      i = 0;

      // all the commonly specified columns
      foreach (CIFMethod2.VariableInfo c in method.ResultColumns.Values)
      {
        if (c.EDataType != EDataType.dtBlob)
          statements.Add(Stmt(Assign(rowArrayVar.InstAttr(c.Name), Call("pg_fetch_result", pg_result, rowIndex, @_(i++)))));
        else
          statements.Add(Stmt(Assign(rowArrayVar.InstAttr(c.Name), (Expression)Call("pg_unescape_bytea", Call("pg_fetch_result", pg_result, rowIndex, @_(i++))))));
      }

      // pg_fetch_result returns booleans as the strings "t" or "f", so this second pass turns them
      // into PHP true/false while keeping null; it must follow the first loop, which sets the raw
      // values.
      foreach (CIFMethod2.VariableInfo c in method.ResultColumns.Values)
      {
        if (c.EDataType == EDataType.dtBool)
        {
          statements.Add(Stmt(Assign(rowArrayVar.InstAttr(c.Name),
                                     IfElse(Not(is_null(rowArrayVar.InstAttr(c.Name))),
                                            BinOp(rowArrayVar.InstAttr(c.Name), "==", @_("t")),
                                            Null))));
        }
      }

      statements = base.ToolboxGenerateReadRow(method, result, rowArrayVar, statements);

      return statements;
    }

    /// <summary>
    /// Emits pg_prepare of an unnamed statement ("") outside the try, throwing if it returns false.
    /// pg_execute of that unnamed statement with the bindable values goes into tryStmt. The catch
    /// frees the result and rethrows. Bind values are matched to $1, $2, … by array position, so
    /// their order must follow the placeholders in sql.
    /// </summary>
    protected List<Statement> ToolboxPrepareBindExec(Expression sql, TryStatement tryStmt, params Expression[] bindable)
    {
      List<Statement> statements;

      statements = new List<Statement>();

      statements.Add(If(BinOp(Call("pg_prepare", ThisAttr(ConnectionResourceName), @_(""), sql), "===", False),
                        ThrowException(Concat(sql, @_(": prepare statement failed: "), pg_connection_error))));

      tryStmt.CodeBlock.Add(Stmt(Assign(pg_result, Call("pg_execute", @_(""), array(bindable)))));
      tryStmt.CodeBlock.Add(If(BinOp(pg_result, "===", False),
                               ThrowException(Concat(sql, @_(": "), pg_connection_error))));

      statements.Add(tryStmt.AddCatch(Catch(Exception, Var("e"), Stmt(pg_result_close), Throw(Var("e")))));

      return statements;
    }

    CIFParameter ToolboxGetIDParameter(CIFMethod method)
    {
      // Find returns the first InArgs parameter flagged IsID; a method without one stops
      // generation with an exception naming the method.
      CIFParameter parm = method.InArgs.Find(p => p.IsID);

      if (parm == null)
        throw new Exception("ID parameter not found in argument list of '" + method.Name + "'!");

      return parm;
    }


    CIFParameter ToolboxGetUniqueParameter(CIFMethod method)
    {
      // Same lookup for the first parameter flagged IsUnique, used as the key of Get and Update
      // queries.
      CIFParameter parm = method.InArgs.Find(p => p.IsUnique);

      if (parm == null)
        throw new Exception("No unique parameter not found in argument list of '" + method.Name + "'!");

      return parm;
    }

    protected override void WriteNewMethodReturnInt(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar)
    {
      CIFMethod method = meth.Method;
      List<string>
      columns = new List<string>(),
      positions = new List<string>();

      List<Expression>
      bindParams = new List<Expression>();

      List<string>
      boolColsToChange = new List<string>();

      // Walks the table's columns in table order and keeps only those that the method maps to a
      // parameter. Each kept column receives the next positional placeholder. Example: with mapped
      // columns name and active, the columns list becomes "name","active" and the positions become
      // $1,$2.
      foreach (CSQLColumn column in method.Table.Columns)
        if (meth.Columns.ContainsKey(column.MakeName()))
        {
          columns.Add("\"" + column.MakeName() + "\"");
          positions.Add("$" + (positions.Count + 1));

          // Blob values are passed through pg_escape_bytea and then str_replace turns doubled
          // backslashes into single ones and doubled quotes into single ones, before the value is
          // bound.
          if (meth.Parameters[meth.Columns[column.MakeName()]].EDataType != EDataType.dtBlob)
            bindParams.Add(Var(meth.Columns[column.MakeName()]));
          else
            bindParams.Add((Expression)Call("str_replace",
                                            array(@_(@"\\"), @_("''")), // search
                                            array(@_(@"\"), @_("'")), // replace
                                            Call("pg_escape_bytea", Var(meth.Columns[column.MakeName()])))); // subject

          if (meth.Parameters[meth.Columns[column.MakeName()]].EDataType == EDataType.dtBool)
            boolColsToChange.Add(meth.Columns[column.MakeName()]);
        }

      List<Statement> statements = func.CodeBlock.Statements;

      // Boolean parameters are rewritten to "t"/"f" in place, unless null, before the execute
      // statement. The bind array reads these same variables, so the converted values are the ones
      // sent.
      foreach (var col in boolColsToChange)
        statements.Add(If(Not(is_null(Var(col))),
                          Stmt(Assign(Var(col),
                                      IfElse(Var(col), @_("t"), @_("f"))))));

      // With no mapped columns the statement falls back to INSERT … DEFAULT VALUES; otherwise it
      // is, for example, INSERT INTO "t" ("name","active") VALUES ($1,$2);.
      statements.Add(Stmt(Assign(sql_stmt,
                                 @_("INSERT INTO \"" + meth.Method.Table.MakeName() + "\" " +
                                      (columns.Count > 0
                                        ? "(" + String.Join(",", columns.ToArray()) + ") VALUES (" + String.Join(",", positions.ToArray()) + ")"
                                        : "DEFAULT VALUES") +
                                 ";"))));

      TryStatement tryStmt;
      statements.AddRange(ToolboxPrepareBindExec(sql_stmt, tryStmt = Try(), bindParams.ToArray()));

      // The insert result is freed inside the first try, before $pg_result is overwritten by the
      // lastval query.
      tryStmt.CodeBlock.Add(Stmt(pg_result_close));

      // lastval() returns the sequence value most recently generated in this session, which the
      // generated code returns as the new row's id.
      statements.Add(Stmt(Assign(sql_stmt, @_("SELECT lastval();"))));

      statements.AddRange(ToolboxPrepareBindExec(sql_stmt, tryStmt = Try()));

      tryStmt.CodeBlock.Add(Stmt(Assign(Var("rows"), Call("pg_num_rows", pg_result))));

      // Exactly one row is expected from lastval; any other count throws before pg_fetch_result
      // reads row 0, column 0.
      tryStmt.CodeBlock.Add(If(BinOp(Var("rows"), "!==", @_(1)),
                               ThrowException(Concat(@_("Unable to fetch row: "), pg_connection_error))));

      tryStmt.CodeBlock.Add(Stmt(Assign(ReturnVar, CastInt(Call("pg_fetch_result",
                                                                pg_result,
                                                                @_(0),
                                                                @_(0))))));

      tryStmt.CodeBlock.Add(Stmt(pg_result_close));
    }

    protected override void WriteDeleteMethodReturnInt(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar)
    {
      CIFMethod method = meth.Method;      

      List<Statement> statements = func.CodeBlock.Statements;

      // Deletes by the table's ID column, binding the method's ID parameter as $1; the returned
      // int is the number of rows deleted.
      statements.Add(Stmt(Assign(sql_stmt,
                                 @_("DELETE FROM \"" + meth.Method.Table.MakeName() +
                                    "\" WHERE \"" + meth.Method.Table.GetID().MakeName() + "\" = $1"))));

      TryStatement tryStmt;
      statements.AddRange(ToolboxPrepareBindExec(sql_stmt, tryStmt = Try(),
                                                 Var(ToolboxGetIDParameter(method).SafeName)));

      tryStmt.CodeBlock.Add(Stmt(Assign(ReturnVar, CastInt(Call("pg_affected_rows", pg_result)))));
      tryStmt.CodeBlock.Add(Stmt(pg_result_close));
    }

    protected override void WriteGetMethodReturnObject(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar)
    {
      CIFMethod method = meth.Method;

      List<Statement> statements = func.CodeBlock.Statements;

      CIFParameter uniqueParam = ToolboxGetUniqueParameter(method);

      List<string> columns = new List<string>();
      // The select list follows ResultColumns.Keys, the same order ToolboxGenerateReadRow uses for
      // its positional reads.
      foreach (string column in meth.ResultColumns.Keys)
        columns.Add("\"" + column + "\"");

      statements.Add(Stmt(Assign(sql_stmt,
                                 @_("SELECT " + String.Join(",", columns.ToArray()) +
                                    " FROM \"" + meth.Method.Table.MakeName() +
                                    "\" WHERE \"" + uniqueParam.Column.MakeName() + "\"=$1"))));


      TryStatement tryStmt;
      statements.AddRange(ToolboxPrepareBindExec(sql_stmt, tryStmt = Try(),
                                                 Var(uniqueParam.SafeName)));


      tryStmt.CodeBlock.Add(Stmt(Assign(Var("rows"), Call("pg_num_rows", pg_result))));

      // Any count other than one, including zero for a missing key, throws with the count in the
      // message. The loop below therefore runs once and fills the return object from row 0.
      tryStmt.CodeBlock.Add(If(BinOp(Var("rows"), "!==", @_(1)),
                               ThrowException(Concat(@_("Operation selected "), Var("rows"), @_(" rows!")))));


      ForStatement forStmt;
      tryStmt.CodeBlock.Add(forStmt = For(Assign(Var("i"), @_(0)),
                                          BinOp(Var("i"), "<", Var("rows")),
                                          BinOp(Var("i"), "++", null)));

      ToolboxGenerateReadRow(meth, null, ReturnVar, Var("i"), forStmt.CodeBlock.Statements);


      tryStmt.CodeBlock.Add(Stmt(pg_result_close));
    }

    protected override void WriteSetMethodReturnInt(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar)
    {
      CIFMethod method = meth.Method;

      List<Statement> statements = func.CodeBlock.Statements;

      CIFParameter uniqueParam = ToolboxGetUniqueParameter(method);

      List<string>
      columns = new List<string>();

      List<Expression>
      bindParams = new List<Expression>();          

      List<string>
      boolColsToChange = new List<string>();

      // SET entries follow the enumeration order of meth.Columns, numbered $1..$n in that order,
      // with the same blob escaping and bool marking as the insert.
      foreach (KeyValuePair<string, string> cp in meth.Columns)
      {
        columns.Add("\"" + cp.Key + "\"" + "=$" + (columns.Count + 1));

        if (meth.Parameters[cp.Value].EDataType != EDataType.dtBlob)
          bindParams.Add(Var(cp.Value));
        else
          bindParams.Add((Expression)Call("str_replace",
                                         array(@_(@"\\"), @_("''")), // search
                                         array(@_(@"\"), @_("'")), // replace
                                         Call("pg_escape_bytea", Var(cp.Value)))); // subject

        if (meth.Parameters[cp.Value].EDataType == EDataType.dtBool)
          boolColsToChange.Add(cp.Value);
      }
      // The ID value is bound last, so its placeholder is $ plus the final bind count. Example:
      // two SET columns give three bind values and WHERE "id"=$3.
      bindParams.Add(Var(ToolboxGetIDParameter(method).SafeName));

      foreach (var col in boolColsToChange)
        statements.Add(If(Not(is_null(Var(col))),
                          Stmt(Assign(Var(col),
                                      IfElse(Var(col), @_("t"), @_("f"))))));

      statements.Add(Stmt(Assign(sql_stmt,
                                 @_("UPDATE \"" + method.Table.MakeName() + "\" " +
                                    "SET " + String.Join(",", columns.ToArray()) + " " +
                                    "WHERE \"" + ToolboxGetIDParameter(method).Column.MakeName() + "\"=$" + bindParams.Count.ToString()))));


      TryStatement tryStmt;
      statements.AddRange(ToolboxPrepareBindExec(sql_stmt, tryStmt = Try(), bindParams.ToArray()));

      // The generated method returns pg_affected_rows, so zero means no row had that ID.
      tryStmt.CodeBlock.Add(Stmt(Assign(ReturnVar, CastInt(Call("pg_affected_rows", pg_result)))));
      tryStmt.CodeBlock.Add(Stmt(pg_result_close));
    }

    protected override void WriteListMethodReturnArray(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar)
    {
      CIFMethod method = meth.Method;

      List<Statement> statements = func.CodeBlock.Statements;

      // The counter is captured by the delegate. Each time the base SQL builder asks for a
      // placeholder it gets the next one, $1, $2, …, in the order it asks.
      int parametersInserted = 0;

      // because we are using WhereClause, we need to indicate that the HAVING _and_ WHERE are parameterized.
      statements.AddRange(ToolboxListMethodGenerateSQLStatementCode(method, sql_stmt, 
                            delegate ()
                            { 
                              parametersInserted++; 
                              return "$" + parametersInserted.ToString();
                            }));

      VariableExpression maxVar = Var("maxRowsToReturn");
      // maxRowsToReturn is appended as a LIMIT clause only when it is truthy and matches digits
      // with an optional OFFSET part. Example: "10 OFFSET 20" yields " LIMIT 10 OFFSET 20", while
      // text with other SQL does not match and is not appended.
      statements.Add(If(BinOp(maxVar, "&&", BinOp(Call("preg_match", @_(@"/^\s*\d*(\s+OFFSET\s+\d+)?\s*$/i"), maxVar), "==", @_(1))),
                        Stmt(Assign(sql_stmt, Concat(sql_stmt, @_(" LIMIT "), maxVar)))));

      // The built SQL has no SELECT keyword, so it is added in front only after the optional LIMIT
      // has been appended at the end.
      statements.Add(Stmt(Assign(sql_stmt, Concat(@_("SELECT "), sql_stmt))));

      TryStatement tryStmt = Try();

      List<Expression> parameters = new List<Expression>();
      foreach (CIFParameter p in method.Bind)
        parameters.Add(Var(p.SafeName));

      // For extended queries the bind array starts with the method's Bind parameters and then
      // appends every element of $extendedParameters, so extra placeholders must be numbered after
      // the regular ones. The prepare and execute then mirror ToolboxPrepareBindExec, but execute
      // with that array variable.
      if (method.ExtendedQuery)
      {
        VariableExpression
        bindVar = Var("bind");

        tryStmt.CodeBlock.Add(Stmt(Assign(bindVar, array(parameters.ToArray()))));
        tryStmt.CodeBlock.Add(For(Assign(Var("i"), @_(0)), 
                                  BinOp(Var("i"), "<", count(Var("extendedParameters"))), 
                                  BinOp(Var("i"), "++", null), 
                          Stmt(bindVar.AddArrayElement(Var("extendedParameters")[Var("i")]))));
                               
        statements.Add(If(BinOp(Call("pg_prepare", ThisAttr(ConnectionResourceName), @_(""), sql_stmt), "===", False),
                        ThrowException(Concat(sql_stmt, @_(": prepare statement failed: "), pg_connection_error))));

        tryStmt.CodeBlock.Add(Stmt(Assign(pg_result, Call("pg_execute", @_(""), bindVar))));

        tryStmt.CodeBlock.Add(If(BinOp(pg_result, "===", False),
                                 ThrowException(Concat(sql_stmt, @_(": "), pg_connection_error))));

        statements.Add(tryStmt.AddCatch(Catch(Exception, Var("e"), Stmt(pg_result_close), Throw(Var("e")))));
      }
      else
        statements.AddRange(ToolboxPrepareBindExec(sql_stmt, tryStmt, parameters.ToArray()));

      VariableExpression
      rowVar = Var("row");

      // Unlike the Get method, any row count is accepted; the loop reads each row into a fresh
      // $row object and appends it to the returned array, so zero rows gives whatever ReturnVar
      // held before.
      tryStmt.CodeBlock.Add(Stmt(Assign(Var("rows"), Call("pg_num_rows", pg_result))));

      ForStatement forStmt;
      tryStmt.CodeBlock.Add(forStmt = For(Assign(Var("i"), @_(0)),
                                          BinOp(Var("i"), "<", Var("rows")),
                                          BinOp(Var("i"), "++", null)));

      ToolboxGenerateReadRow(meth, null, rowVar, Var("i"), forStmt.CodeBlock.Statements);

      forStmt.CodeBlock.Add(Stmt(ReturnVar.AddArrayElement(rowVar)));

      tryStmt.CodeBlock.Add(Stmt(pg_result_close));
    }

    protected override void WriteUploadMethodCode(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar)
    {
      CIFMethod method = meth.Method;

      // The base code runs first; the database update is appended after it and runs only when
      // $endOfTransaction is truthy.
      base.WriteUploadMethodCode(meth, func, ReturnVar);

      List<Statement> statements = func.CodeBlock.Statements;

      IfStatement ifStmt = If(Var("endOfTransaction"));
      statements.Add(ifStmt);

      // $1 is the blob column's new contents and $2 the ID, matching the order of the two bind
      // values passed below.
      ifStmt.CodeBlock.Add(Stmt(Assign(sql_stmt,
                                       @_("UPDATE \"" + method.Table.MakeName() + "\" SET " +
                                          "\"" + ToolboxUploadDownloadMethodGetBlobField(method, method.InArgs).Column.MakeName() + "\" = $1 " +
                                          "WHERE \"" + method.Table.GetID().MakeName() + "\" = $2"))));

      TryStatement tryStmt;
      tryStmt = Try();

      // This assignment is added to tryStmt before ToolboxPrepareBindExec adds the execute, so the
      // file is read and escaped inside the same try, just ahead of the execute.
      tryStmt.CodeBlock.Add(Stmt(Assign(Var("escaped"),
                                        Call("str_replace",
                                             array(@_(@"\\"), @_("''")), // search
                                             array(@_(@"\"), @_("'")), // replace
                                             Call("pg_escape_bytea", Call("file_get_contents", Var("fileHandle")))))));

      ifStmt.CodeBlock.AddStatement(ToolboxPrepareBindExec(sql_stmt, tryStmt,
                                                           Var("escaped"), Var(ToolboxGetIDParameter(method).SafeName)).ToArray());

      tryStmt.CodeBlock.Add(Stmt(pg_result_close));

      // The file is removed after the try, so an exception from the update leaves the file in
      // place.
      ifStmt.CodeBlock.Add(Stmt(Call("unlink", Var("fileHandle"))));
    }

    protected override void WriteDownloadMethodCode(MethodInfo meth, FunctionStatement func, VariableExpression ReturnVar, List<Statement> statements)
    {
      CIFMethod method = meth.Method;

      if (statements == null)
        statements = new List<Statement>();

      // Selects only the blob column of the out arguments, for the row whose ID column equals the
      // method's ID parameter.
      statements.Add(Stmt(Assign(sql_stmt,
                                 @_("SELECT \"" + ToolboxUploadDownloadMethodGetBlobField(method, method.OutArgs).Column.MakeName() + "\" " +
                                    "FROM \"" + method.Table.MakeName() + "\" WHERE \"" + method.Table.GetID().MakeName() + "\" = $1"))));

      TryStatement tryStmt;
      tryStmt = Try();
      statements.AddRange(ToolboxPrepareBindExec(sql_stmt, tryStmt, Var(ToolboxGetIDParameter(method).SafeName)));


      // Row 0, column 0 is read and unescaped into $transactionId. The base download code then
      // continues appending to this same statement list.
      tryStmt.CodeBlock.Add(Stmt(Assign(Var("transactionId"),
                                        (Expression)Call("pg_unescape_bytea",
                                                         Call("pg_fetch_result",
                                                              Var("pg_result"),
                                                              @_(0),
                                                              @_(0))))));
      tryStmt.CodeBlock.Add(Stmt(pg_result_close));

      base.WriteDownloadMethodCode(meth, func, ReturnVar, statements);
    }
  }
}
