/*
 * Turns an expression string into an operand tree and back. The constructor lexes the input. The
 * first Parse then maps lexical tokens to a flat list of parser tokens, keeping parenthesised
 * groups and call arguments as nested child lists. The second Parse builds the tree by taking the
 * loosest-binding token of each list as the root and recursing on the tokens to its left and
 * right. Top holds the result: Replace, Occurances and Traverse walk or edit it by
 * case-insensitive name, and RefactorTop writes it back out through CLEX with only the parentheses
 * the precedences require.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace LANNENEX.Engine.Parser
{
    public class CParser
    {
        private CParserToken _top = null;

        public CParserToken Top
        {
            get { return _top; }
        }

        /// <summary>
        /// Prototypes for every token kind; parsed tokens are copies of these. The arguments are
        /// type, text (lowercase, or null where the text comes from the input), operand count,
        /// precedence and, where given, whether a one-operand token takes its operand from the
        /// right. A larger precedence binds more loosely, so in a + b * c the + (4) becomes the
        /// root above the * (3); leaves sit at 0 and the comma at 9.
        /// </summary>
        private static CParserToken[] _known = {
            new CParserToken(EParserToken.Block, null, 1, 0, true),

            new CParserToken(EParserToken.AttributeName, null, 0, 1),
            new CParserToken(EParserToken.FunctionName, null, 1, 1, true),

            new CParserToken(EParserToken.StringConstant, null, 0, 1),
            new CParserToken(EParserToken.NumericConstant, null, 0, 1),
            new CParserToken(EParserToken.Constant, "null", 0, 1),
            new CParserToken(EParserToken.Constant, "*", 0,1),

            new CParserToken(EParserToken.CompositeName, ".", 2, 2),

            new CParserToken(EParserToken.Unary, "-", 1, 2, true),

            new CParserToken(EParserToken.Operator, "escape", 2, 3),
            new CParserToken(EParserToken.Operator, "*", 2, 3),
            new CParserToken(EParserToken.Operator, "/", 2, 3),
            new CParserToken(EParserToken.Operator, "%", 2, 3),
            new CParserToken(EParserToken.Operator, "+", 2, 4),
            new CParserToken(EParserToken.Operator, "-", 2, 4),
            new CParserToken(EParserToken.Operator, "like", 2, 5),
            new CParserToken(EParserToken.Operator, "not like", 2, 5),
            new CParserToken(EParserToken.Operator, "is null", 1, 5, false),
            new CParserToken(EParserToken.Operator, "is not null", 1, 5, false),
            new CParserToken(EParserToken.Operator, "=", 2, 5),
            new CParserToken(EParserToken.Operator, ">", 2, 5),
            new CParserToken(EParserToken.Operator, "<", 2, 5),
            new CParserToken(EParserToken.Operator, ">=", 2, 5),
            new CParserToken(EParserToken.Operator, "<=", 2, 5),
            new CParserToken(EParserToken.Operator, "!=", 2, 5),
            new CParserToken(EParserToken.Operator, "<>", 2, 5),
            new CParserToken(EParserToken.Operator, "!>", 2, 5),
            new CParserToken(EParserToken.Operator, "!<", 2, 5),

            new CParserToken(EParserToken.Operator, "not", 1, 6, true),
            new CParserToken(EParserToken.Operator, "and", 2, 7),
            new CParserToken(EParserToken.Operator, "&&", 2, 7),
            new CParserToken(EParserToken.Operator, "or", 2, 8),
            new CParserToken(EParserToken.Operator, "||", 2, 8),

            new CParserToken(EParserToken.Operator, "asc", 1, 8, false),
            new CParserToken(EParserToken.Operator, "ascending", 1, 8, false),
            new CParserToken(EParserToken.Operator, "desc", 1, 8, false),
            new CParserToken(EParserToken.Operator, "descending", 1, 8, false),
            new CParserToken(EParserToken.Operator, "all", 1, 8, true),
            new CParserToken(EParserToken.Operator, "distinct", 1, 8, true),

            new CParserToken(EParserToken.Enumerator, ",", 2, 9),
            };

        /// <summary>
        /// Returns the first prototype of the given type whose text matches, comparing the
        /// lowercased input against the lowercase table; two null texts also match. A name,
        /// function, string or numeric token carrying non-null text finds no entry, because those
        /// prototypes have null text, so it gets null.
        /// </summary>
        protected CParserToken FindKnown(EParserToken type, string token)
        {
            foreach(CParserToken i in _known)
            {
                if(i.Type == type)
                {
                    if(token == null && i.Token == null || token != null && i.Token != null && token.ToLower().CompareTo(i.Token) == 0)
                    {
                        return i;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when right binds more loosely than left, or when left has no prototype and right
        /// has one; false whenever right has none. Because names and literals find no prototype,
        /// the Refactor checks never bracket a leaf. Example: left * (3) with right + (4) gives
        /// true.
        /// </summary>
        protected bool RightHasHigherPrecedence(CParserToken left, CParserToken right)
        {
            CParserToken lk = FindKnown(left.Type, left.Token);
            CParserToken rk = FindKnown(right.Type, right.Token);
            if(rk != null)
            {
                if(lk == null || rk == null || lk.Precedence < rk.Precedence)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Picks the loosest-binding token, which becomes the root of this list. On a tie between
        /// two-exit operators the last one wins, so "a - b - c" splits at the second "-", which
        /// groups it as (a - b) - c; on any other tie the first one wins.
        /// </summary>
        protected CParserToken FindHighestPrecedence(List<CParserToken> list)
        {
            // Stays null only for an empty list, which the tree builder treats as a missing
            // operand.
            CParserToken highest = null;
            foreach (CParserToken l in list)
            {
                highest = highest == null || highest.Precedence < l.Precedence || highest.Precedence == l.Precedence && highest.Type == EParserToken.Operator && l.Type == EParserToken.Operator && highest.NumberOfExits == 2 && l.NumberOfExits == 2 ? l : highest;
            }
            return highest;
        }

        /// <summary>
        /// Returns the tokens strictly before token (leftOf true) or strictly after it (leftOf
        /// false), matching by reference so that two tokens with the same text stay distinct. For
        /// [a, -, b, -, c] split at the second -, the left side is [a, -, b] and the right side is
        /// [c].
        /// </summary>
        protected List<CParserToken> Split(bool leftOf, CParserToken token, List<CParserToken> list)
        {
            List<CParserToken> result = new List<CParserToken>();
            bool copy = leftOf;
            foreach (CParserToken l in list)
            {
                if (leftOf && object.ReferenceEquals(l, token))
                {
                    break;
                }
                if(copy)
                {
                    result.Add(l);
                }
                if(!leftOf && object.ReferenceEquals(l, token))
                {
                    copy = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Converts one level of lexical tokens to parser tokens without building the tree; groups
        /// and call arguments recurse into their own child lists. Branch order matters: the comma
        /// is tested before the general operators, and a name directly followed by a group becomes
        /// a call before the plain name cases. An operator token found in neither table matches no
        /// branch and adds nothing.
        /// </summary>
        protected List<CParserToken> Parse(List<CLEXToken> lexicalTokens)
        {
            List<CParserToken> parsedList = new List<CParserToken>();

            for(int i = 0; i < lexicalTokens.Count; i++)
            {
                if(lexicalTokens[i].Type == ELEXToken.Block)
                {
                    CParserToken block = new CParserToken(FindKnown(EParserToken.Block, null));
                    block.Children.AddRange(Parse(lexicalTokens[i].Children));

                    parsedList.Add(block);
                }
                else if(lexicalTokens[i].Type == ELEXToken.Operator && FindKnown(EParserToken.Enumerator, lexicalTokens[i].Token) != null)
                {
                    parsedList.Add(new CParserToken(FindKnown(EParserToken.Enumerator, lexicalTokens[i].Token)));
                }
                else if (lexicalTokens[i].Type == ELEXToken.Operator && FindKnown(EParserToken.Operator, lexicalTokens[i].Token) != null)
                {
                    // A - at the start of a list or after another operator is the prefix form, so
                    // a - -b yields an infix minus followed by a prefix minus.
                    if(IsRightUnary(lexicalTokens, i))
                    {
                        parsedList.Add(new CParserToken(FindKnown(EParserToken.Unary, lexicalTokens[i].Token)));
                    }
                    else
                    {
                        parsedList.Add(new CParserToken(FindKnown(EParserToken.Operator, lexicalTokens[i].Token)));
                    }
                }
                else if (lexicalTokens[i].Type == ELEXToken.Name && i < lexicalTokens.Count -1 && lexicalTokens[i+1].Type == ELEXToken.Block)
                {
                    CParserToken function = new CParserToken(FindKnown(EParserToken.FunctionName, null));
                    function.Token = lexicalTokens[i].Value;
                    function.Children.AddRange(Parse(lexicalTokens[i+1].Children));

                    parsedList.Add(function);
                    // Skips the argument group just consumed.
                    i++;
                }
                else if (lexicalTokens[i].Type == ELEXToken.Name && lexicalTokens[i].Token == ".")
                {
                    // Its two operands are not attached here; the tree builder takes them from the
                    // tokens on either side.
                    CParserToken composite = new CParserToken(FindKnown(EParserToken.CompositeName, lexicalTokens[i].Token));
                    composite.Token = lexicalTokens[i].Value;

                    parsedList.Add(composite);
                }
                else if (lexicalTokens[i].Type == ELEXToken.Name)
                {
                    CParserToken attribute = new CParserToken(FindKnown(EParserToken.AttributeName, null));
                    attribute.Token = lexicalTokens[i].Value;

                    parsedList.Add(attribute);
                }
                else if(lexicalTokens[i].Type == ELEXToken.Constant)
                {
                    CParserToken constant = new CParserToken(FindKnown(EParserToken.Constant, lexicalTokens[i].Token));
                    constant.Token = lexicalTokens[i].Value;

                    parsedList.Add(constant);
                }
                else if (lexicalTokens[i].Type == ELEXToken.StringConstant)
                {
                    CParserToken constant = new CParserToken(FindKnown(EParserToken.StringConstant, null));
                    constant.Token = lexicalTokens[i].Value;

                    parsedList.Add(constant);
                }
                else if (lexicalTokens[i].Type == ELEXToken.NumericConstant)
                {
                    CParserToken constant = new CParserToken(FindKnown(EParserToken.NumericConstant, null));
                    constant.Token = lexicalTokens[i].Value;

                    parsedList.Add(constant);
                }
            }
            
            return parsedList;
        }

        /// <summary>
        /// Builds the tree in place: the chosen root is the same object as the list entry and has
        /// its operands appended to Exits, so each list must be built only once. Returns null for
        /// an empty list.
        /// </summary>
        protected CParserToken Parse(List<CParserToken> list)
        {
            CParserToken highest = FindHighestPrecedence(list);
            if (highest != null)
            {
                if (highest.Type == EParserToken.Block)
                {
                    // The group's parentheses disappear here; its precedence of 1 makes it the
                    // root only when nothing looser stands beside it.
                    return Parse(highest.Children);
                }
                else if (highest.Type == EParserToken.FunctionName)
                {
                    // Commas tie at 9 and are not Operator type, so the first one wins and a, b, c
                    // parses as a , (b , c). This loop walks that right-leaning chain, giving the
                    // arguments a, b and c in order; an empty call f() gets no exits. Calls return
                    // before the operand-count check, so any argument count passes.
                    CParserToken child = Parse(highest.Children);
                    while(child != null && child.Type == EParserToken.Enumerator)
                    {
                        highest.Exits.Add(child.Exits[0]);
                        child = child.Exits[1];
                    }
                    if(child != null)
                    {
                        highest.Exits.Add(child);
                    }
                    return highest;
                }
                else if (highest.NumberOfExits == 1)
                {
                    // A token with UnaryRight false, such as asc, takes the tokens before it: in x
                    // asc the operand list is [x].
                    CParserToken single = Parse(Split(!highest.UnaryRight, highest, list));

                    if (single != null)
                    {
                        highest.Exits.Add(single);
                    }
                }
                else if (highest.NumberOfExits == 2)
                {
                    CParserToken left = Parse(Split(true, highest, list));
                    if (left != null)
                    {
                        highest.Exits.Add(left);
                    }

                    CParserToken right = Parse(Split(false, highest, list));
                    if (right != null)
                    {
                        highest.Exits.Add(right);
                    }
                }
                // A side that parsed to null leaves an exit missing, so a + throws here saying it
                // requires 2 operands. Leaves expect 0 exits and pass.
                if (highest.Exits.Count != highest.NumberOfExits)
                {
                    throw new Exception("Parser: " + highest.Type + " '" + highest.Token + "' requires " + highest.NumberOfExits + " operands!");
                }
            }
            return highest;
        }

        protected bool IsRightUnary(List<CLEXToken> list, int i)
        {
            // Only - has a prefix entry, so only it can be reported here; index 0 is the start of
            // the current list, which inside a group is just after the opening parenthesis.
            if (i == 0 && FindKnown(EParserToken.Unary, list[i].Token) != null)
            {
                return true;
            }
            if(i > 0 && list[i - 1].Type == ELEXToken.Operator && FindKnown(EParserToken.Unary, list[i].Token) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns an empty string when the input produced no tree.
        /// </summary>
        public string RefactorTop()
        {
            List<CLEXToken> tokens = new List<CLEXToken>();
            if (Top == null)
            {
                return string.Empty;
            }
            Refactor(tokens, Top);
            CLEX clex = new CLEX();
            
            return clex.Refactor(tokens);
        }

        /// <summary>
        /// Appends the lexical tokens for the subtree under top to list; group nodes never reach
        /// here because the tree builder removes them.
        /// </summary>
        public void Refactor(List<CLEXToken> list, CParserToken top)
        {
            switch (top.Type)
            {
                case EParserToken.AttributeName:
                    list.Add(new CLEXToken(ELEXToken.Name, top.Token).QuoteName());
                    break;

                case EParserToken.CompositeName:
                    Refactor(list, top.Exits[0]);
                    list.Add(new CLEXToken(ELEXToken.Name, top.Token).QuoteName());
                    Refactor(list, top.Exits[1]);
                    break;

                case EParserToken.Constant:
                    list.Add(new CLEXToken(ELEXToken.Constant, top.Token));
                    break;

                case EParserToken.FunctionName:
                    list.Add(new CLEXToken(ELEXToken.Name, top.Token));
                    RefactorFunctionChildren(list, top);
                    break;

                case EParserToken.NumericConstant:
                    // Reformats through double in the invariant culture, so 1.50 is written as
                    // 1.5, digits past double precision are lost, and text that is not a number
                    // throws.
                    list.Add(new CLEXToken(ELEXToken.NumericConstant, System.Convert.ToDouble(top.Token, System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture)));
                    break;

                case EParserToken.Operator:
                case EParserToken.Enumerator:
                    // Prefix form: the operand is bracketed only if it binds more loosely, so not
                    // (a and b) keeps its parentheses (7 > 6).
                    if (top.Exits.Count == 1 && top.UnaryRight)
                    {
                        list.Add(new CLEXToken(ELEXToken.Operator, top.Token));
                        RefactorOperatorChild(list, top, 0, RightHasHigherPrecedence(top, top.Exits[0]));
                    }
                    else
                    {
                        // The left operand is bracketed when it binds as loosely as top or more:
                        // for (a + b) * c, 4 >= 3 keeps the parentheses, and a - b - c, stored as
                        // (a - b) - c, gains them through equal precedence. Postfix forms such as
                        // x asc have one exit and stop after the operator.
                        RefactorOperatorChild(list, top, 0, !RightHasHigherPrecedence(top.Exits[0], top));

                        list.Add(new CLEXToken(ELEXToken.Operator, top.Token));

                        if (top.Exits.Count > 1)
                        {
                            // An operator brackets a right operand of equal or looser precedence,
                            // which keeps a - (b - c). A comma brackets only a looser one, so the
                            // right-leaning a , (b , c) prints as a, b, c.
                            RefactorOperatorChild(list, top, 1, top.Type == EParserToken.Enumerator ? RightHasHigherPrecedence(top, top.Exits[1]) : !RightHasHigherPrecedence(top.Exits[1], top));
                        }
                    }
                    break;

                case EParserToken.StringConstant:
                    // Non-ASCII text needs more UTF-8 bytes than ASCII bytes, which adds an N
                    // prefix: café counts 4 against 5 and becomes N'café'.
                    list.Add(new CLEXToken(ELEXToken.StringConstant, (System.Text.Encoding.ASCII.GetByteCount(top.Token) != System.Text.Encoding.UTF8.GetByteCount(top.Token) ? "N" : "") + "'" + top.Token + "'"));
                    break;

                case EParserToken.Unary:
                    list.Add(new CLEXToken(ELEXToken.Operator, top.Token));
                    RefactorOperatorChild(list, top, 0, RightHasHigherPrecedence(top, top.Exits[0]));
                    break;
            }
        }

        /// <summary>
        /// Writes one operand, inside a new parenthesis group when doBlock is set.
        /// </summary>
        private void RefactorOperatorChild(List<CLEXToken> list, CParserToken top, int exit, bool doBlock)
        {
            if (doBlock)
            {
                CLEXToken block = new CLEXToken(ELEXToken.Block, "(");
                block.Children = new List<CLEXToken>();

                Refactor(block.Children, top.Exits[exit]);

                list.Add(block);
            }
            else
            {
                Refactor(list, top.Exits[exit]);
            }
        }

        /// <summary>
        /// Always emits the group, so a call with no arguments still prints as name().
        /// </summary>
        private void RefactorFunctionChildren(List<CLEXToken> list, CParserToken top)
        {
            CLEXToken block = new CLEXToken(ELEXToken.Block, "(");
            block.Children = new List<CLEXToken>();

            for (int i = 0; i < top.Exits.Count; i++)
            {
                if (i > 0)
                {
                    block.Children.Add(new CLEXToken(ELEXToken.Operator, ","));
                }
                Refactor(block.Children, top.Exits[i]);
            }

            list.Add(block);
        }

        /// <summary>
        /// Renames matching names in the tree and returns how many were changed; comparisons ignore
        /// case. A plain name is renamed only for an AttributeName operation with no leftName. A
        /// dotted name needs leftName to match its left part; ObjectName then renames that part,
        /// and any other operation renames the right part if rightName matches. Name nodes are not
        /// searched below; every other node recurses into all of its exits, which includes call
        /// arguments.
        /// </summary>
        public int Replace(CParserToken top, EParseReplace replaceOperation, string leftName, string rightName, string newName)
        {
            int cnt = 0;
            if(top.Type == EParserToken.AttributeName)
            {
                if(leftName == null && replaceOperation == EParseReplace.AttributeName && rightName != null && top.Token.ToLower().CompareTo(rightName.ToLower()) == 0)
                {
                    top.Token = newName;
                    cnt += 1;
                }
            }
            else if(top.Type == EParserToken.CompositeName)
            {
                if (leftName != null && top.Exits.Count > 0 && top.Exits[0].Token.ToLower().CompareTo(leftName.ToLower()) == 0)
                {
                    if(replaceOperation == EParseReplace.ObjectName)
                    {
                        top.Exits[0].Token = newName;
                        cnt += 1;
                    }
                    else if (rightName != null && top.Exits.Count > 1 && top.Exits[1].Token.ToLower().CompareTo(rightName.ToLower()) == 0)
                    {
                        top.Exits[1].Token = newName;
                        cnt += 1;
                    }
                }
            }
            else
            {
                foreach (CParserToken child in top.Exits)
                {
                    cnt += Replace(child, replaceOperation, leftName, rightName, newName);
                }
            }
            return cnt;
        }

        /// <summary>
        /// Counts names that match in the same way as Replace, without changing them. A leftName
        /// with a null rightName counts every dotted name with that left part.
        /// </summary>
        public int Occurances(CParserToken top, string leftName, string rightName)
        {
            int cnt = 0;
            if (top.Type == EParserToken.AttributeName)
            {
                if (leftName == null && rightName != null && top.Token.ToLower().CompareTo(rightName.ToLower()) == 0)
                {
                    cnt += 1;
                }
            }
            else if (top.Type == EParserToken.CompositeName)
            {
                if (leftName != null && top.Exits.Count > 0 && top.Exits[0].Token.ToLower().CompareTo(leftName.ToLower()) == 0)
                {
                    if (rightName == null)
                    {
                        cnt += 1;
                    }
                    else if (rightName != null && top.Exits.Count > 1 && top.Exits[1].Token.ToLower().CompareTo(rightName.ToLower()) == 0)
                    {
                        cnt += 1;
                    }
                }
            }
            else
            {
                foreach (CParserToken child in top.Exits)
                {
                    cnt += Occurances(child, leftName, rightName);
                }
            }
            return cnt;
        }

        /// <summary>
        /// With namesOnly, calls back on each plain or dotted name without descending into it;
        /// otherwise visits every node after its exits, so operands come before the operator that
        /// uses them.
        /// </summary>
        public void Traverse(CParserToken top, TraverseTreeDelegate ttCallback, bool namesOnly)
        {
            if (namesOnly)
            {
                if(top.Type == EParserToken.AttributeName || top.Type == EParserToken.CompositeName)
                {
                    ttCallback(top);
                }
                else
                {
                    foreach (CParserToken child in top.Exits)
                    {
                        Traverse(child, ttCallback, namesOnly);
                    }
                }
            }
            else
            {
                foreach (CParserToken child in top.Exits)
                {
                    Traverse(child, ttCallback, namesOnly);
                }
                ttCallback(top);
            }
        }

        public CParser(string input)
        {
            // Errors from the tree builder, such as a missing operand, propagate out of the
            // constructor.
            _top = Parse(Parse(new CLEX(new CLEXInput(input)).Parse()));
        }
    }
}
