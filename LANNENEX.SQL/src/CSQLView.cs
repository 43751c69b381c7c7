/*
 * Turns a model view into the parts of an SQL view. The constructor adds a FROM join for the
 * view's entity and one join per extender. An extender is either a table or a nested CSQLView,
 * which is built recursively from the published view of that name. Each view attribute then
 * becomes a CSQLViewColumn, bound to a column of its join. Post-process text is rewritten at the
 * end of construction, but where and group-by text is rewritten only when UpdateTextTags is called
 * afterwards. CSQLViewColumnFinder and CSQLTableFinder supply the predicates passed to List.Find.
 */
using System;
using System.Collections.Generic;
using LANNENEX.Engine;
using LANNENEX.Engine.Parser;
using LANNENEX.Engine.Execute;

namespace LANNENEX.SQL
{
    /// <summary>
    /// Builds the SQL form of a model view. The first join is the FROM table, and the extenders
    /// that follow are joined tables or nested views.
    /// </summary>
    public class CSQLView
    {
        private ISQL _code = null;
        private CModel _model = null;
        private CView _view = null;
        private string _name = string.Empty;
        private bool _distinct;

        private List<CSQLViewColumn> _columns = new List<CSQLViewColumn>();
        /// <summary>
        /// The constructor always puts the FROM join at index 0 and then adds the extenders in the
        /// order the view lists them.
        /// </summary>
        private List<CSQLJoin> _joins = new List<CSQLJoin>();

        /// <summary>
        /// Stays null until UpdateTextTags runs.
        /// </summary>
        private string _where;
        /// <summary>
        /// Filled only by UpdateTextTags, one entry per group-by text of the view, in the same
        /// order.
        /// </summary>
        private List<string> _groupBy = new List<string>();

        public ISQL Code { get { return _code; } }
        public CModel Model { get { return _model; } }
        public CView View { get { return _view; } }

        /// <summary>
        /// MakeName builds the database view name from this value, so changing it changes the name
        /// used in the SQL.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public bool Distinct { get { return _distinct; } }

        /// <summary>
        /// The setter marks exactly one join as FROM and clears the flag on all the others. The
        /// getter returns null if none is marked.
        /// </summary>
        public CSQLJoin From
        {
            get 
            {
                foreach (CSQLJoin join in _joins)
                    if (join.IsFrom)
                        return join;

                return null;
            }
            set
            {
                foreach (CSQLJoin join in _joins)
                    join.IsFrom = (join == value);
            }
        }

        /// <summary>
        /// Relies on some join being marked as FROM, because From returns null otherwise; the
        /// constructor marks the first join.
        /// </summary>
        public CSQLTable FromTable
        {
            get { return From.JoinTable; }
        }

        public List<CSQLViewColumn> Columns
        {
            get { return _columns; }
        }

        public List<CSQLJoin> Joins
        {
            get { return _joins; }
        }

        public string Where
        {
            get { return _where; }
        }

