/*
 * Provides the common base for every node of the PHP syntax tree built by the generator. Each node
 * keeps the PHP5 instance it was created with and reads all formatting choices from it, such as
 * newline, indentation, delimiter and spacing, so one PHP5 object decides how a whole tree is
 * printed. The many builder methods pass their arguments straight to that instance, so code inside
 * any node can create further expressions and statements with the same settings. Join turns child
 * nodes into one separated string, and subclasses must supply their own ToString.
 */
using System;
using System.Collections.Generic;
using LANNENEX.Code.PHP.lang.expressions;
using LANNENEX.Code.PHP.lang.expressions.literals;
using System.Collections;
using LANNENEX.Code.PHP.lang.statements;
using LANNENEX.Code.PHP.lang.statements.cls;
using LANNENEX.Code.PHP.lang.statements.control;
using LANNENEX.Code.PHP.lang.statements.Exception;
using LANNENEX.Code.PHP.lang;

namespace LANNENEX.Code.PHP.lang
{
    public abstract class PHPElement : PHPBuilder
    {
        /// <summary>
        /// Context given to the constructor and never replaced; every property and builder method
        /// below reads from it or forwards to it, and LANNENEXClass downcasts it to PHP5DB.
        /// </summary>
        protected readonly PHP5 d;

        /// <summary>
        /// Declared abstract again so each concrete node must produce its own PHP text; Statement
        /// meets this by rendering with empty indentation.
        /// </summary>
        public abstract override string ToString();

        /// <summary>
        /// The $this variable and the true, false and null literals come from the context and are
        /// not built here, so nodes use whatever form the context provides.
        /// </summary>
        public VariableExpression This
        {
            get
            {
                return d.This;
            }
        }
        public BoolLiteral True
        {
            get
            {
                return d.True;
            }
        }
        public BoolLiteral False
        {
            get
            {
                return d.False;
            }
        }
        public NullLiteral Null
        {
            get
            {
                return d.Null;
            }
        }
        /// <summary>
        /// Formatting settings are exposed read-only and fetched from d on every access, so a node
        /// never holds its own copy; the printing style is set by the PHP5 object the whole tree
        /// shares.
        /// </summary>
        protected string NewLine
        {
            get
            {
                return d.NewLine;
            }
        }
        protected string Indentation
        {
            get
            {
                return d.Indentation;
            }
        }
        protected string Delimiter
        {
            get
            {
                return d.Delimiter;
            }
        }
        protected bool StartCodeBlockOnNewLine
        {
            get
            {
                return d.StartCodeBlockOnNewLine;
            }
        }
        protected bool EndCodeBlockWithNewLine
        {
            get
            {
                return d.EndCodeBlockWithNewLine;
            }
        }
        protected bool IndentSwitchCaseLabel
        {
            get
            {
                return d.IndentSwitchCaseLabel;
            }
        }
        protected string SpaceAroundOperator
        {
            get
            {
                return d.SpaceAroundOperator;
            }
        }
        protected string SpaceAfterFunctionName
        {
            get
            {
                return d.SpaceAfterFunctionName;
            }
        }
        protected string Comma
        {
            get
            {
                return d.Comma;
            }
        }
        protected string SpacePadParentheses
        {
            get
            {
                return d.SpacePadParentheses;
            }
        }
        protected bool AlwaysBracketSubExpressions
        {
            get
            {
                return d.AlwaysBracketSubExpressions;
            }
        }
        protected string AlwaysSpacePadAssignmentOperator
        {
            get
            {
                return d.AlwaysSpacePadAssignmentOperator;
            }
        }

        /// <summary>
        /// Identifier for the parent keyword; SoapClient and SoapServer use it with ClassAttr to
        /// call the inherited __construct.
        /// </summary>
        public IdentifierExpression parent { get { return d.parent; } }

        /// <summary>
        /// d is readonly, so the context chosen here stays fixed for the node's lifetime.
        /// </summary>
        public PHPElement(PHP5 php)
        {
            d = php;
        }

