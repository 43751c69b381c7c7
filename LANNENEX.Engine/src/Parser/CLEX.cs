/*
 * Turns an expression string into a tree of typed tokens and can print such a tree back as text.
 * Parse skips whitespace and asks GetNextToken for tokens. GetNextToken tries anchored regular
 * expressions in a fixed order at the input cursor and advances the cursor past each match. A '('
 * recurses into a nested Parse whose list becomes a Block's children, and the matching ')' ends
 * that loop. _depth, shared across the recursion, lets a stray top-level ')' be reported.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LANNENEX.Engine.Parser
{
    /// <summary>
    /// CLEX - Configurable Expression Lexer
    /// </summary>
    public class CLEX
    {
        private CLEXInput _input;
        /// <summary>
        /// Number of blocks currently open, raised and lowered around each nested Parse in
        /// MakeBlock.
        /// </summary>
        private int _depth;
        
        /// <summary>
        /// Rebuilds text from a token tree by rewrapping blocks in parentheses, padding word
        /// operators with spaces and appending the rest unseparated, so [Name t, Name ".", Name
        /// col, Operator "=", NumericConstant 1] gives "t.col=1".
        /// </summary>
        public string Refactor(List<CLEXToken> list)
        {
            string refactored = string.Empty;
            for (int i = 0; i < list.Count; i++)
            {
                switch (list[i].Type)
                {
                    case ELEXToken.Block:
                        refactored += "(" + Refactor(list[i].Children) + ")";
                        break;
                    case ELEXToken.Constant:
                    case ELEXToken.Name:
                    case ELEXToken.NumericConstant:
                    case ELEXToken.StringConstant:
                        refactored += list[i].Token;
                        break;
                    case ELEXToken.Operator:
                        // Any letter marks a word operator such as AND or IS NULL; symbols like >=
                        // stay unspaced.
                        if (Regex.IsMatch(list[i].Token, "[a-zA-Z]+"))
                        {
                            refactored += " " + list[i].Token + " ";
                        }
                        else
                        {
                            refactored += list[i].Token;
                        }
                        break;
                }
            }
            return refactored;
        }

        public List<CLEXToken> Parse()
        {
            List<CLEXToken> tokenList = new List<CLEXToken>();

            this._input.IgnoreWS();
            // Ends when input runs out or when a nested call has consumed its ')'.
            while (this._input.RemainingLength > 0)
            {
                CLEXToken nextToken = this.GetNextToken(tokenList.Count);
                if (nextToken == null)
                {
                    // Null is returned to indicate ) was seen
                    break;
                }
                tokenList.Add(nextToken);

                this._input.IgnoreWS();
            }

            return tokenList;
        }

        /// <summary>
        /// Numbers such as .5, 12 or 3.25e-4 carry no sign, so "-3" lexes as operator "-" followed
        /// by 3.
        /// </summary>
        private static string _rxNumeric = "((\\.[0-9]+)|([0-9]+(\\.[0-9]+)?))((e|E)-?[0-9]+)?";
        /// <summary>
        /// Optional N prefix, with '' kept inside the literal, so N'it''s' is one token.
        /// </summary>
        private static string _rxString = "N?'(''|[^'])*'";
        /// <summary>
        /// A double-quoted name, an identifier with optional leading @ signs, or a lone dot, so
        /// t.col becomes three Name tokens.
        /// </summary>
        private static string _rxName = "(\"[^\"]+\")|(@*[_a-zA-Z][_a-zA-Z0-9]*)|\\.";
        /// <summary>
        /// Word operators need trailing whitespace, so "order" is not read as OR. Alternatives are
        /// tried in order, so "&gt;=" is listed before "&gt;" and becomes one token rather than
        /// "&gt;" then "=".
        /// </summary>
        private static string _rxOperator = 
			"(e|E)(s|S)(c|C)(a|A)(p|P)(e|E)\\s|" +
			"(i|I)(s|S)\\s+(n|N)(o|O)(t|T)\\s+(n|N)(u|U)(l|L)(l|L)|" + // IS NOT NULL
            "(i|I)(s|S)\\s+(n|N)(u|U)(l|L)(l|L)|" + // IS NULL
            "(n|N)(o|O)(t|T)\\s+(l|L)(i|I)(k|K)(e|E)\\s|" + // NOT LIKE
            "(o|O)(r|R)\\s|" + // OR
            "(a|A)(n|N)(d|D)\\s|" + // AND
            "(l|L)(i|I)(k|K)(e|E)\\s|" + // LIKE
            "(n|N)(o|O)(t|T)\\s|" + // NOT
            ">=|" + // >=
            "<=|" + // <=
            "<>|" + // <>
             "!=|" + // !=
            "!>|" + // !>
            "!<|" + // !<
            "\\*|" + // *
            "/|" + // /
            "%|" + // %
            "\\+|" + // +
            "\\-|" + // -
            "=|" + // =
            ">|" + // >
            "<|" + // <
            ",|" + // ,
            "&&|" + // &&
            "\\|\\|"; // || 

        /// <summary>
        /// Word operators directly followed by "("; the lookahead leaves the parenthesis for
        /// MakeBlock, so "NOT(" yields Operator NOT and then a block.
        /// </summary>
        private static string _rxOperator2 =
        "((n|N)(o|O)(t|T)\\s+(l|L)(i|I)(k|K)(e|E)|" +
            "(o|O)(r|R)|" +
            "(a|A)(n|N)(d|D)|" +
            "(l|L)(i|I)(k|K)(e|E)|" +
            "(n|N)(o|O)(t|T))" +
            "(?=\\()";


        /// <summary>
        /// ASC or DESC followed by whitespace, a comma or end of text, without consuming what
        /// follows.
        /// </summary>
        private static string _rxOperator3 =
        "((a|A)(s|S)(c|C)|" +
			"(d|D)(e|E)(s|S)(c|C))" +
            "(?=(\\s|,|$))";


        private static string _rxAggregateOp = "((a|A)(l|L)(l|L)|(d|D)(i|I)(s|S)(t|T)(i|I)(n|N)(c|C)(t|T))\\s+|\\*\\s*(?=\\))";

        protected CLEXToken GetNextToken(int pos)
        {
            // Aggregate modifiers count only as the first token of a list, so in COUNT(*) the
            // inner "*)" becomes Constant "*" while "a * b" keeps "*" as an operator.
            if ((pos == 0) &&
                this.StartMatch(_rxAggregateOp))
            {
                return this.MakeAggregateOperator(_rxAggregateOp);
            }
            
            // Numbers are tried before names so ".5" is not split into a dot name and 5, and
            // operators before names so AND is not taken as an identifier.
            if (this._input.Remaining[0] == '(')
            {
                return this.MakeBlock();
            }
            else if (this._input.Remaining[0] == ')')
            {
                if (this._depth == 0)
                {
                    throw new Exception("Lexical: unmatched ')' in '" + this._input.Remaining + "'!");
                }
                // Consumes the ')' so the enclosing Parse resumes after the block.
                this._input.Cursor++;
                return null;
            }
            else if (this.StartMatch(_rxNumeric))
            {
                return this.MakeNumeric();
            }
            else if (this.StartMatch(_rxString))
            {
                return this.MakeString();
            }
            else if (this.StartMatch(_rxOperator))
            {
                return this.MakeOperator(_rxOperator);
            }
            else if (this.StartMatch(_rxOperator2))
            {
                return this.MakeOperator(_rxOperator2);
            }                        
            else if (this.StartMatch(_rxOperator3))
            {
                return this.MakeOperator(_rxOperator3);
            }
            else if (this.StartMatch(_rxName))
            {
                return this.MakeName();
            }

            throw new Exception("Lexical: unable to interpret '" + this._input.Remaining + "'!");
        }

        protected bool StartMatch(string pattern)
        {
            // Regex.Match returns the leftmost match anywhere; requiring Index 0 anchors it at the
            // cursor, and Length > 0 rejects empty matches.
            Match match = Regex.Match(this._input.Remaining, pattern);
            return (match.Success) && (match.Index == 0) && (match.Length > 0);
        }

        protected CLEXToken MakeNumeric()
        {
            Match match = Regex.Match(this._input.Remaining, _rxNumeric);
            this._input.Cursor += match.Length;
            return new CLEXToken(ELEXToken.NumericConstant, match.Value);
        }

        protected CLEXToken MakeString()
        {
            Match match = Regex.Match(this._input.Remaining, _rxString);
            this._input.Cursor += match.Length;
            return new CLEXToken(ELEXToken.StringConstant, match.Value);
        }

        protected CLEXToken MakeName()
        {
            Match match = Regex.Match(this._input.Remaining, _rxName);
            this._input.Cursor += match.Length;

            // TrimEnd with an empty array trims whitespace; "NULL" in any case becomes the
            // Constant null instead of a name.
            if (match.Value.TrimEnd(new char[] {}).ToLower().CompareTo("null") == 0)
            {
                return new CLEXToken(ELEXToken.Constant, "null");
            }
            else
            {
                return new CLEXToken(ELEXToken.Name, match.Value.TrimEnd(new char[] {}));
            }
        }

        protected CLEXToken MakeOperator(string operatorPattern)
        {
            Match match = Regex.Match(this._input.Remaining, operatorPattern);

            this._input.Cursor += match.Length;
            // Consumed trailing whitespace is dropped and inner runs collapse, so "is   not  null"
            // becomes "is not null" with its case kept.
            return new CLEXToken(ELEXToken.Operator, Regex.Replace(match.Value.TrimEnd(new char[] {}), "\\s+", " "));
        }

        protected CLEXToken MakeAggregateOperator(string pattern)
        {
            Match match = Regex.Match(this._input.Remaining, pattern);

            this._input.Cursor += match.Length;
            // A "*" before ")" becomes a constant, while ALL or DISTINCT become operators.
            if (match.Value.Trim().CompareTo("*") == 0)
            {
                return new CLEXToken(ELEXToken.Constant, "*");
            }
            else
            {
                return new CLEXToken(ELEXToken.Operator, match.Value.TrimEnd(new char[]{}));
            }     
        }

        protected CLEXToken MakeBlock()
        {
            this._input.Cursor++;
            this._depth++;
            try
            {
                return new CLEXToken(ELEXToken.Block) { Children = this.Parse() };
            }
            finally
            {
                // Runs even when the nested Parse throws, keeping _depth equal to the blocks still
                // open.
                this._depth--;
            }
        }

        /// <summary>
        /// Leaves _input null, so Parse needs an input supplied through the other constructor.
        /// </summary>
        public CLEX()
        {
        }

        public CLEX(CLEXInput input)
        {
            this._input = input;
        }
    }
}