        public List<string> GroupBy
        {
            get { return _groupBy; }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Matches the view column's own name case-sensitively and expects such a column to exist;
        /// Find returns null when none matches.
        /// </summary>
        public string GetColumnDataType(string columnName)
        {
            return _columns.Find(new CSQLViewColumnFinder(columnName).Find).DataType;
        }

        /// <summary>
        /// Returns the first selected column of the FROM join whose source is an ID column, or null
        /// if the view does not select one.
        /// </summary>
        public CSQLViewColumn GetID()
        {
            return Columns.Find(new CSQLViewColumnFinder(From).FindID);
        }

        /// <summary>
        /// Compares joins by reference and keeps the columns in view order.
        /// </summary>
        public List<CSQLViewColumn> ColumnsOfJoin(CSQLJoin join)
        {
            List<CSQLViewColumn> cols = new List<CSQLViewColumn>();

            foreach (CSQLViewColumn col in _columns)
                if (col.Join == join)
                    cols.Add(col);

            return cols;
        }

        /// <summary>
        /// Callback that UpdateNames applies to each name token in where and group-by text. A
        /// CompositeName carries the join part in Exits[0] and the column part in Exits[1]. A bare
        /// AttributeName is resolved against the FROM table.
        /// </summary>
        public void ReplaceTextTag(CParserToken token)
        {
            if (token.Type == EParserToken.CompositeName)
            {
                if (token.Exits[0].Token.ToLower().CompareTo("@from") == 0)
                {
                    // The FROM table is always referred to by the alias "t" in the generated SQL.
                    token.Exits[0].Token = "t";
                    CSQLColumn col;

                    // "@id" in any case picks the table's ID column, and other names are matched
                    // ignoring case. If nothing matches, the column part keeps the text the user
                    // typed.
                    if (token.Exits[1].Token.ToLower().CompareTo("@id") == 0)
                        col = FromTable.GetID();
                    else
                        col = FromTable.Columns.Find(new CSQLColumnFinder(token.Exits[1].Token).FindNoCase);

                    if (col != null)
                        token.Exits[1].Token = col.MakeName();
                }
                else
                {
                    // A first part other than "@from" is treated as the name of an extender join.
                    CSQLJoin join = _joins.Find(new CSQLJoinFinder(token.Exits[0].Token).FindNoCase);

                    if (join != null)
                    {
                        // The join's stored name replaces what the user typed, so lookups here
                        // ignore case but the output uses the exact name.
                        token.Exits[0].Token = join.Name;

                        // A table join rewrites the column to its database name through MakeName.
                        // A nested view join uses the nested view column's Name, because that is
                        // what the nested view exposes.
                        if (join.JoinTable != null)
                        {
                            CSQLColumn col;

                            if (token.Exits[1].Token.ToLower().CompareTo("@id") == 0)
                                col = join.JoinTable.GetID();
                            else
                                col = join.JoinTable.Columns.Find(new CSQLColumnFinder(token.Exits[1].Token).FindNoCase);

                            if (col != null)
                                token.Exits[1].Token = col.MakeName();
                        }
                        else if (join.JoinView != null)
                        {
                            CSQLViewColumn col;

                            if (token.Exits[1].Token.ToLower().CompareTo("@id") == 0)
                                col = join.JoinView.GetID();
                            else
                                col = join.JoinView.Columns.Find(new CSQLViewColumnFinder(token.Exits[1].Token).FindNoCase);

                            if (col != null)
                                token.Exits[1].Token = col.Name;
                        }
                    }
                }
            }
            else if (token.Type == EParserToken.AttributeName)
            {
                // A bare name is turned into a composite "t.column" node so that it points at the
                // FROM table.
                if (token.Token.ToLower().CompareTo("@id") == 0)
                {
                    token.Type = EParserToken.CompositeName;
                    token.Token = ".";
                    token.Exits.Add(new CParserToken(EParserToken.AttributeName, "t", 0, 1));
                    token.Exits.Add(new CParserToken(EParserToken.AttributeName, FromTable.GetID().MakeName(), 0, 1));
                }
                else
                {
                    // A bare name that matches no FROM table column is left as it is.
                    CSQLColumn col = FromTable.Columns.Find(new CSQLColumnFinder(token.Token).FindNoCase);

                    if (col != null)
                    {
                        token.Type = EParserToken.CompositeName;
                        token.Token = ".";
                        token.Exits.Add(new CParserToken(EParserToken.AttributeName, "t", 0, 1));
                        token.Exits.Add(new CParserToken(EParserToken.AttributeName, col.MakeName(), 0, 1));
                    }
                }
            }
        }

        /// <summary>
        /// Where and group-by text can only be rewritten after the joins and columns exist, because
        /// ReplaceTextTag resolves names through them. Calling this twice appends group-by entries
        /// a second time.
        /// </summary>
        public void UpdateTextTags()
        {
            // Build parses the text into a tree, and UpdateNames runs ReplaceTextTag on its name
            // tokens and returns the rewritten text.
            CTextTagsInView ttiv = new CTextTagsInView(_view);
            CBuild wc = ttiv.Build(_view.WhereClause);
            _where = ttiv.UpdateNames(wc, ReplaceTextTag);

            // Each group-by entry is parsed and rewritten on its own, so a name that fails to
            // resolve affects only that entry.
            foreach (string gby in _view.GroupBy)
            {
                CBuild root = ttiv.Build(gby);
                _groupBy.Add(ttiv.UpdateNames(root, ReplaceTextTag));
            }
        }

        public string MakeName()
        {
            // The database view name comes from the model's naming rules, applied to the model
            // prefix and Name.
            return Model.Naming.DbNaming.ViewName(_model.ModelInfo.Prefix, _name);
        }

        private CSQLView() { }

        /// <summary>
        /// The order of steps matters. Joins must exist before columns, because each column looks
        /// up its join by name; an attribute with no ExtendWithName goes to the FROM join.
        /// Mandatory must be set on every extender, because it is cast straight to bool.
        /// </summary>
        public CSQLView(ISQL code, CModel model, CView view) 
        {
            _code = code;
            _model = model;
            _view = view;

            _name = view.Name;
            // A Distinct that is not set counts as false.
            _distinct = view.Distinct.HasValue ? (bool)view.Distinct : false;

            // Add the FROM node:
            _joins.Add(new CSQLJoin(this, new CSQLTable(false, _code, _model, view.EntityName), true, true));

            // Add the Extenders:
            foreach (CExtendWith ew in view.Extenders)
                if (ew.ViewName != null)
                    _joins.Add(new CSQLJoin(this, ew, new CSQLView(_code, _model, model.Publish.Views.Find(new CModelFinder(ew.ViewName).FindView)), false, (bool)ew.Mandatory));
                else
                    _joins.Add(new CSQLJoin(this, ew, new CSQLTable(false, _code, _model, ew.GetEntity(_model).Name), false, (bool)ew.Mandatory));

            // Add the columns:
            foreach (CViewAttribute va in view.ViewAttributes)
                _columns.Add(new CSQLViewColumn(this,
                    va.ExtendWithName != null ?
                        _joins.Find(new CSQLJoinFinder(va.ExtendWithName).Find) :
                    _joins.Find(new CSQLJoinFinder().FindFrom), 
                    va.Name, 
                    va.AttributeName, 
                    va.PostProcess));

            // Post-process text may refer to any column of the view, so it is rewritten only after
            // every column has been added.
            foreach (CSQLViewColumn col in Columns)
                col.UpdatePostProcess();
        }
    }

