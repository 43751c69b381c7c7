using LANNENEX.Code.PHP.lang;
using LANNENEX.Code.PHP.lang.expressions;
using LANNENEX.Code.PHP.lang.expressions.literals;
using LANNENEX.Code.PHP.lang.statements;
using LANNENEX.Code.PHP.lang.statements.cls;
using LANNENEX.Code.PHP.lang.statements.control;
using LANNENEX.Code.PHP.lang.statements.Exception;

namespace LANNENEX.Code.PHP
{
	/// <summary>
	/// Implementation of the PHP version 5+ coding language.
	/// </summary>
	public class PHP5 : PHPBuilder
	{
		#region Properties

		/// <summary>
		/// Gets the this variable.
		/// </summary>
		/// <value>The this variable.</value>
		public VariableExpression This
		{
			// Each read builds a new VariableExpression named "this". Two reads never return the
			// same object, so changes made to one instance do not show up in another.
			get { return Var("this"); }
		}

		/// <summary>
		/// Gets the "true" boolean literal expression.
		/// </summary>
		/// <value>The "true" boolean literal expression.</value>
		public BoolLiteral True
		{
			// Each read builds a new BoolLiteral. Callers never share one instance between two
			// places in the tree.
			get { return _(true); }
		}

		/// <summary>
		/// Gets the "false" boolean literal expression.
		/// </summary>
		/// <value>The "false" boolean literal expression.</value>
		public BoolLiteral False
		{
			// Each read builds a new BoolLiteral, the same as True, so no instance is shared.
			get { return _(false); }
		}

		/// <summary>
		/// Gets the null literal expression.
		/// </summary>
		/// <value>The null literal expression.</value>
		public NullLiteral Null
		{
			// Each read builds a new NullLiteral. It is bound to this builder through the
			// constructor argument.
			get { return new NullLiteral(this); }
		}

		/// <summary>
		/// Gets the Exception identifier.
		/// </summary>
		/// <value>The Exception identifier.</value>
		public IdentifierExpression Exception
		{
			// Exception is PHP's built-in base exception class. It is produced as an identifier,
			// not as a string literal.
			get { return Id("Exception"); }
		}

		/// <summary>
		/// Gets the parent identifier.
		/// </summary>
		/// <value>The parent identifier.</value>
		public IdentifierExpression parent
		{
			// parent is PHP's keyword for the parent class. It is produced as an identifier, so it
			// is written bare.
			get { return Id("parent"); }
		}

		/// <summary>
		/// Gets the XSD_STRING identifier.
		/// </summary>
		/// <value>The XSD_STRING identifier.</value>
		public IdentifierExpression XSD_STRING
		{
			// XSD_STRING is a constant from PHP's SOAP extension. It is produced as a bare
			// identifier.
			get { return Id("XSD_STRING"); }
		}

		/// <summary>
		/// Gets the XSD_BOOLEAN identifier.
		/// </summary>
		/// <value>The XSD_BOOLEAN identifier.</value>
		public IdentifierExpression XSD_BOOLEAN
		{
			// XSD_BOOLEAN is a SOAP extension constant, produced as a bare identifier.
			get { return Id("XSD_BOOLEAN"); }
		}

		/// <summary>
		/// Gets the XSD_DOUBLE identifier.
		/// </summary>
		/// <value>The XSD_DOUBLE identifier.</value>
		public IdentifierExpression XSD_DOUBLE
		{
			// XSD_DOUBLE is a SOAP extension constant, produced as a bare identifier.
			get { return Id("XSD_DOUBLE"); }
		}

		/// <summary>
		/// Gets the XSD DATETIME identifier.
		/// </summary>
		/// <value>The XSD DATETIME identifier.</value>
		public IdentifierExpression XSD_DATETIME
		{
			// XSD_DATETIME is a SOAP extension constant, produced as a bare identifier.
			get { return Id("XSD_DATETIME"); }
		}

		/// <summary>
		/// Gets the XSD_BASE64BINARY identifier.
		/// </summary>
		/// <value>The XSD_BASE64BINARY identifier.</value>
		public IdentifierExpression XSD_BASE64BINARY
		{
			// XSD_BASE64BINARY is a SOAP extension constant, produced as a bare identifier.
			get { return Id("XSD_BASE64BINARY"); }
		}

		/// <summary>
		/// Gets the XSD_INTEGER identifier.
		/// </summary>
		/// <value>The XSD_INTEGER identifier.</value>
		public IdentifierExpression XSD_INTEGER
		{
			// XSD_INTEGER is a SOAP extension constant, produced as a bare identifier.
			get { return Id("XSD_INTEGER"); }
		}

		/// <summary>
		/// One level of tabbed indentation.
		/// </summary>
		public string Indentation = "\t";
		/// <summary>
		/// Character(s) used to mark the end of a statement.
		/// </summary>
		public string Delimiter = ";";
		/// <summary>
		/// Character(s) used to mark the start of a new line.
		/// </summary>
		public string NewLine = "\r\n";
		/// <summary>
		/// Switch determining whether code blocks should start on a new line.
		/// </summary>
		public bool StartCodeBlockOnNewLine = true;
		/// <summary>
		/// Switch determining whether code blocks should end on a new line.
		/// </summary>
		public bool EndCodeBlockWithNewLine = true;
		/// <summary>
		/// Switch determining whether switch case labels should be indented.
		/// </summary>
		public bool IndentSwitchCaseLabel = true;
		/// <summary>
		/// String to include around all operators
		/// </summary>
		public string SpaceAroundOperator = "";
		/// <summary>
		/// String to include between function name and opening parenthesis
		/// </summary>
		public string SpaceAfterFunctionName = string.Empty;
		/// <summary>
		/// String to include before an after a comma.
		/// </summary>
		public string Comma = ", ";
		/// <summary>
		/// String to include around parentheses
		/// </summary>
		/// <remarks>Make sure it's a string with only space characters. It will be put both before and after the parenthese.</remarks>
		public string SpacePadParentheses = "";
		/// <summary>
		/// Switch determining whether to bracket all sub-expressions
		/// </summary>
		public bool AlwaysBracketSubExpressions = true;
		/// <summary>
		/// Opening tag of PHP code. Note that if a file contains both PHP and HTML code, all PHP statements must occur within PHP tags.
		/// </summary>
		public string StartPHPTag = "<?php ";
		/// <summary>
		/// Default file extension for PHP files.
		/// </summary>
		public string FileExtension = ".php";
		/// <summary>
		/// Character(s) used to pad the left and right side of equal signs within assignment expressions, regardless of the character(s) specified by SpaceAroundOperator.
		/// </summary>
		public string AlwaysSpacePadAssignmentOperator = " ";
		#endregion