        /// <summary>
        /// Converts each item with ToString and keeps null items as null, which string.Join writes
        /// as empty text; for example, items a, null, b joined with ", " give "a, , b", and an
        /// empty collection gives an empty string.
        /// </summary>
        protected string Join(string op, ICollection items)
        {
            List<string> values = new List<string>();
            foreach(object o in items)
                values.Add(o == null? null : o.ToString());
            return string.Join(op, values.ToArray());
        }


        /// <summary>
        /// Each builder method from here to the end passes its arguments unchanged to the method of
        /// the same name on d and returns that result, so nodes created inside another node share
        /// its context. Overloads that take a string let callers pass plain names, as in Var("url")
        /// or Id("SoapClient") in the SOAP classes.
        /// </summary>
        public IfElseExpression IfElse(Expression condition, Expression ifTrue, Expression ifFalse)
        {
            return d.IfElse(condition, ifTrue, ifFalse);
        }
        public AssignmentExpression Assign(Expression left, Expression right)
        {
            return d.Assign(left, right);
        }
        public AttributeExpression Attr(Expression scope, bool isInstance, IdentifierExpression name)
        {
            return d.Attr(scope, isInstance, name);
        }
        public AttributeExpression Attr(Expression scope, bool isInstance, string name)
        {
            return d.Attr(scope, isInstance, name);
        }
        public BinaryOperatorExpression BinOp(Expression left, string op, Expression right)
        {
            return d.BinOp(left, op, right);
        }
        /// <summary>
        /// BinOpMulti takes one operator for any number of operands; Concat further down returns
        /// the same node type from its operands alone, with no operator argument.
        /// </summary>
        public BinaryOperatorMultiExpression BinOpMulti(string op, params Expression[] expressions)
        {
            return d.BinOpMulti(op, expressions);
        }
        /// <summary>
        /// Accepts the callee as any expression; the Call(string, ...) overload below takes a
        /// function name instead.
        /// </summary>
        public FunctionCallExpression Call(Expression function, params Expression[] parameters)
        {
            return d.Call(function, parameters);
        }
        public IdentifierExpression Id(Expression name)
        {
            return d.Id(name);
        }
        public IndexExpression Idx(Expression variable, Expression index)
        {
            return d.Idx(variable, index);
        }
        /// <summary>
        /// The Idx overloads differ in how the index is given: as an expression, an int or a
        /// string, or left out.
        /// </summary>
        public IndexExpression Idx(Expression variable)
        {
            return d.Idx(variable);
        }
        public NewObjectExpression New(IdentifierExpression name, params Expression[] parameters)
        {
            return d.New(name, parameters);
        }
        public PairExpression Pair(Expression key, Expression value)
        {
            return d.Pair(key, value);
        }
        public UnaryOperatorExpression UnaryOp(string op, Expression expression)
        {
            return d.UnaryOp(op, expression);
        }
        public VariableExpression Var(IdentifierExpression name)
        {
            return d.Var(name);
        }
        /// <summary>
        /// The Define overloads take the constant as an expression or a name, and the value as an
        /// expression, bool, double, int or string, or no value at all.
        /// </summary>
        public DefineStatement Define(Expression constant, Expression value)
        {
            return d.Define(constant, value);
        }
        public DefineStatement Define(string constant, Expression value)
        {
            return d.Define(constant, value);
        }
        public DefineStatement Define(string constant, bool value)
        {
            return d.Define(constant, value);
        }
        public DefineStatement Define(string constant, double value)
        {
            return d.Define(constant, value);
        }
        public DefineStatement Define(string constant, int value)
        {
            return d.Define(constant, value);
        }
        public DefineStatement Define(string constant)
        {
            return d.Define(constant);
        }
        public DefineStatement Define(string constant, string value)
        {
            return d.Define(constant, value);
        }
        public FunctionCallExpression Call(string name, params Expression[] parameters)
        {
            return d.Call(name, parameters);
        }
        public MultiExpressionExpression MultiExpr(params Expression[] expressions)
        {
            return d.MultiExpr(expressions);
        }
        public CodeBlock Block()
        {
            return d.Block();
        }
        public IdentifierExpression Id(string name)
        {
            return d.Id(name);
        }
        public AssignmentExpression Assign(string name, Expression right)
        {
            return d.Assign(name, right);
        }
        public IndexExpression Idx(Expression variable, int index)
        {
            return d.Idx(variable, index);
        }
        public IndexExpression Idx(Expression variable, string index)
        {
            return d.Idx(variable, index);
        }
        /// <summary>
        /// The _ overloads take nullable bool, double and int as well as string, so a bare null
        /// argument matches several of them and the call does not compile; cast null to the wanted
        /// type to pick one. The params PairExpression overload builds an array only from key-value
        /// pairs, while array below accepts any expressions.
        /// </summary>
        public BoolLiteral _(bool? value)
        {
            return d._(value);
        }
        public FloatLiteral _(double? value)
        {
            return d._(value);
        }
        public IntLiteral _(int? value)
        {
            return d._(value);
        }
        public StringLiteral _(string value)
        {
            return d._(value);
        }
        public ArrayExpression _(params PairExpression[] values)
        {
            return d._(values);
        }
        public ExpressionStatement Stmt(Expression expression)
        {
            return d.Stmt(expression);
        }
        public ClassStatement Cls(Visibility? visibility, bool isAbstract, IdentifierExpression name)
        {
            return d.Cls(visibility, isAbstract, name);
        }
        public ClassStatement Cls(string name)
        {
            return d.Cls(name);
        }
        public ClassStatement Cls(IdentifierExpression name)
        {
            return d.Cls(name);
        }
        /// <summary>
        /// Pair keys can be expressions, strings or ints; SoapClient passes string keys such as
        /// location and uri.
        /// </summary>
        public PairExpression Pair(string key, Expression value)
        {
            return d.Pair(key, value);
        }
        public PairExpression Pair(int key, Expression value)
        {
            return d.Pair(key, value);
        }
        /// <summary>
        /// ClsVar comes in two families, one taking a full Modifier and one taking only a nullable
        /// Visibility. Within each family a bare null default with a string name matches the
        /// Expression, string and nullable overloads and does not compile, so pass a typed value or
        /// leave the argument out.
        /// </summary>
        public ClassVariableStatement ClsVar(Modifier modifier, VariableExpression name, Expression def)
        {
            return d.ClsVar(modifier, name, def);
        }
        public ClassVariableStatement ClsVar(Modifier modifier, string name, Expression def)
        {
            return d.ClsVar(modifier, name, def);
        }
        public ClassVariableStatement ClsVar(Modifier modifier, string name, bool? def)
        {
            return d.ClsVar(modifier, name, def);
        }
        public ClassVariableStatement ClsVar(Modifier modifier, string name, double? def)
        {
            return d.ClsVar(modifier, name, def);
        }
        public ClassVariableStatement ClsVar(Modifier modifier, string name, int? def)
        {
            return d.ClsVar(modifier, name, def);
        }
        public ClassVariableStatement ClsVar(Modifier modifier, string name)
        {
            return d.ClsVar(modifier, name);
        }
        public ClassVariableStatement ClsVar(Modifier modifier, string name, string def)
        {
            return d.ClsVar(modifier, name, def);
        }
        /// <summary>
        /// Mod(visibility) covers the case the SOAP classes use, Mod(Visibility.PUBLIC); the
        /// three-argument form also passes isStatic and isAbstract.
        /// </summary>
        public Modifier Mod(Visibility? visiblity, bool isStatic, bool isAbstract)
        {
            return d.Mod(visiblity, isStatic, isAbstract);
        }
        public Modifier Mod(Visibility? visiblity)
        {
            return d.Mod(visiblity);
        }
        public ClassVariableStatement ClsVar(Visibility? modifier, string name, Expression def)
        {
            return d.ClsVar(modifier, name, def);
        }
        public ClassVariableStatement ClsVar(Visibility? modifier, string name, bool? def)
        {
            return d.ClsVar(modifier, name, def);
        }
        public ClassVariableStatement ClsVar(Visibility? modifier, string name, double? def)
        {
            return d.ClsVar(modifier, name, def);
        }
        public ClassVariableStatement ClsVar(Visibility? modifier, string name, int? def)
        {
            return d.ClsVar(modifier, name, def);
        }
        public ClassVariableStatement ClsVar(Visibility? modifier, string name)
        {
            return d.ClsVar(modifier, name);
        }
        public ClassVariableStatement ClsVar(Visibility? modifier, string name, string def)
        {
            return d.ClsVar(modifier, name, def);
        }
        /// <summary>
        /// The Func overloads take the name as an identifier or a string, with an optional
        /// reference flag; SoapClient and SoapServer both create their __construct through
        /// Func(Modifier, string).
        /// </summary>
        public FunctionStatement Func(Modifier modifier, IdentifierExpression name, bool reference)
        {
            return d.Func(modifier, name, reference);
        }
        public FunctionStatement Func(Modifier modifier, string name, bool reference)
        {
            return d.Func(modifier, name, reference);
        }
        public FunctionStatement Func(Modifier modifier, string name)
        {
            return d.Func(modifier, name);
        }
        public VariableExpression Var(string name)
        {
            return d.Var(name);
        }
        /// <summary>
        /// Control-flow builders take their body as params Statement[], so statements can be listed
        /// inline; For takes its initiation, condition and iteration expressions before the body.
        /// </summary>
        public IfStatement If(Expression condition, params Statement[] statements)
        {
            return d.If(condition, statements);
        }
        /// <summary>
        /// Throw accepts a finished expression, or a class name and message text; ThrowException
        /// below has string and expression forms.
        /// </summary>
        public ThrowStatement Throw(Expression expression)
        {
            return d.Throw(expression);
        }
        public ThrowStatement Throw(string className, string message)
        {
            return d.Throw(className, message);
        }
        public NewObjectExpression New(string name, params Expression[] parameters)
        {
            return d.New(name, parameters);
        }
        public ReturnStatement Return(Expression expression)
        {
            return d.Return(expression);
        }
        /// <summary>
        /// Accepts any expressions, so pairs and plain values can be mixed; SoapClient and
        /// SoapServer build their option arrays with it from Pair nodes.
        /// </summary>
        public ArrayExpression array(params Expression[] expressions)
        {
            return d.array(expressions);
        }
        public WhileStatement While(Expression condition, params Statement[] statements)
        {
            return d.While(condition, statements);
        }
        public ThrowStatement ThrowException(string message)
        {
            return d.ThrowException(message);
        }
        public NotExpression Not(Expression expression)
        {
            return d.Not(expression);
        }
        public BinaryOperatorMultiExpression Concat(params Expression[] expressions)
        {
            return d.Concat(expressions);
        }
        /// <summary>
        /// SoapServer uses ThisAttr("setClass").Call(...) for the setClass call in its generated
        /// constructor.
        /// </summary>
        public AttributeExpression ThisAttr(IdentifierExpression name)
        {
            return d.ThisAttr(name);
        }
        public AttributeExpression ThisAttr(string name)
        {
            return d.ThisAttr(name);
        }
        public ThrowStatement ThrowException(Expression expression)
        {
            return d.ThrowException(expression);
        }
        /// <summary>
        /// Try and Catch are built as separate nodes, each with its own statement list; Catch also
        /// takes the exception class and a variable.
        /// </summary>
        public CatchStatement Catch(IdentifierExpression exception, VariableExpression var, params Statement[] statements)
        {
            return d.Catch(exception, var, statements);
        }
        public TryStatement Try(params Statement[] statements)
        {
            return d.Try(statements);
        }
        public ForStatement For(Expression initiation, Expression condition, Expression iteration, params Statement[] statements)
        {
            return d.For(initiation, condition, iteration, statements);
        }
        /// <summary>
        /// These Idx forms take the variable as a plain name instead of an expression.
        /// </summary>
        public IndexExpression Idx(string variable, Expression index)
        {
            return d.Idx(variable, index);
        }
        public IndexExpression Idx(string variable)
        {
            return d.Idx(variable);
        }
        public IndexExpression Idx(string variable, int index)
        {
            return d.Idx(variable, index);
        }
        public IndexExpression Idx(string variable, string index)
        {
            return d.Idx(variable, index);
        }