    /// <summary>
    /// A column in a view that is bound either to a table column or to a column of a nested view,
    /// never both.
    /// </summary>
    public class CSQLViewColumn
    {
        /// <summary>
        /// The owning view, whose model view is used when post-process text is parsed.
        /// </summary>
        private CSQLView _view = null;
        private string _name = string.Empty;

        /// <summary>
        /// The join this column reads from, fixed at construction. Nullable and the finders depend
        /// on it.
        /// </summary>
        private CSQLJoin _join;
        private CSQLColumn _joinedTableColumn;
        private CSQLViewColumn _joinedViewColumn;

        /// <summary>
        /// Holds the raw post-process format until UpdatePostProcess replaces it with the rewritten
        /// text.
        /// </summary>
        private string _postProcess = null;

        public CSQLView View { get { return _view; } }
        public CSQLJoin Join { get { return _join; } }
        
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public CSQLColumn JoinedTableColumn { get { return _joinedTableColumn; } }
        public CSQLViewColumn JoinedViewColumn { get { return _joinedViewColumn; } }

        /// <summary>
        /// Delegates down through nested views until it reaches a table column. A column bound to
        /// neither source throws instead of guessing.
        /// </summary>
        public bool IsID
        {
            get 
            {
                if (_joinedTableColumn != null)
                    return _joinedTableColumn.IsID;
                else if (_joinedViewColumn != null)
                    return _joinedViewColumn.IsID;
                else
                    throw new CSQLException(GetType().Name + ": Can't verify if view column '" + Name + "' is ID. Not related to any column!");
            }
        }

