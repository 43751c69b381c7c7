/*
 * Declares a factory surface for assembling a PHP syntax tree from C#. Each member returns one
 * expression or statement node, and callers nest nodes by passing the result of one call as an
 * argument to another. Most members come in overload families that accept either a node or a plain
 * C# string, int, double or bool in the same position. Statement builders ending in params
 * Statement[] take their body inline, so a whole block can be written as one nested call.
 */
using LANNENEX.Code.PHP.lang;
using LANNENEX.Code.PHP.lang.expressions;
using LANNENEX.Code.PHP.lang.expressions.literals;
using LANNENEX.Code.PHP.lang.statements;
using LANNENEX.Code.PHP.lang.statements.cls;
using LANNENEX.Code.PHP.lang.statements.control;
using LANNENEX.Code.PHP.lang.statements.Exception;

namespace LANNENEX.Code.PHP
{
    internal interface PHPBuilder
    {

        VariableExpression This { get; }

        BoolLiteral True { get; }
        BoolLiteral False { get; }
        NullLiteral Null { get; }

        // === expressions === //

        /// <summary>
        /// Mapping of PHP's array()
        /// </summary>
        ArrayExpression array(params Expression[] expressions);

        AssignmentExpression Assign(Expression left, Expression right);
        AssignmentExpression Assign(string name, Expression right);

        /// <summary>
        /// Each Attr and ThisAttr pair accepts the member name either as an identifier node or as a
        /// raw string.
        /// </summary>
        AttributeExpression Attr(Expression scope, bool isInstance, IdentifierExpression name);
        AttributeExpression Attr(Expression scope, bool isInstance, string name);
        AttributeExpression ThisAttr(IdentifierExpression name);
        AttributeExpression ThisAttr(string name);

        /// <summary>
        /// The operator is passed as raw text, so the interface itself puts no limit on which
        /// operator string is used.
        /// </summary>
        BinaryOperatorExpression BinOp(Expression left, string op, Expression right);
        /// <summary>
        /// The operator comes first here because the operands are a trailing params array of any
        /// length, including zero.
        /// </summary>
        BinaryOperatorMultiExpression BinOpMulti(string op, params Expression[] expressions);

        /// <summary>
        /// This general form takes the cast name as free text, while the named overloads below need
        /// none.
        /// </summary>
        CastExpression Cast(string cast, Expression expression);


        // === these are all PHP native Cast-overloads === //

        // http://www.php.net/manual/de/language.types.type-juggling.php#language.types.typecasting //

        /// <summary>
        /// Cast to int
        /// </summary>
        CastExpression CastInt(Expression expression);

        /// <summary>
        /// Cast to bool
        /// </summary>
        CastExpression CastBool(Expression expression);

        /// <summary>
        /// Cast to float
        /// </summary>
        CastExpression CastFloat(Expression expression);

        /// <summary>
        /// Cast to string
        /// </summary>
        CastExpression CastStr(Expression expression);

        /// <summary>
        /// Cast to array
        /// </summary>
        CastExpression CastArray(Expression expression);

        /// <summary>
        /// Cast to object
        /// </summary>
        CastExpression CastObj(Expression expression);

        CastExpression Cast(Expression expression);

        /// <summary>
        /// Concat returns the same node type as BinOpMulti and likewise takes any number of
        /// operands.
        /// </summary>
        BinaryOperatorMultiExpression Concat(params Expression[] expressions);

        /// <summary>
        /// The callee can be any expression node or just a function name string, and arguments
        /// follow as a params array, so a call with no arguments needs none.
        /// </summary>
        FunctionCallExpression Call(Expression function, params Expression[] parameters);
        FunctionCallExpression Call(string name, params Expression[] parameters);

        IdentifierExpression Id(Expression name);

        IdentifierExpression Id(string name);

        /// <summary>
        /// A mapping of the ternary operator
        /// </summary>
        IfElseExpression IfElse(Expression condition, Expression ifTrue, Expression ifFalse);
        /// <summary>
        /// Idx has eight overloads: the container as a node or as a variable-name string, crossed
        /// with an index given as a node, an int, a string, or left out.
        /// </summary>
        IndexExpression Idx(Expression variable, Expression index);
        IndexExpression Idx(Expression variable);
        IndexExpression Idx(Expression variable, int index);
        IndexExpression Idx(Expression variable, string index);
        IndexExpression Idx(string variable, Expression index);
        IndexExpression Idx(string variable);
        IndexExpression Idx(string variable, int index);
        IndexExpression Idx(string variable, string index);

        /// <summary>
        /// The underscore overloads turn C# values into literal nodes chosen by argument type. The
        /// scalar ones take nullable or reference types, so a bare null argument is ambiguous among
        /// bool?, double?, int? and string and needs a cast.
        /// </summary>
        BoolLiteral _(bool? value);
        FloatLiteral _(double? value);
        IntLiteral _(int? value);
        StringLiteral _(string value);
        /// <summary>
        /// A call _() with no arguments can only bind here, passing an empty PairExpression array.
        /// </summary>
        ArrayExpression _(params PairExpression[] values);

        MultiExpressionExpression MultiExpr(params Expression[] expressions);