        /// <summary>
        /// Each typed cast helper returns a CastExpression from d; Cast(string, expression) takes
        /// the cast name as text and Cast(expression) takes none.
        /// </summary>
        public CastExpression CastInt(Expression expression)
        {
            return d.CastInt(expression);
        }
        public CastExpression CastBool(Expression expression)
        {
            return d.CastBool(expression);
        }
        public CastExpression CastFloat(Expression expression)
        {
            return d.CastFloat(expression);
        }
        public CastExpression CastStr(Expression expression)
        {
            return d.CastStr(expression);
        }
        public CastExpression CastArray(Expression expression)
        {
            return d.CastArray(expression);
        }
        public CastExpression CastObj(Expression expression)
        {
            return d.CastObj(expression);
        }
        public CastExpression Cast(string cast, Expression expression)
        {
            return d.Cast(cast, expression);
        }
        public CastExpression Cast(Expression expression)
        {
            return d.Cast(expression);
        }
        /// <summary>
        /// IncOnce takes the file name as an expression or a string and returns a general
        /// Statement, not a more specific node type.
        /// </summary>
        public Statement IncOnce(Expression filename)
        {
            return d.IncOnce(filename);
        }
        public Statement IncOnce(string filename)
        {
            return d.IncOnce(filename);
        }
        /// <summary>
        /// Foreach takes its loop binding as a PairExpression, placed before the body statements.
        /// </summary>
        public ForeachStatement Foreach(Expression array, PairExpression value, params Statement[] statements)
        {
            return d.Foreach(array, value, statements);
        }