        public string PostProcess 
        {
            // With no post-process the format "{0}" is used, which passes the column value through
            // unchanged.
            get { return _postProcess == null ? "{0}" : _postProcess; }
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// A column of a nested view takes the data type of whatever column it is bound to, so the
        /// type always comes from a table column at the bottom of the chain.
        /// </summary>
        public string DataType
        {
            get
            {
                if (_joinedTableColumn != null)
                    return _joinedTableColumn.DataType;
                else if (_joinedViewColumn != null)
                    return _joinedViewColumn.DataType;
                else
                    throw new CSQLException(GetType().Name + ": Can't get data type of view column '" + Name + "'. Not related to any column!");
            }
        }

        /// <summary>
        /// For example, a non-nullable table column reached through an extender whose Mandatory is
        /// false gives false || true, which is nullable.
        /// </summary>
        public bool Nullable
        {
            get
            {
                // A column reached through a join that is not mandatory can be null even when its
                // source column is not.
                if (_joinedTableColumn != null)
                    return _joinedTableColumn.Nullable || !_join.Mandatory;
                else if (_joinedViewColumn != null)
                    return _joinedViewColumn.Nullable || !_join.Mandatory;
                else
                    throw new CSQLException(GetType().Name + ": Can't check if view column '" + Name + "' is nullable. Not related to any column!");
            }
        }

        /// <summary>
        /// The name the generated SQL uses for the source column. For a table this is the database
        /// column name; for a nested view it is that view's column Name.
        /// </summary>
        public string MakeTargetName()
        {
            if (_joinedTableColumn != null)
                return _joinedTableColumn.MakeName();
            else if (_joinedViewColumn != null)
                return _joinedViewColumn.Name;
            else
                throw new CSQLException(GetType().Name + ": Can't make target name for view column '" + Name + "'. Not related to any column!");
        }

        /// <summary>
        /// The model-level name of the source, not the database name, so finders that search by
        /// join compare against attribute names as written in the model.
        /// </summary>
        public string JoinedAttributeName
        {
            get
            {
                if (_joinedTableColumn != null)
                    return _joinedTableColumn.Name;
                else if (_joinedViewColumn != null)
                    return _joinedViewColumn.Name;
                else
                    throw new CSQLException(GetType().Name + ": Can't retrieve name of view column '" + Name + "'. Not related to any column!");
            }
        }

        /// <summary>
        /// Resolves names in post-process text against the columns of Join.View, not against its
        /// tables. "join.attr" finds the column of that join by source attribute name, and a bare
        /// name searches the columns of the FROM join. Unmatched names stay unchanged.
        /// </summary>
        private void ReplaceTextTags(CParserToken token)
        {
            if (token.Type == EParserToken.CompositeName)
            {
                CSQLJoin join = Join.View.Joins.Find(new CSQLJoinFinder(token.Exits[0].Token.ToLower()).FindNoCase);

                if (join != null)
                {
                    CSQLViewColumn col;

                    // "@id" resolves only if the view selects an ID column of that join; otherwise
                    // col stays null and the token is left as typed.
                    if (token.Exits[1].Token.ToLower().CompareTo("@id") == 0)
                        col = Join.View.Columns.Find(new CSQLViewColumnFinder(join).FindID);
                    else
                        col = Join.View.Columns.Find(new CSQLViewColumnFinder(join, token.Exits[1].Token.ToLower()).FindNoCase);
                                        
                    if (col != null)
                    {
                        // The name typed in the text is replaced by the join and column names the
                        // view actually uses.
                        token.Exits[0].Token = col.Join.Name;
                        token.Exits[1].Token = col.MakeTargetName();          
                    }
                }
            }
            else if (token.Type == EParserToken.AttributeName)
            {
                CSQLViewColumn col;

                if (token.Token.ToLower().CompareTo("@id") == 0)
                    col = Join.View.Columns.Find(new CSQLViewColumnFinder(Join.View.From).FindID);
                else
                    col = Join.View.Columns.Find(new CSQLViewColumnFinder(Join.View.From, token.Token.ToLower()).FindNoCase);

                if (col != null)
                {
                    token.Type = EParserToken.CompositeName;
                    token.Token = ".";
                    token.Exits.Add(new CParserToken(EParserToken.AttributeName, "t", 0, 1));
                    token.Exits.Add(new CParserToken(EParserToken.AttributeName, col.MakeTargetName(), 0, 1));
                }
            }
        }

        /// <summary>
        /// Null and a plain "{0}" pass the value through unchanged, so they need no parsing.
        /// Otherwise the text is parsed, each name token is rewritten by ReplaceTextTags, and the
        /// two Refactor calls turn the tree back into text.
        /// </summary>
        public void UpdatePostProcess()
        {
            if (_postProcess != null && _postProcess != "{0}")
            {
                CBuild ttNode = new CBuild(_view.View, _postProcess, true);
                ttNode.TraverseNames(ReplaceTextTags);
                _postProcess = new CLEX().Refactor(ttNode.Refactor());
            }
        }

        private CSQLViewColumn() { }

        /// <summary>
        /// Table columns are matched by exact attribute name, and nested view columns by the nested
        /// view column's own Name, both case-sensitively. A name that matches nothing leaves both
        /// bindings null, so IsID, DataType, Nullable and MakeTargetName throw later.
        /// </summary>
        public CSQLViewColumn(CSQLView view, CSQLJoin join, string name, string joinedAttributeName, string postProcess) 
        {
            _view = view;
            _join = join;
            _name = name;

            if (_join.JoinTable != null)
            {
                // A null attribute name on a table join binds the table's ID column.
                if (joinedAttributeName != null)
                    _joinedTableColumn = _join.JoinTable.Columns.Find(new CSQLColumnFinder(joinedAttributeName).Find);
                else
                    _joinedTableColumn = _join.JoinTable.Columns.Find(new CSQLColumnFinder().FindID);
            }
            else if (_join.JoinView != null)
                _joinedViewColumn = _join.JoinView.Columns.Find(new CSQLViewColumnFinder(joinedAttributeName).Find);
            else
                throw new CSQLException(GetType().Name + ": Can't add view column '" + _name + "'. Not related to any table or view column!");

            _postProcess = postProcess;
        }
    }

