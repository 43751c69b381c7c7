/*
 * Turns expression text into an executable tree of data sources. A CParser builds the parse tree,
 * then Link walks it recursively, choosing by node type and operator text which operator,
 * comparison, sorter, function or constant object to create, and resolving names through the
 * IDataContext. An instance keeps the context, code, parser and last built source, so Build() can
 * bind the same tree again, while Refactor, Replace, Occurances and TraverseNames read or edit
 * that tree. The static Build parses and links once and keeps nothing. Linking can change the
 * tree, because unknown plain names are retyped Constant.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANNENEX.Engine.Execute
{
    /// <summary>
    /// Holds a parsed expression and binds it to a data context as an executable data source tree.
    /// </summary>
    public class CBuild
    {
        private IDataContext _context;
        /// <summary>
        /// Null until code is given by a constructor or Build(string); each tree method below
        /// checks it before use.
        /// </summary>
        private Parser.CParser _parser;
        private string _code;
        /// <summary>
        /// Set only by the instance Build methods; the static Build leaves it alone.
        /// </summary>
        private IDataSource _source;

        public IDataContext Context
        {
            get { return _context; }
        }

        public string Code
        {
            get { return _code; }
        }

        public Parser.CParserToken Top
        {
            // Reads the parser without a null check, so code must have been given before this is
            // read.
            get { return _parser.Top; }
        }

        public IDataSource Source
        {
            get { return _source; }
        }

        /// <summary>
        /// Rebinds the already parsed code; returns null when nothing was parsed or there is no
        /// context.
        /// </summary>
        public IDataSource Build()
        {
            // Needs both an earlier parse and a context; returns null without touching _source
            // otherwise.
            if (_parser == null || _parser.Top == null || _context == null)
            {
                return null;
            }
            // Links again from the stored tree, so names changed by Replace are resolved anew
            // here.
            _source = Link(_context, _parser.Top);
            return _source;
        }

        public IDataSource Build(string code)
        {
            // Code and parser are replaced before the context check, so the tree methods see the
            // new code even when this call returns null.
            _code = code;
            _parser = new Parser.CParser(_code);

            if (_parser.Top == null || _context == null)
            {
                return null;
            }
            _source = Link(_context, _parser.Top);
            return _source;
        }

        public static IDataSource Build(IDataContext context, string code)
        {
            // The parser is local, so the tree cannot be refactored or renamed afterwards.
            Parser.CParser parser = new Parser.CParser(code);

            if (parser.Top == null || context == null)
            {
                return null;
            }
            return Link(context, parser.Top);
        }

        /// <summary>
        /// Maps each parse node onto a data source recursively. Unknown node kinds or operator
        /// texts throw.
        /// </summary>
        private static IDataSource Link(IDataContext context, Parser.CParserToken token)
        {
            // Recursion depth follows tree depth; each case reads only as many Exits as its node
            // kind has.
            switch (token.Type)
            {
                case Parser.EParserToken.AttributeName:
                    return LinkName(context, token, Array(token.Token));

                case Parser.EParserToken.CompositeName:
                    // The two parts sit in the exits and are looked up as one two-element name,
                    // e.g. "a.b" as {"a", "b"}; the composite's own text is not used.
                    return LinkName(context, token, Array(token.Exits[0].Token, token.Exits[1].Token));

                case Parser.EParserToken.FunctionName:
                    return LinkFunction(context, token);

                case Parser.EParserToken.Constant:
                    // Lowered so that "NULL" and "Null" both match.
                    switch (token.Token.ToLower())
                    {
                        case "null":
                            return new CConstantValue(EDataType.dtString, null);
                        case "*":
                            return new CConstantValue(EDataType.dtString, "*");
                    }
                    throw new CExpressionException("Link: parser tree contains undefined constant '" + token.Token.ToString() + "'!");

                case Parser.EParserToken.NumericConstant:
                    return LinkNumeric(token);

                case Parser.EParserToken.Operator:
                    // Operator text is lowered, so "AND" and "and" bind the same way.
                    switch (token.Token.ToLower())
                    {
                        case "escape":
                            return new COperatorEscape(Link(context, token.Exits[0]), Link(context, token.Exits[1]));
                        // "*" reaching here is always binary; a bare "*" has been parsed as a
                        // Constant.
                        case "*":
                            return new COperatorMultiply(Link(context, token.Exits[0]), Link(context, token.Exits[1]));
                        case "/":
                            return new COperatorDivide(Link(context, token.Exits[0]), Link(context, token.Exits[1]));
                        case "+":
                            return new COperatorAdd(Link(context, token.Exits[0]), Link(context, token.Exits[1]));
                        case "-":
                            return new COperatorSubtract(Link(context, token.Exits[0]), Link(context, token.Exits[1]));
                        case "%":
                            return new COperatorModulo(Link(context, token.Exits[0]), Link(context, token.Exits[1]));
                        case "not":
                            // "not" has a single exit and uses the one-operand constructor.
                            return new COperatorLogical(Link(context, token.Exits[0]));
                        case "and":
                        case "&&":
                            return new COperatorLogical(ELogicalOperator.And, Link(context, token.Exits[0]), Link(context, token.Exits[1]));
                        case "or":
                        case "||":
                            return new COperatorLogical(ELogicalOperator.Or, Link(context, token.Exits[0]), Link(context, token.Exits[1]));

                        case "=":
                            // Negated forms reuse the base operation with negate set: "<>" is NOT
                            // Equals, "!>" is NOT GreaterThan.
                            return LinkComparision(context, token, false, EFilterOperation.Equals);
                        case ">":
                            return LinkComparision(context, token, false, EFilterOperation.GreaterThan);
                        case "<":
                            return LinkComparision(context, token, false, EFilterOperation.LessThan);
                        case ">=":
                            return LinkComparision(context, token, false, EFilterOperation.GreaterThanOrEqual);
                        case "<=":
                            return LinkComparision(context, token, false, EFilterOperation.LessThanOrEqual);
                        case "!=":
                        case "<>":
                            return LinkComparision(context, token, true, EFilterOperation.Equals);
                        case "!>":
                            return LinkComparision(context, token, true, EFilterOperation.GreaterThan);
                        case "!<":
                            return LinkComparision(context, token, true, EFilterOperation.LessThan);
                        case "like":
                            return LinkComparision(context, token, false, EFilterOperation.Like);
                        case "not like":
                            return LinkComparision(context, token, true, EFilterOperation.Like);
                        // "is null" has only one exit, so the null linker supplies the right side.
                        case "is null":
                            return LinkNullComparision(context, token, false, EFilterOperation.Is);
                        case "is not null":
                            return LinkNullComparision(context, token, true, EFilterOperation.Is);

                        case "asc":
                        case "ascending":
                        case "desc":
                        case "descending":
                            // The sort direction is passed as written, in its original case.
                            return new CSorter(Link(context, token.Exits[0]), token.Token);
                        case "all":
                            // "all" wraps its operand in a no-op; only "distinct" adds behaviour.
                            return new COperationNoOp(Link(context, token.Exits[0]));
                        case "distinct":
                            return new COperatorDistinct(Link(context, token.Exits[0]));
                    }
                    throw new CExpressionException("Link: parser tree contains unexpected comparision operator '" + token.Token.ToString() + "'!");

                case Parser.EParserToken.StringConstant:
                    return new CConstantValue(EDataType.dtString, token.Token);

                case Parser.EParserToken.Unary:
                    // The parser creates Unary nodes only for a prefix "-".
                    return new COperatorNegate(Link(context, token.Exits[0]));

                case Parser.EParserToken.Enumerator:
                    // Comma nodes nest to the right, so a list a, b, c becomes CEnumerator(a,
                    // CEnumerator(b, c)).
                    return new CEnumerator(Link(context, token.Exits[0]), Link(context, token.Exits[1]));
            }
            throw new CExpressionException("Link: parser tree contains unexpected node '" + token.Type.ToString() + "'!");
        }

        /// <summary>
        /// A plain name the context does not know becomes a string constant, and the node is
        /// retyped Constant, so it is later written out unquoted. Unknown composite names throw.
        /// </summary>
        private static IDataSource LinkName(IDataContext context, Parser.CParserToken top, string[] name)
        {
            // The name array holds one part for a plain name and two for a composite.
            IDataSource found = context.GetDataSource(name);
            if (found == null)
            {
                if (top.Type == Parser.EParserToken.AttributeName)
                {
                    top.Type = Parser.EParserToken.Constant;
                    // The retyping changes the shared parse tree, so later Refactor output writes
                    // the name without quotes.
                    return new CConstantValue(EDataType.dtString, ArrayToString(name, "."), true);
                }
                throw new CExpressionException("Link: parser tree contains composed named '" + ArrayToString(name, ".") + "' not found in current context!");
            }
            return found;
        }

        /// <summary>
        /// Returns a copy, so the caller's array is never shared.
        /// </summary>
        public static string[] Array(params string[] strs)
        {
            string[] rName = new string[strs.Length];
            strs.CopyTo(rName, 0);
            return rName;
        }

        public static string ArrayToString(string[] arr, string separator)
        {
            // Empty parts add nothing and no separator while the result is still empty: {"a", "b"}
            // gives "a.b", but {"", "b"} gives "b".
            string str = string.Empty;
            foreach (string s in arr)
            {
                str += str == string.Empty ? s : separator + s;
            }
            return str;
        }

        /// <summary>
        /// Arguments the function declares as DataSource are bound; the rest are passed as their
        /// raw token text, for literal words such as a unit name.
        /// </summary>
        private static IDataSource LinkFunction(IDataContext context, Parser.CParserToken token)
        {
            List<IDataSource> sources = new List<IDataSource>();
            // Arguments is indexed once per exit, so the function must report a kind for each
            // argument it was given.
            CScalarFunctions function = new CScalarFunctions(token.Token, token.Exits.Count);
            for (int i = 0; i < token.Exits.Count; i++)
            {
                if (function.Arguments[i] == EFunctionArgument.Variable)
                {
                    sources.Add(Link(context, token.Exits[i]));
                }
                else
                {
                    // Only the node's own text is kept; for a nested node the text of its subtree
                    // is not included.
                    sources.Add(new CConstantValue(EDataType.dtString, token.Exits[i].Token));
                }
            }
            // Sources are passed in argument order after all of them are built.
            function.SetDataSources(sources.ToArray());

            return function;
        }

        /// <summary>
        /// Integer-looking text is typed dtInt, all else dtDecimal, e.g. "3" is int, "3.5" is
        /// decimal.
        /// </summary>
        private static IDataSource LinkNumeric(Parser.CParserToken token)
        {
            EDataType dataType = EDataType.dtDecimal;
            if (CConstantValue.TryInt(token.Token))
            {
                dataType = EDataType.dtInt;
            }
            // The value stays as its text; only the declared type differs.
            return new CConstantValue(dataType, token.Token);
        }

        private static IDataSource LinkComparision(IDataContext context, Parser.CParserToken token, bool negate, EFilterOperation comparision)
        {
            // Both sides are linked before the comparer is created, since its constructor reads
            // their ValueTypes to fix the compare type.
            IDataSource left = Link(context, token.Exits[0]);
            IDataSource right = Link(context, token.Exits[1]);

            return new COperatorComparsion(left, new CComparer(negate, comparision, left, right), right);
        }

        /// <summary>
        /// The right side is a null constant only so the comparer can work out a type; "is null"
        /// tests the left value alone.
        /// </summary>
        private static IDataSource LinkNullComparision(IDataContext context, Parser.CParserToken token, bool negate, EFilterOperation comparision)
        {
            IDataSource left = Link(context, token.Exits[0]);
            // dtUnknown lets the comparer take the type from the left side alone.
            IDataSource right = new CConstantValue(EDataType.dtUnknown, null);

            return new COperatorComparsion(left, new CComparer(negate, comparision, left, right), right);
        }

        public List<Parser.CLEXToken> Refactor()
        {
            List<Parser.CLEXToken> tokens = new List<Parser.CLEXToken>();
            // Returns an empty list when nothing has been parsed; the tokens need CLEX to turn
            // them back into text.
            if (_parser != null && _parser.Top != null)
            {
                _parser.Refactor(tokens, _parser.Top);
            }
            return tokens;
        }

        public int Replace(Parser.EParseReplace replaceOperator, string objectName, string attributeName, string newName)
        {
            if (_parser != null && _parser.Top != null)
            {
                // Renames in the tree only: _code keeps the old text and _source keeps old
                // bindings until Build() runs again.
                return _parser.Replace(_parser.Top, replaceOperator, objectName, attributeName, newName);
            }
            return 0;
        }

        public int Occurances(string objectName, string attributeName)
        {
            if (_parser != null && _parser.Top != null)
            {
                return _parser.Occurances(_parser.Top, objectName, attributeName);
            }
            return 0;
        }

        public void TraverseNames(Parser.TraverseTreeDelegate cb)
        {
            if (_parser != null && _parser.Top != null)
            {
                // Only name nodes are reported, and they are not descended into.
                _parser.Traverse(_parser.Top, cb, true);
            }
        }

        public CBuild(IDataContext context)
        {
            // Without code, Build(string) must be called before Build() or any tree method has
            // work to do.
            _context = context;
        }

        public CBuild(IDataContext context, string code)
        {
            _context = context;
            _code = code;
            // Parses only; Source stays null until Build() is called.
            _parser = new Parser.CParser(_code);
        }

        public CBuild(IDataContext context, string code, bool parseAndBuild)
        {
            _context = context;
            _code = code;
            _parser = new Parser.CParser(_code);
            if (parseAndBuild)
            {
                // A null result here leaves Source null; no error is raised.
                Build();
            }
        }
    }
}