		/// <summary>
		/// Returns the passed code with its indentation left unchanged.
		/// </summary>
		/// <param name="code">The code to indent.</param>
		/// <returns>The passed code.</returns>
		public string IncreaseIndent(string code)
		{
			// The same string reference is returned, with no indentation added.
			return code;
		}


		#region Expression Builders
		/// <summary>
		/// Create a new array expressions.
		/// </summary>
		/// <param name="expressions">The expressions to include in the array.</param>
		/// <returns>The generated array expressions.</returns>
		public ArrayExpression array(params Expression[] expressions)
		{
			// The params array is passed on as given. Calling array() with no arguments gives an
			// empty array expression.
			return new ArrayExpression(this, expressions);
		}
		/// <summary>
		/// Create a new assignment expression.
		/// </summary>
		/// <param name="left">The expression to assign to.</param>
		/// <param name="right">The expressions being assigned.</param>
		/// <returns>The generated assignment expression.</returns>
		public AssignmentExpression Assign(Expression left, Expression right)
		{
			return new AssignmentExpression(this, left, right);
		}
		/// <summary>
		/// Create a new assignment expression.
		/// </summary>
		/// <param name="name">The name of the variable to assign to.</param>
		/// <param name="right">The expressions being assigned.</param>
		/// <returns>The generated assignment expression.</returns>
		public AssignmentExpression Assign(string name, Expression right)
		{
			// The string is always read as a variable name. Assigning to a property needs the
			// Expression overload with an attribute expression.
			return Assign(Var(name), right);
		}
		/// <summary>
		/// Create a new attribute, which gets the passed identifier from the passed scope.
		/// </summary>
		/// <param name="scope">The namespace to get the attribute from.</param>
		/// <param name="isInstance">Whether the attribute is being accessed from an instance of a class.</param>
		/// <param name="name">The name of the attribute to access</param>
		/// <returns>The generated attribute expression.</returns>
		public AttributeExpression Attr(Expression scope, bool isInstance, IdentifierExpression name)
		{
			// isInstance marks access through an object instance rather than static access.
			// ThisAttr always sets it to true.
			return new AttributeExpression(this, scope, isInstance, name);
		}
		/// <summary>
		/// Create a new attribute, which gets the passed identifier from the passed scope.
		/// </summary>
		/// <param name="scope">The namespace to get the attribute from.</param>
		/// <param name="isInstance">Whether the attribute is being accessed from an instance of a class.</param>
		/// <param name="name">The name of the attribute to access</param>
		/// <returns>The generated attribute expression.</returns>
		public AttributeExpression Attr(Expression scope, bool isInstance, string name)
		{
			// The string name is wrapped through Id before the attribute is built.
			return Attr(scope, isInstance, Id(name));
		}
		/// <summary>
		/// Create a new attribute, which gets the passed identifier from the current instance of a class.
		/// </summary>
		/// <param name="name">The name of the attribute</param>
		/// <returns>The generated attribute expression.</returns>
		public AttributeExpression ThisAttr(IdentifierExpression name)
		{
			// The scope is a new $this variable from This, and the access is always marked as
			// instance access.
			return Attr(This, true, name);
		}
		/// <summary>
		/// Create a new attribute, which gets the passed identifier from the current instance of a class.
		/// </summary>
		/// <param name="name">The name of the attribute</param>
		/// <returns>The generated attribute expression.</returns>
		public AttributeExpression ThisAttr(string name)
		{
			// The string name is wrapped through Id before calling the identifier overload.
			return ThisAttr(Id(name));
		}
		/// <summary>
		/// Create an expression using the passed binary operator.
		/// </summary>
		/// <param name="left">The left side expression of the binary operator.</param>
		/// <param name="op">The operator.</param>
		/// <param name="right">The right side expression of the binary operator.</param>
		/// <returns>The generated expression.</returns>
		public BinaryOperatorExpression BinOp(Expression left, string op, Expression right)
		{
			// op is passed through as given, so it must be a valid PHP binary operator.
			return new BinaryOperatorExpression(this, left, op, right);
		}
		/// <summary>
		/// Create an expression using the passed binary operator.
		/// </summary>
		/// <param name="op">The operator.</param>
		/// <param name="expressions">The expressions that the operator will be applied to.</param>
		/// <returns>The generated expression.</returns>
		public BinaryOperatorMultiExpression BinOpMulti(string op, params Expression[] expressions)
		{
			// The one operator string is shared by every expression in the list, so mixed
			// operators need nested BinOp calls.
			return new BinaryOperatorMultiExpression(this, op, expressions);
		}
		/// <summary>
		/// Create a new cast expression.
		/// </summary>
		/// <param name="cast">The type to cast to.</param>
		/// <param name="expression">The expression to cast.</param>
		/// <returns>The generated cast expression.</returns>
		public CastExpression Cast(string cast, Expression expression)
		{
			// The cast string is passed through as given, so it must be a PHP cast type keyword
			// such as int or string.
			return new CastExpression(this, cast, expression);
		}
		/// <summary>
		/// Create a new cast expression that casts as an integer.
		/// </summary>
		/// <param name="expression">The expression to cast.</param>
		/// <returns>The generated cast expression.</returns>
		public CastExpression CastInt(Expression expression)
		{
			// "int" is PHP's integer cast keyword.
			return Cast("int", expression);
		}
		/// <summary>
		/// Create a new cast expression that casts as an boolean value.
		/// </summary>
		/// <param name="expression">The expression to cast.</param>
		/// <returns>The generated cast expression.</returns>
		public CastExpression CastBool(Expression expression)
		{
			// "bool" is PHP's boolean cast keyword.
			return Cast("bool", expression);
		}
		/// <summary>
		/// Create a new cast expression that casts as an floating point value.
		/// </summary>
		/// <param name="expression">The expression to cast.</param>
		/// <returns>The generated cast expression.</returns>
		public CastExpression CastFloat(Expression expression)
		{
			// "float" is PHP's floating point cast keyword.
			return Cast("float", expression);
		}
		/// <summary>
		/// Create a new cast expression that casts as a string.
		/// </summary>
		/// <param name="expression">The expression to cast.</param>
		/// <returns>The generated cast expression.</returns>
		public CastExpression CastStr(Expression expression)
		{
			// "string" is PHP's string cast keyword.
			return Cast("string", expression);
		}
		/// <summary>
		/// Create a new cast expression that casts as an array.
		/// </summary>
		/// <param name="expression">The expression to cast.</param>
		/// <returns>The generated cast expression.</returns>
		public CastExpression CastArray(Expression expression)
		{
			// "array" is PHP's array cast keyword.
			return Cast("array", expression);
		}
		/// <summary>
		/// Create a new cast expression that casts as an object.
		/// </summary>
		/// <param name="expression">The expression to cast.</param>
		/// <returns>The generated cast expression.</returns>
		public CastExpression CastObj(Expression expression)
		{
			// "object" is PHP's object cast keyword.
			return Cast("object", expression);
		}
		/// <summary>
		/// Create a new cast expression that unsets.
		/// </summary>
		/// <param name="expression">The expression to cast.</param>
		/// <returns>The generated cast expression.</returns>
		public CastExpression Cast(Expression expression)
		{
			// This is the PHP (unset) cast, which turns its operand into null. It is the only cast
			// overload without a type argument, so it is picked whenever only an expression is
			// passed.
			return Cast("unset", expression);
		}
		/// <summary>
		/// Create a new expression that concatenates strings.
		/// </summary>
		/// <param name="expressions">The expressions to concatenate together.</param>
		/// <returns>The generated multiple expression.</returns>
		public BinaryOperatorMultiExpression Concat(params Expression[] expressions)
		{
			// "." is PHP's string concatenation operator. The operator is put between each of the
			// passed expressions.
			return BinOpMulti(".", expressions);
		}
		/// <summary>
		/// Create a new function call expression.
		/// </summary>
		/// <param name="function">The name of the function to call.</param>
		/// <param name="parameters">The parameters to pass to the function.</param>
		/// <returns>The generated function call expression.</returns>
		public FunctionCallExpression Call(Expression function, params Expression[] parameters)
		{
			// The function is any expression, so a variable holding a function name can be called
			// as well as a fixed name.
			return new FunctionCallExpression(this, function, parameters);
		}
		/// <summary>
		/// Create a new function call expression.
		/// </summary>
		/// <param name="name">The name of the function to call.</param>
		/// <param name="parameters">The parameters to pass to the function.</param>
		/// <returns>The generated function call expression.</returns>
		public FunctionCallExpression Call(string name, params Expression[] parameters)
		{
			// The name is turned into an identifier, so it is written as a function name and not
			// as a quoted string.
			return Call(Id(name), parameters);
		}
		/// <summary>
		/// Create a new identifier expression.
		/// </summary>
		/// <param name="name">The expression naming the identifier.</param>
		/// <returns>The generated identifier expression.</returns>
		public IdentifierExpression Id(Expression name)
		{
			// The name can be any expression, for example one built from a string literal by
			// Id(string).
			return new IdentifierExpression(this, name);
		}
		/// <summary>
		/// Create a new identifier expression.
		/// </summary>
		/// <param name="name">The string naming the identifier.</param>
		/// <returns>The generated identifier expression.</returns>
		public IdentifierExpression Id(string name)
		{
			// The name is wrapped first in a StringLiteral and then in an IdentifierExpression.
			// Every string-named identifier, variable, class and function call in this builder
			// goes through this path. Changing it changes all of them at once.
			return Id(_(name));
		}
		/// <summary>
		/// Create a new if-else expression.
		/// </summary>
		/// <param name="condition">The condition to evaluate.</param>
		/// <param name="ifTrue">The expression to execute if the condition is true.</param>
		/// <param name="ifFalse">The expression to execute if the condition is false.</param>
		/// <returns>The generated if-else expression.</returns>
		public IfElseExpression IfElse(Expression condition, Expression ifTrue, Expression ifFalse)
		{
			// All three parts are expressions, so this builds PHP's ternary form, not an if
			// statement.
			return new IfElseExpression(this, condition, ifTrue, ifFalse);
		}
		/// <summary>
		/// Create a new array index operator expression.
		/// </summary>
		/// <param name="variable">The array being indexed.</param>
		/// <param name="index">The index to override.</param>
		/// <returns>The generated array index operator expression.</returns>
		public IndexExpression Idx(Expression variable, Expression index)
		{
			// The index expression may be null. Idx(variable) relies on that to build an index
			// with no value.
			return new IndexExpression(this, variable, index);
		}
		/// <summary>
		/// Create a new array index operator expression.
		/// </summary>
		/// <param name="variable">The array being indexed.</param>
		/// <returns>The generated array index operator expression.</returns>
		public IndexExpression Idx(Expression variable)
		{
			// The cast to Expression is needed because a bare null would match both the Expression
			// and the string overloads of Idx and fail to compile. The index passed on is a null
			// reference, so this builds an index expression with no index value at all. It is not
			// an index of PHP null.
			return Idx(variable, null as Expression);
		}
		/// <summary>
		/// Create a new array index operator expression.
		/// </summary>
		/// <param name="variable">The array being indexed.</param>
		/// <param name="index">The index to override.</param>
		/// <returns>The generated array index operator expression.</returns>
		public IndexExpression Idx(Expression variable, int index)
		{
			// An int index becomes an integer literal, so it refers to a numeric key.
			return Idx(variable, _(index));
		}
		/// <summary>
		/// Create a new array index operator expression.
		/// </summary>
		/// <param name="variable">The array being indexed.</param>
		/// <param name="index">The index to override.</param>
		/// <returns>The generated array index operator expression.</returns>
		public IndexExpression Idx(Expression variable, string index)
		{
			// A string index becomes a string literal, so "0" here is a string key, not the
			// integer 0.
			return Idx(variable, _(index));
		}
		/// <summary>
		/// Create a new array index operator expression.
		/// </summary>
		/// <param name="variable">The array being indexed.</param>
		/// <param name="index">The index to override.</param>
		/// <returns>The generated array index operator expression.</returns>
		public IndexExpression Idx(string variable, Expression index)
		{
			// The string is read as a variable name and wrapped through Var.
			return Idx(Var(variable), index);
		}
		/// <summary>
		/// Create a new array index operator expression.
		/// </summary>
		/// <param name="variable">The array being indexed.</param>
		/// <returns>The generated array index operator expression.</returns>
		public IndexExpression Idx(string variable)
		{
			// Builds an index on the named variable with no index value.
			return Idx(Var(variable));
		}
		/// <summary>
		/// Create a new array index operator expression.
		/// </summary>
		/// <param name="variable">The array being indexed.</param>
		/// <param name="index">The index to override.</param>
		/// <returns>The generated array index operator expression.</returns>
		public IndexExpression Idx(string variable, int index)
		{
			// The variable name goes through Var and the index becomes an integer literal.
			return Idx(Var(variable), index);
		}
		/// <summary>
		/// Create a new array index operator expression.
		/// </summary>
		/// <param name="variable">The array being indexed.</param>
		/// <param name="index">The index to override.</param>
		/// <returns>The generated array index operator expression.</returns>
		public IndexExpression Idx(string variable, string index)
		{
			// The variable name goes through Var and the index becomes a string literal.
			return Idx(Var(variable), index);
		}
		/// <summary>
		/// Create a new boolean expression.
		/// </summary>
		/// <param name="value">The value to set the boolean to.</param>
		/// <returns>The generated boolean literal expression.</returns>
		public BoolLiteral _(bool? value)
		{
			// The literal overloads of _ take nullable values, so a plain C# bool, int or double
			// converts to the matching overload. An int argument such as 5 picks the int? overload
			// over double?, because int to int? is the better conversion. A bare null argument is
			// ambiguous between the bool?, double?, int? and string overloads and will not compile
			// unless cast.
			return new BoolLiteral(this, value);
		}
		/// <summary>
		/// Create a new floating point expression.
		/// </summary>
		/// <param name="value">The value to set the floating point to.</param>
		/// <returns>The generated floating point literal expression.</returns>
		public FloatLiteral _(double? value)
		{
			return new FloatLiteral(this, value);
		}
		/// <summary>
		/// Create a new integer expression.
		/// </summary>
		/// <param name="value">The value to set the integer to.</param>
		/// <returns>The generated boolean integer expression.</returns>
		public IntLiteral _(int? value)
		{
			// An int index or key built here stays an integer literal. A string such as "0" goes
			// through the string overload instead and becomes a string literal, so 0 and "0"
			// produce different literal types.
			return new IntLiteral(this, value);
		}
		/// <summary>
		/// Create a new string expression.
		/// </summary>
		/// <param name="value">The value to set the string to.</param>
		/// <returns>The generated string literal expression.</returns>
		public StringLiteral _(string value)
		{
			return new StringLiteral(this, value);
		}
		/// <summary>
		/// Create a new array expression.
		/// </summary>
		/// <param name="values">The values to add to the array.</param>
		/// <returns>The generated array expression.</returns>
		public ArrayExpression _(params PairExpression[] values)
		{
			// A PairExpression[] is passed where array expects Expression[]. Through C# array
			// covariance the same array object is handed over, not copied. If any code stores a
			// non-pair Expression into it later, that store throws ArrayTypeMismatchException at
			// run time.
			return array(values);
		}
		/// <summary>
		/// Create a new multiple expression.
		/// </summary>
		/// <param name="expressions">The expressions to evaluate.</param>
		/// <returns>The generated multiple expression.</returns>
		public MultiExpressionExpression MultiExpr(params Expression[] expressions)
		{
			// The expressions are kept in the order given.
			return new MultiExpressionExpression(this, expressions);
		}
		/// <summary>
		/// Create a new "not" expression.
		/// </summary>
		/// <param name="expression">The expression to negate.</param>
		/// <returns>The generated expression.</returns>
		public NotExpression Not(Expression expression)
		{
			// The operand is passed as given. Any bracketing is left to NotExpression.
			return new NotExpression(this, expression);
		}
		/// <summary>
		/// Create a new expression that creates a new object.
		/// </summary>
		/// <param name="name">The name of the object type to create.</param>
		/// <param name="parameters">The parameters to pass to the constructor.</param>
		/// <returns>The generated new object expression.</returns>
		public NewObjectExpression New(IdentifierExpression name, params Expression[] parameters)
		{
			// The parameters are passed as the constructor arguments. An empty list gives a
			// constructor call with no arguments.
			return new NewObjectExpression(this, name, parameters);
		}
		/// <summary>
		/// Create a new expression that creates a new object.
		/// </summary>
		/// <param name="name">The name of the object type to create.</param>
		/// <param name="parameters">The parameters to pass to the constructor.</param>
		/// <returns>The generated new object expression.</returns>
		public NewObjectExpression New(string name, params Expression[] parameters)
		{
			// The class name is wrapped as an identifier, not as a string literal.
			return New(Id(name), parameters);
		}
		/// <summary>
		/// Create a new pair expression.
		/// </summary>
		/// <param name="key">The key of the pair.</param>
		/// <param name="value">The value of the pair.</param>
		/// <returns>The generated pair expression.</returns>
		public PairExpression Pair(Expression key, Expression value)
		{
			// The key can be any expression. The string and int overloads differ only in the type
			// of key literal they build.
			return new PairExpression(this, key, value);
		}
		/// <summary>
		/// Create a new pair expression.
		/// </summary>
		/// <param name="key">The key of the pair.</param>
		/// <param name="value">The value of the pair.</param>
		/// <returns>The generated pair expression.</returns>
		public PairExpression Pair(string key, Expression value)
		{
			// The key is always a string literal.
			return Pair(_(key), value);
		}
		/// <summary>
		/// Create a new pair expression.
		/// </summary>
		/// <param name="key">The key of the pair.</param>
		/// <param name="value">The value of the pair.</param>
		/// <returns>The generated pair expression.</returns>
		public PairExpression Pair(int key, Expression value)
		{
			// The key is always an integer literal, so Pair(1, x) and Pair("1", x) give different
			// key literal types.
			return Pair(_(key), value);
		}
		/// <summary>
		/// Create a unary operator.
		/// </summary>
		/// <param name="op">The operator.</param>
		/// <param name="expression">The expression to use.</param>
		/// <returns>The generated unary operator.</returns>
		public UnaryOperatorExpression UnaryOp(string op, Expression expression)
		{
			// op is passed through as given. Whether it is written before or after the operand is
			// left to UnaryOperatorExpression.
			return new UnaryOperatorExpression(this, op, expression);
		}
		/// <summary>
		/// Create a new variable expression.
		/// </summary>
		/// <param name="name">The name of the variable using another expressions.</param>
		/// <returns>The generated variable expression.</returns>
		public VariableExpression Var(IdentifierExpression name)
		{
			// The name is an IdentifierExpression, so the variable name can itself come from
			// another expression.
			return new VariableExpression(this, name);
		}
		/// <summary>
		/// Create a new variable expression.
		/// </summary>
		/// <param name="name">The name of the variable.</param>
		/// <returns>The generated variable expression.</returns>
		public VariableExpression Var(string name)
		{
			// The name is wrapped through Id, so it ends up nested as a string literal inside an
			// identifier inside a variable.
			return Var(Id(name));
		}
		#endregion