    /// <summary>
    /// The form of search depends on the constructor used. With a name only, it matches the view
    /// column's own name. With a join, it matches columns of that join by the name of the source
    /// attribute.
    /// </summary>
    public class CSQLViewColumnFinder
    {
        /// <summary>
        /// Defaults to an empty string, so Find from the parameterless constructor matches only
        /// columns with an empty name.
        /// </summary>
        private string _byName = string.Empty;
        /// <summary>
        /// When null, searches go by the view column's own name. When set, only columns of this
        /// join match, and they are compared by source attribute name.
        /// </summary>
        private CSQLJoin _join = null;

        public CSQLViewColumnFinder() { }

        public CSQLViewColumnFinder(string byName) 
        {
            _byName = byName;
        }

        public CSQLViewColumnFinder(CSQLJoin join) 
        {
            _join = join;
        }

        public CSQLViewColumnFinder(CSQLJoin join, string joinAttributeName) 
        {
            _join = join;
            _byName = joinAttributeName;
        }

        /// <summary>
        /// Without a join, any column whose source is an ID matches. With a join, the column must
        /// also belong to that join.
        /// </summary>
        public bool FindID(CSQLViewColumn vcol)
        {
            if (_join == null)
                return vcol.IsID;
            else
                return vcol.Join == _join && vcol.IsID;
        }

        public bool Find(CSQLViewColumn vcol)
        {
            if (_join == null)
                return vcol.Name.CompareTo(_byName) == 0;
            else
                return vcol.Join == _join && vcol.JoinedAttributeName == _byName;
        }

        /// <summary>
        /// Like Find, but ignoring case. For example, "Code" matches "code". With a join, a source
        /// name and a search name that are both null also count as a match.
        /// </summary>
        public bool FindNoCase(CSQLViewColumn vcol)
        {
            if (_join == null)
                return vcol.Name.ToLower().CompareTo(_byName.ToLower()) == 0;
            else
                return vcol.Join == _join && ((vcol.JoinedAttributeName == null && _byName == null) || vcol.JoinedAttributeName.ToLower() == _byName.ToLower());
        }
    }

    /// <summary>
    /// Criteria left null are ignored; with every criterion null, the first table matches.
    /// </summary>
    public class CSQLTableFinder
    {
        /// <summary>
        /// Each criterion stays null unless a constructor sets it. Find compares the criteria that
        /// are set case-sensitively and requires all of them to match.
        /// </summary>
        private string _name;
        private string _type;
        private string _state;

        public bool Find(CSQLTable cmp)
        {
            bool res = true;

            if (_name != null)
                res = res && cmp.Name.CompareTo(_name) == 0;

            if (_type != null)
                res = res && cmp.Type.CompareTo(_type) == 0;

            if (_state != null)
                res = res && cmp.State.CompareTo(_state) == 0;

            return res;
        }

        protected CSQLTableFinder() { }

        public CSQLTableFinder(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Pass null for any criterion to ignore it; for example, (null, type, name) matches on
        /// type and name whatever the state.
        /// </summary>
        public CSQLTableFinder(string state, string type, string name)
        {
            _state = state;
            _type = type;
            _name = name;
        }
    }
}
