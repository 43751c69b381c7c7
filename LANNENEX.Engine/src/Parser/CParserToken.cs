/*
 * Holds one parser token, which serves both as a prototype in the parser's table and as a node of
 * the parsed tree. Children holds the nested token list of a group or call before the tree is
 * built; Exits holds the operands afterwards.
 */
using System;
using System.Collections.Generic;

namespace LANNENEX.Engine.Parser
{
    public class CParserToken
    {
        private EParserToken _type;
        private string _token;
        private int _nExits = 1;
        private int _precedence;
        /// <summary>
        /// Stays true unless the five-argument or copy constructor sets it.
        /// </summary>
        private bool _unaryRight = true;

        public EParserToken Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public string Token
        {
            get { return _token; }
            set { _token = value; }
        }

        public int NumberOfExits
        {
            get { return _nExits; }
            set { _nExits = value; }
        }

        public int Precedence
        {
            get { return _precedence; }
            set { _precedence = value; }
        }

        public bool UnaryRight
        {
            get { return _unaryRight; }
            set { _unaryRight = value; }
        }

        List<CParserToken> _exits = new List<CParserToken>();
        public List<CParserToken> Exits
        {
            get
            {
                return _exits;
            }
        }

        List<CParserToken> _children = new List<CParserToken>();
        public List<CParserToken> Children
        {
            get
            {
                return _children;
            }
        }

        public CParserToken(EParserToken type, string token, int nExits, int precedence)
        {
            _type = type;
            _token = token;
            _nExits = nExits;
            _precedence = precedence;
        }

        public CParserToken(EParserToken type, string token, int nExits, int precedence, bool unaryRight)
        {
            _type = type;
            _token = token;
            _nExits = nExits;
            _precedence = precedence;
            _unaryRight = unaryRight;
        }

        /// <summary>
        /// Copies the scalar fields only; the new token gets its own empty Exits and Children, so
        /// building a tree never changes the shared prototype.
        /// </summary>
        public CParserToken(CParserToken initUsing)
        {
            _type = initUsing.Type;
            _token = initUsing.Token;
            _nExits = initUsing._nExits;
            _precedence = initUsing.Precedence;
            _unaryRight = initUsing.UnaryRight;
        }

        /// <summary>
        /// Formats as the text followed by the type in brackets, using an empty text when Token is
        /// null.
        /// </summary>
        public override string ToString()
        {
            return (_token == null ? string.Empty : _token) + " [" + _type.ToString() + "]";
        }
    }
}