        /// <summary>
        /// The PHP built-in wrappers below are protected, so only node subclasses can use them, and
        /// like the public builders they forward to d.
        /// </summary>
        protected FunctionCallExpression strlen(Expression str)
        {
            return d.strlen(str);
        }
        protected FunctionCallExpression count(Expression var)
        {
            return d.count(var);
        }
        protected FunctionCallExpression trim(Expression str)
        {
            return d.trim(str);
        }
        protected FunctionCallExpression strtolower(Expression str)
        {
            return d.strtolower(str);
        }
        protected FunctionCallExpression strtoupper(Expression str)
        {
            return d.strtoupper(str);
        }
        protected FunctionCallExpression is_null(Expression var)
        {
            return d.is_null(var);
        }
        /// <summary>
        /// The four str_replace overloads cover every mix of string and Expression for search and
        /// replace, so plain C# strings can be passed for either without wrapping them first;
        /// subject is always an expression.
        /// </summary>
        protected FunctionCallExpression str_replace(Expression search, Expression replace, Expression subject)
        {
            return d.str_replace(search, replace, subject);
        }
        protected FunctionCallExpression str_replace(string search, string replace, Expression subject)
        {
            return d.str_replace(search, replace, subject);
        }
        protected FunctionCallExpression str_replace(Expression search, string replace, Expression subject)
        {
            return d.str_replace(search, replace, subject);
        }
        protected FunctionCallExpression str_replace(string search, Expression replace, Expression subject)
        {
            return d.str_replace(search, replace, subject);
        }
    }
}