        NotExpression Not(Expression expression);

        /// <summary>
        /// The class is named by an identifier node or a string, and constructor arguments follow
        /// as params.
        /// </summary>
        NewObjectExpression New(IdentifierExpression name, params Expression[] parameters);
        NewObjectExpression New(string name, params Expression[] parameters);

        /// <summary>
        /// Pair keys may be a node, a string or an int, matching the index forms Idx accepts.
        /// </summary>
        PairExpression Pair(Expression key, Expression value);
        PairExpression Pair(string key, Expression value);
        PairExpression Pair(int key, Expression value);

        UnaryOperatorExpression UnaryOp(string op, Expression expression);

        VariableExpression Var(IdentifierExpression name);
        VariableExpression Var(string name);

        // === statements === //

        ClassVariableStatement ClsVar(Modifier modifier, VariableExpression name, Expression def);
        /// <summary>
        /// Two ClsVar families differ in their first argument: a full Modifier from Mod, or just a
        /// nullable Visibility. Each offers a default as a node, bool?, double?, int? or string, or
        /// no default at all.
        /// </summary>
        ClassVariableStatement ClsVar(Modifier modifier, string name, Expression def);
        ClassVariableStatement ClsVar(Modifier modifier, string name, bool? def);
        ClassVariableStatement ClsVar(Modifier modifier, string name, double? def);
        ClassVariableStatement ClsVar(Modifier modifier, string name, int? def);
        ClassVariableStatement ClsVar(Modifier modifier, string name);
        ClassVariableStatement ClsVar(Modifier modifier, string name, string def);
        ClassVariableStatement ClsVar(Visibility? modifier, string name, Expression def);
        ClassVariableStatement ClsVar(Visibility? modifier, string name, bool? def);
        ClassVariableStatement ClsVar(Visibility? modifier, string name, double? def);
        ClassVariableStatement ClsVar(Visibility? modifier, string name, int? def);
        ClassVariableStatement ClsVar(Visibility? modifier, string name);
        ClassVariableStatement ClsVar(Visibility? modifier, string name, string def);

        /// <summary>
        /// The loop target is passed as a PairExpression built with Pair, not as a plain variable.
        /// </summary>
        ForeachStatement Foreach(Expression array, PairExpression value, params Statement[] statements);
        ForStatement For(Expression initiation, Expression condition, Expression iteration, params Statement[] statements);
        IfStatement If(Expression condition, params Statement[] statements);

        /// <summary>
        /// Mapping of PHP's include_once-Statement
        /// </summary>
        Statement IncOnce(Expression filename);

        /// <summary>
        /// Mapping of PHP's include_once-Statement
        /// </summary>
        Statement IncOnce(string filename);

        ReturnStatement Return(Expression expression);

        WhileStatement While(Expression condition, params Statement[] statements);

        /// <summary>
        /// Catch takes the exception class as an identifier and the bound variable as a variable
        /// node, while Try takes only the guarded body, so handlers are built as separate nodes.
        /// </summary>
        CatchStatement Catch(IdentifierExpression exception, VariableExpression var, params Statement[] statements);
        TryStatement Try(params Statement[] statements);

        ClassStatement Cls(Visibility? visibility, bool isAbstract, IdentifierExpression name);
        ClassStatement Cls(IdentifierExpression name);
        ClassStatement Cls(string name);

        /// <summary>
        /// Define's value overloads mirror ClsVar's, but bool, double and int are not nullable
        /// here, and a missing value uses the single-argument form.
        /// </summary>
        DefineStatement Define(Expression constant, Expression value);
        DefineStatement Define(string constant, Expression value);
        DefineStatement Define(string constant, bool value);
        DefineStatement Define(string constant, double value);
        DefineStatement Define(string constant, int value);

        /// <summary>
        /// This overload should be used to define empty Constants. Otherwise, the value MUST be provided.
        /// </summary>
        DefineStatement Define(string constant);

        DefineStatement Define(string constant, string value);

        ExpressionStatement Stmt(Expression expression);

        /// <summary>
        /// Only the three-argument forms expose the reference flag.
        /// </summary>
        FunctionStatement Func(Modifier modifier, IdentifierExpression name, bool reference);
        FunctionStatement Func(Modifier modifier, string name, bool reference);
        FunctionStatement Func(Modifier modifier, string name);

        ThrowStatement Throw(Expression expression);
        /// <summary>
        /// Throw takes either a ready expression or a class name and message as plain strings.
        /// </summary>
        ThrowStatement Throw(string className, string message);

        /// <summary>
        /// Mapping of the internal PHP Exception-Class
        /// </summary>
        ThrowStatement ThrowException(Expression expression);

        /// <summary>
        /// Mapping of the internal PHP Exception-Class
        /// </summary>
        ThrowStatement ThrowException(string message);

        CodeBlock Block();

        /// <summary>
        /// Mod combines a nullable visibility with static and abstract flags, and the one-argument
        /// overload takes visibility alone.
        /// </summary>
        Modifier Mod(Visibility? visiblity, bool isStatic, bool isAbstract);
        Modifier Mod(Visibility? visiblity);
    }
}