		#region Statement Builders
		/// <summary>
		/// Create a new class variable statement.
		/// </summary>
		/// <param name="modifier">The modifier for the variable.</param>
		/// <param name="name">The variable.</param>
		/// <param name="def">The variable value.</param>
		/// <returns>The generated class variable statement.</returns>
		public ClassVariableStatement ClsVar(Modifier modifier, VariableExpression name, Expression def)
		{
			return new ClassVariableStatement(this, modifier, name, def);
		}
		/// <summary>
		/// Create a new class variable statement.
		/// </summary>
		/// <param name="modifier">The modifier for the variable.</param>
		/// <param name="name">The variable.</param>
		/// <param name="def">The variable value.</param>
		/// <returns>The generated class variable statement.</returns>
		public ClassVariableStatement ClsVar(Modifier modifier, string name, Expression def)
		{
			// The name is wrapped in Var(Id(name)) directly. The new statement is built here
			// instead of calling the VariableExpression overload, but the result has the same
			// shape.
			return new ClassVariableStatement(this, modifier, Var(Id(name)), def);
		}
		/// <summary>
		/// Create a new class variable statement.
		/// </summary>
		/// <param name="modifier">The modifier for the variable.</param>
		/// <param name="name">The variable.</param>
		/// <param name="def">The variable value.</param>
		/// <returns>The generated class variable statement.</returns>
		public ClassVariableStatement ClsVar(Modifier modifier, string name, bool? def)
		{
			// A null def here still goes through _(bool?), so the statement gets a BoolLiteral
			// holding null, not the Null literal. Only the overload without a def argument uses
			// Null.
			return ClsVar(modifier, name, _(def));
		}
		/// <summary>
		/// Create a new class variable statement.
		/// </summary>
		/// <param name="modifier">The modifier for the variable.</param>
		/// <param name="name">The variable.</param>
		/// <param name="def">The variable value.</param>
		/// <returns>The generated class variable statement.</returns>
		public ClassVariableStatement ClsVar(Modifier modifier, string name, double? def)
		{
			// A null def here becomes a FloatLiteral holding null, not the Null literal.
			return ClsVar(modifier, name, _(def));
		}
		/// <summary>
		/// Create a new class variable statement.
		/// </summary>
		/// <param name="modifier">The modifier for the variable.</param>
		/// <param name="name">The variable.</param>
		/// <param name="def">The variable value.</param>
		/// <returns>The generated class variable statement.</returns>
		public ClassVariableStatement ClsVar(Modifier modifier, string name, int? def)
		{
			// A null def here becomes an IntLiteral holding null, not the Null literal.
			return ClsVar(modifier, name, _(def));
		}
		/// <summary>
		/// Create a new class variable statement.
		/// </summary>
		/// <param name="modifier">The modifier for the variable.</param>
		/// <param name="name">The variable.</param>
		/// <returns>The generated class variable statement.</returns>
		public ClassVariableStatement ClsVar(Modifier modifier, string name)
		{
			// This is the only ClsVar path that sets the default to the NullLiteral from Null.
			return ClsVar(modifier, name, Null);
		}
		/// <summary>
		/// Create a new class variable statement.
		/// </summary>
		/// <param name="modifier">The modifier for the variable.</param>
		/// <param name="name">The variable.</param>
		/// <param name="def">The variable value.</param>
		/// <returns>The generated class variable statement.</returns>
		public ClassVariableStatement ClsVar(Modifier modifier, string name, string def)
		{
			// A string def is always turned into a string literal. To get an identifier or
			// constant as the default value, use the Expression overload.
			return ClsVar(modifier, name, _(def));
		}
		/// <summary>
		/// Create a new class variable statement.
		/// </summary>
		/// <param name="modifier">The visibility for the variable.</param>
		/// <param name="name">The variable.</param>
		/// <param name="def">The variable value.</param>
		/// <returns>The generated class variable statement.</returns>
		public ClassVariableStatement ClsVar(Visibility? modifier, string name, Expression def)
		{
			// Every Visibility? overload goes through Mod(modifier), so the variable is never
			// static or abstract. Pass a Modifier directly when either flag is needed.
			return ClsVar(Mod(modifier), name, def);
		}
		/// <summary>
		/// Create a new class variable statement.
		/// </summary>
		/// <param name="modifier">The visibility for the variable.</param>
		/// <param name="name">The variable.</param>
		/// <param name="def">The variable value.</param>
		/// <returns>The generated class variable statement.</returns>
		public ClassVariableStatement ClsVar(Visibility? modifier, string name, bool? def)
		{
			return ClsVar(Mod(modifier), name, def);
		}
		/// <summary>
		/// Create a new class variable statement.
		/// </summary>
		/// <param name="modifier">The visibility for the variable.</param>
		/// <param name="name">The variable.</param>
		/// <param name="def">The variable value.</param>
		/// <returns>The generated class variable statement.</returns>
		public ClassVariableStatement ClsVar(Visibility? modifier, string name, double? def)
		{
			return ClsVar(Mod(modifier), name, def);
		}
		/// <summary>
		/// Create a new class variable statement.
		/// </summary>
		/// <param name="modifier">The visibility for the variable.</param>
		/// <param name="name">The variable.</param>
		/// <param name="def">The variable value.</param>
		/// <returns>The generated class variable statement.</returns>
		public ClassVariableStatement ClsVar(Visibility? modifier, string name, int? def)
		{
			return ClsVar(Mod(modifier), name, def);
		}
		/// <summary>
		/// Create a new class variable statement.
		/// </summary>
		/// <param name="modifier">The visibility for the variable.</param>
		/// <param name="name">The variable.</param>
		/// <returns>The generated class variable statement.</returns>
		public ClassVariableStatement ClsVar(Visibility? modifier, string name)
		{
			return ClsVar(Mod(modifier), name);
		}
		/// <summary>
		/// Create a new class variable statement.
		/// </summary>
		/// <param name="modifier">The visibility for the variable.</param>
		/// <param name="name">The variable.</param>
		/// <param name="def">The variable value.</param>
		/// <returns>The generated class variable statement.</returns>
		public ClassVariableStatement ClsVar(Visibility? modifier, string name, string def)
		{
			return ClsVar(Mod(modifier), name, def);
		}
		/// <summary>
		/// Create a new foreach statement.
		/// </summary>
		/// <param name="array">The expression evaluating to the array being looped through.</param>
		/// <param name="value">The variables where the values going to be stored.</param>
		/// <param name="statements">The code to execute during the loop.</param>
		/// <returns>The generated for loop statement.</returns>
		public ForeachStatement Foreach(Expression array, PairExpression value, params Statement[] statements)
		{
			// value is a pair, so both the key variable and the value variable can be set for the
			// loop.
			return new ForeachStatement(this, array, value, statements);
		}
		/// <summary>
		/// Create a new for loop statement.
		/// </summary>
		/// <param name="initiation">The initiation statement for the loop.</param>
		/// <param name="condition">The condition that needs to be met in order to continue looping.</param>
		/// <param name="iteration">The iteration statement for the loop.</param>
		/// <param name="statements">The code to execute during the loop.</param>
		/// <returns>The generated for loop statement.</returns>
		public ForStatement For(Expression initiation, Expression condition, Expression iteration, params Statement[] statements)
		{
			// The three loop parts are expressions, not statements, matching PHP's for header.
			return new ForStatement(this, initiation, condition, iteration, statements);
		}
		/// <summary>
		/// Create a new if statement.
		/// </summary>
		/// <param name="condition">The condition that needs to be met in order to execute the statements.</param>
		/// <param name="statements">The code to execute if the condition is met.</param>
		/// <returns>The generated if statement.</returns>
		public IfStatement If(Expression condition, params Statement[] statements)
		{
			// The statements become the body that runs when the condition holds.
			return new IfStatement(this, condition, statements);
		}
		/// <summary>
		/// Create a new include once statement.
		/// </summary>
		/// <param name="filename">The file to include.</param>
		/// <returns>The generated include once statement.</returns>
		public Statement IncOnce(Expression filename)
		{
			// The declared return type is the Statement base class, not IncludeOnceStatement.
			return new IncludeOnceStatement(this, filename);
		}
		/// <summary>
		/// Create a new include once statement.
		/// </summary>
		/// <param name="filename">The file to include.</param>
		/// <returns>The generated include once statement.</returns>
		public Statement IncOnce(string filename)
		{
			// The file name is wrapped as a string literal, so it is written as a quoted path.
			return IncOnce(_(filename));
		}
		/// <summary>
		/// Create a new return statement.
		/// </summary>
		/// <param name="expression">The expression to return.</param>
		/// <returns>The generated return statement.</returns>
		public ReturnStatement Return(Expression expression)
		{
			// The expression is passed as given, including null.
			return new ReturnStatement(this, expression);
		}
		/// <summary>
		/// Create a new while loop statement.
		/// </summary>
		/// <param name="condition">The condition for the loop to continue.</param>
		/// <param name="statements">The code to execute during the loop.</param>
		/// <returns>The generate while loop statement.</returns>
		public WhileStatement While(Expression condition, params Statement[] statements)
		{
			// The condition is checked before each pass through the body.
			return new WhileStatement(this, condition, statements);
		}
		/// <summary>
		/// Create a new catch statement.
		/// </summary>
		/// <param name="exception">The exception to catch.</param>
		/// <param name="var">The variable to catch the exception object in.</param>
		/// <param name="statements">The code to execute when the exception occurs.</param>
		/// <returns>The generated catch statement.</returns>
		public CatchStatement Catch(IdentifierExpression exception, VariableExpression var, params Statement[] statements)
		{
			// The exception class and the catching variable are given separately, matching PHP's
			// catch (Class $var).
			return new CatchStatement(this, exception, var, statements);
		}
		/// <summary>
		/// Create a new try statement.
		/// </summary>
		/// <param name="statements">The code to execute that may throw an exception.</param>
		/// <returns>The generated try statement.</returns>
		public TryStatement Try(params Statement[] statements)
		{
			// The try statement is built with only its body here.
			return new TryStatement(this, statements);
		}
		/// <summary>
		/// Create a new class statement.
		/// </summary>
		/// <param name="visibility">The visibility of the class.</param>
		/// <param name="isAbstract">Whether the class is abstract.</param>
		/// <param name="name">The name of the class.</param>
		/// <returns>The generated class statement.</returns>
		public ClassStatement Cls(Visibility? visibility, bool isAbstract, IdentifierExpression name)
		{
			// visibility can be null to leave the class without a visibility.
			return new ClassStatement(this, visibility, isAbstract, name);
		}
		/// <summary>
		/// Create a new class statement.
		/// </summary>
		/// <param name="name">The name of the class.</param>
		/// <returns>The generated class statement.</returns>
		public ClassStatement Cls(IdentifierExpression name)
		{
			// A null visibility and isAbstract false mean the class gets neither a visibility nor
			// abstract.
			return Cls(null, false, name);
		}
		/// <summary>
		/// Create a new class statement.
		/// </summary>
		/// <param name="name">The name of the class.</param>
		/// <returns>The generated class statement.</returns>
		public ClassStatement Cls(string name)
		{
			// The class name is wrapped through Id.
			return Cls(Id(name));
		}
		/// <summary>
		/// Create a new define statement.
		/// </summary>
		/// <param name="constant">The PHP expression to define.</param>
		/// <param name="value">The PHP expression to set the constant expression to.</param>
		/// <returns>The generated define statement.</returns>
		public DefineStatement Define(Expression constant, Expression value)
		{
			return new DefineStatement(this, constant, value);
		}
		/// <summary>
		/// Create a new define statement.
		/// </summary>
		/// <param name="constant">The PHP expression to define.</param>
		/// <param name="value">The PHP expression to set the constant expression to.</param>
		/// <returns>The generated define statement.</returns>
		public DefineStatement Define(string constant, Expression value)
		{
			// The constant name becomes an identifier through Id, the same as other string-named
			// identifiers.
			return Define(Id(constant), value);
		}
		/// <summary>
		/// Create a new define statement.
		/// </summary>
		/// <param name="constant">The PHP expression to define.</param>
		/// <param name="value">The PHP expression to set the constant expression to.</param>
		/// <returns>The generated define statement.</returns>
		public DefineStatement Define(string constant, bool value)
		{
			// The plain bool converts to the bool? overload of _, so the value is never null.
			return Define(constant, _(value));
		}
		/// <summary>
		/// Create a new define statement.
		/// </summary>
		/// <param name="constant">The PHP expression to define.</param>
		/// <param name="value">The PHP expression to set the constant expression to.</param>
		/// <returns>The generated define statement.</returns>
		public DefineStatement Define(string constant, double value)
		{
			// The plain double converts to the double? overload of _, so the value is never null.
			return Define(constant, _(value));
		}
		/// <summary>
		/// Create a new define statement.
		/// </summary>
		/// <param name="constant">The PHP expression to define.</param>
		/// <param name="value">The PHP expression to set the constant expression to.</param>
		/// <returns>The generated define statement.</returns>
		public DefineStatement Define(string constant, int value)
		{
			// The plain int converts to the int? overload of _, not the double? one.
			return Define(constant, _(value));
		}
		/// <summary>
		/// Create a new define statement that sets the constant to null.
		/// </summary>
		/// <param name="constant">The PHP expression to define.</param>
		/// <returns>The generated define statement.</returns>
		public DefineStatement Define(string constant)
		{
			// With no value given, the constant is set to the Null literal.
			return Define(constant, Null);
		}
		/// <summary>
		/// Create a new define statement.
		/// </summary>
		/// <param name="constant">The PHP expression to define.</param>
		/// <param name="value">The PHP expression to set the constant expression to.</param>
		/// <returns>The generated define statement.</returns>
		public DefineStatement Define(string constant, string value)
		{
			// A string value is written as a string literal. Define("A", "B") sets A to the text
			// B, not to a constant named B.
			return Define(constant, _(value));
		}
		/// <summary>
		/// Create a new expression statement.
		/// </summary>
		/// <param name="expression">The expression the statement consists of.</param>
		/// <returns>The generated expression statement.</returns>
		public ExpressionStatement Stmt(Expression expression)
		{
			// The expression is wrapped as a statement of its own.
			return new ExpressionStatement(this, expression);
		}
		/// <summary>
		/// Create a new function statement.
		/// </summary>
		/// <param name="modifier">The modifier of the function.</param>
		/// <param name="name">The name of the function.</param>
		/// <param name="reference">Whether it returns a reference.</param>
		/// <returns>The generated function statement.</returns>
		public FunctionStatement Func(Modifier modifier, IdentifierExpression name, bool reference)
		{
			// reference marks a function that returns by reference.
			return new FunctionStatement(this, modifier, name, reference);
		}
		/// <summary>
		/// Create a new function statement.
		/// </summary>
		/// <param name="modifier">The modifier of the function.</param>
		/// <param name="name">The name of the function.</param>
		/// <param name="reference">Whether it returns a reference.</param>
		/// <returns>The generated function statement.</returns>
		public FunctionStatement Func(Modifier modifier, string name, bool reference)
		{
			// The string name is wrapped through Id.
			return Func(modifier, Id(name), reference);
		}
		/// <summary>
		/// Create a new function statement.
		/// </summary>
		/// <param name="modifier">The modifier of the function.</param>
		/// <param name="name">The name of the function.</param>
		/// <returns>The generated function statement.</returns>
		public FunctionStatement Func(Modifier modifier, string name)
		{
			// reference is fixed to false, so the function does not return by reference.
			return Func(modifier, name, false);
		}
		/// <summary>
		/// Create a new throw statement.
		/// </summary>
		/// <param name="expression">The expression to throw.</param>
		/// <returns>The generated throw statement.</returns>
		public ThrowStatement Throw(Expression expression)
		{
			// Any expression can be thrown. The other Throw helpers build a new-object expression
			// for this.
			return new ThrowStatement(this, expression);
		}
		/// <summary>
		/// Create a new throw statement.
		/// </summary>
		/// <param name="className">The name of the exception class to throw.</param>
		/// <param name="message">The message to provide the Exception constructor.</param>
		/// <returns>The generated throw statement.</returns>
		public ThrowStatement Throw(string className, string message)
		{
			// The exception class is built with exactly one constructor argument, the message as a
			// string literal.
			return Throw(New(Id(className), _(message)));
		}
		/// <summary>
		/// Create a new throw Exception statement.
		/// </summary>
		/// <param name="expression">The expression to send to the Exception constructor.</param>
		/// <returns>The generated throw Exception statement.</returns>
		public ThrowStatement ThrowException(Expression expression)
		{
			// The class name always goes through New(string) and Id. The thrown object is of PHP's
			// built-in Exception class, with the expression as its only constructor argument.
			return Throw(New("Exception", expression));
		}
		/// <summary>
		/// Create a new throw Exception statement.
		/// </summary>
		/// <param name="message">The message to send to the Exception constructor.</param>
		/// <returns>The generated throw Exception statement.</returns>
		public ThrowStatement ThrowException(string message)
		{
			// The message is always wrapped as a string literal, so it is never read as PHP code.
			return ThrowException(_(message));
		}
		/// <summary>
		/// Create a new echo statement.
		/// </summary>
		/// <param name="expression">The expression to echo.</param>
		/// <returns>The generated echo statement.</returns>
		public EchoStatement Echo(Expression expression)
		{
			// Only one expression is taken per echo statement.
			return new EchoStatement(this, expression);
		}
		#endregion
		/// <summary>
		/// Create a new code block.
		/// </summary>
		/// <returns>The generated code block.</returns>
		public CodeBlock Block()
		{
			// The block is bound to this builder, so it uses its formatting settings.
			return new CodeBlock(this);
		}
		/// <summary>
		/// Create a new modifier statement.
		/// </summary>
		/// <param name="visiblity">The visibility of the class or function.</param>
		/// <param name="isAbstract">Whether the class is an abstract class.</param>
		/// <param name="isStatic">Whether the class is a static class.</param>
		/// <returns>The generated modifier statement.</returns>
		public Modifier Mod(Visibility? visiblity, bool isStatic, bool isAbstract)
		{
			// The arguments are passed in the order visibility, isStatic, isAbstract, which
			// follows this method's parameter list. Callers passing positional bools must follow
			// that order.
			return new Modifier(this, visiblity, isStatic, isAbstract);
		}
		/// <summary>
		/// Create a new modifier statement that is neither static nor abstract.
		/// </summary>
		/// <param name="visiblity">The visibility of the class or function.</param>
		/// <returns>The generated modifier statement.</returns>
		public Modifier Mod(Visibility? visiblity)
		{
			// Both flags are false, so the modifier carries only the visibility. A null visibility
			// is passed through unchanged.
			return Mod(visiblity, false, false);
		}
		#region Common PHP Functions
		/// <summary>
		/// Create a new call to strlen.
		/// </summary>
		/// <param name="str">The string to evaluate the length of.</param>
		/// <returns>The generated strlen function call expression.</returns>
		public FunctionCallExpression strlen(Expression str)
		{
			// The name is written as the PHP strlen function.
			return Call("strlen", str);
		}

		/// <summary>
		/// Create a new expression that calls the count function.
		/// </summary>
		/// <param name="var">Variable expected to be an array.</param>
		/// <returns>The generated count function call.</returns>
		public FunctionCallExpression count(Expression var)
		{
			// The name is written as the PHP count function.
			return Call("count", var);
		}

		/// <summary>
		/// Create a new expression that calls the trim function.
		/// </summary>
		/// <param name="str">The string to send the trim function.</param>
		/// <returns>The generated trim function call expression.</returns>
		public FunctionCallExpression trim(Expression str)
		{
			// The name is written as the PHP trim function.
			return Call("trim", str);
		}

		/// <summary>
		/// Create a new expression that calls the strtolower function.
		/// </summary>
		/// <param name="str">The string to send to the strtolower function.</param>
		/// <returns>The generated strtolower function call expression.</returns>
		public FunctionCallExpression strtolower(Expression str)
		{
			// The name is written as the PHP strtolower function.
			return Call("strtolower", str);
		}

		/// <summary>
		/// Create a new expression that calls the strtoupper function.
		/// </summary>
		/// <param name="str">The string to send to the strtoupper function.</param>
		/// <returns>The generated strtoupper function call expression.</returns>
		public FunctionCallExpression strtoupper(Expression str)
		{
			// The name is written as the PHP strtoupper function.
			return Call("strtoupper", str);
		}

		/// <summary>
		/// Create a new expression that calls the is_null function.
		/// </summary>
		/// <param name="var">The variable to check.</param>
		/// <returns>The generated is_null function call expression.</returns>
		public FunctionCallExpression is_null(Expression var)
		{
			// The name is written as the PHP is_null function.
			return Call("is_null", var);
		}

		/// <summary>
		/// Create a new expression that calls the str_replace function.
		/// </summary>
		/// <param name="search">The string in @subject to replace.</param>
		/// <param name="replace">The string to replace @search with.</param>
		/// <param name="subject">The string to replace the new content into.</param>
		/// <returns>The generated str_replace function call expression.</returns>
		public FunctionCallExpression str_replace(Expression search, Expression replace, Expression subject)
		{
			// All three arguments are passed as given, in PHP's search, replace, subject order.
			return Call("str_replace", search, replace, subject);
		}

		/// <summary>
		/// Create a new expression that calls the str_replace function.
		/// </summary>
		/// <param name="search">The string in @subject to replace.</param>
		/// <param name="replace">The string to replace @search with.</param>
		/// <param name="subject">The string to replace the new content into.</param>
		/// <returns>The generated str_replace function call expression.</returns>
		public FunctionCallExpression str_replace(string search, string replace, Expression subject)
		{
			// The arguments follow PHP's own str_replace order: search, replace, subject. The two
			// string arguments become string literals, not variables.
			return Call("str_replace", _(search), _(replace), subject);
		}

		/// <summary>
		/// Create a new expression that calls the str_replace function.
		/// </summary>
		/// <param name="search">The string in @subject to replace.</param>
		/// <param name="replace">The string to replace @search with.</param>
		/// <param name="subject">The string to replace the new content into.</param>
		/// <returns>The generated str_replace function call expression.</returns>
		public FunctionCallExpression str_replace(Expression search, string replace, Expression subject)
		{
			// Only replace is turned into a string literal. search keeps whatever expression the
			// caller passed.
			return Call("str_replace", search, _(replace), subject);
		}

		/// <summary>
		/// Create a new expression that calls the str_replace function.
		/// </summary>
		/// <param name="search">The string in @subject to replace.</param>
		/// <param name="replace">The string to replace @search with.</param>
		/// <param name="subject">The string to replace the new content into.</param>
		/// <returns>The generated str_replace function call expression.</returns>
		public FunctionCallExpression str_replace(string search, Expression replace, Expression subject)
		{
			// Only search is turned into a string literal. replace keeps whatever expression the
			// caller passed.
			return Call("str_replace", _(search), replace, subject);
		}

		/// <summary>
		/// Create a new expression that calls the str_replace function.
		/// </summary>
		/// <param name="search">The string in @subject to replace.</param>
		/// <param name="replace">The string to replace @search with.</param>
		/// <param name="subject">The string to replace the new content into.</param>
		/// <param name="count">The variable to increment by 1 for each replacement.</param>
		/// <returns>The generated str_replace function call expression.</returns>
		public FunctionCallExpression str_replace(Expression search, Expression replace, Expression subject, Expression count)
		{
			// In PHP, str_replace's fourth parameter is taken by reference. The count expression
			// should therefore be a variable, or PHP will reject the call.
			return Call("str_replace", search, replace, subject, count);
		}
		#endregion
	}
}
