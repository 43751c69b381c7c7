/*
 * Wraps one model method for code generation. The constructor copies the common fields and then
 * dispatches on the method's exact runtime type to an Init overload for entity, view, relation,
 * custom or composed methods. Each overload checks that the model objects it refers to exist and
 * sets the kind, operation, SQL table or view, filter and order text, then builds the input and
 * output parameter lists. Composed methods also build their CIFCall steps and wire them together.
 * GetReplacedValue parses tag expressions and passes their tokens to ReplaceTextTags, which
 * rewrites ids, column names, @in/@out arguments and owner references into SQL names, and records
 * each bound input in Bind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANNENEX.Engine;
using LANNENEX.SQL;

namespace LANNENEX.Interface
{
    public class CIFMethod
    {
        private CIFMethod() { }

        public CIFMethod(CModel model, CIFInterface parent, CMethod method)
        {
            // Common fields must be set before dispatch, because every Init overload reads _model
            // and some call back into the parent interface.
            _cmethod = method;
            _model = model;
            _parent = parent;
            _name = method.Name;
            _safeName = CIFSafe.Safe(_name);
            _description = (method.Description == null ? String.Empty : method.Description);
            _extendedQuery = method.ExtendedQuery;
            _isPrivate = method.IsPrivate;

            // Exact type comparison: an instance of a subclass of any of these types falls through
            // to the unknown-type exception.
            if (method.GetType() == typeof(CEntityMethod))
            {
                Init((CEntityMethod)method);
            }
            else if (method.GetType() == typeof(CViewMethod))
            {
                Init((CViewMethod)method);
            }
            else if (method.GetType() == typeof(CRelationMethod))
            {
                Init((CRelationMethod)method);
            }
            else if (method.GetType() == typeof(CCustomMethod))
            {
                Init((CCustomMethod)method);
            }
            else if (method.GetType() == typeof(CComposedMethod))
            {
                Init((CComposedMethod)method);
            }
            else
            {
                throw new CIFException(GetType().Name + ": method '" + method.Name + "' has unknown method type '" + method.GetType().Name + "'!");		
            }
        }

        public void Init(CEntityMethod method)
        {
            CEntity       entity;

            _entityMethod = method;

            // Entities are looked up in the model's Snapshot, while views further down come from
            // Publish.
            entity = _model.Snapshot.Entities.Find(new CModelFinder(method.EntityName).FindEntity);

            if (entity == null)
                throw new CIFException(GetType().Name + ": method '" + method.Name + "' is based on missing entity '" + method.EntityName + "'. Remove this method from the interface before generating code!");		

            _type = EIFMethodType.Entity;
            _op = method.Operation;
            _table = new CSQLTable(false, null, _model, method.EntityName);

            // Filter and order text apply only to list operations; for other operations they stay
            // null.
            if (_op == EOperation.opList)
            {
                _filterBy = method.FilterBy;
                _orderBy = method.OrderBy;
            }

            BuildParameterLists(method);
        }

        public void Init(CViewMethod method)
        {
            CView           view;

            // View methods are always list operations, so their filter and order text is always
            // taken.
            _viewMethod = method;

            view = _model.Publish.Views.Find(new CModelFinder(method.ViewName).FindView);

            if (view == null)
                throw new CIFException(GetType().Name + ": method '" + method.Name + "' is based on missing view '" + method.ViewName + "'. Remove this method from the interface before generating code!");		


            _type = EIFMethodType.View;
            _op = EOperation.opList;
            _view = new CSQLView(null, _model, _model.Publish.Views.Find(new CModelFinder(method.ViewName).FindView));
            _filterBy = method.FilterBy;
            _orderBy = method.OrderBy;

            BuildParameterLists(method);
        }

        public void Init(CRelationMethod method)
        {
            CRelation       relation;

            relation = _model.Snapshot.Relations.Find(new CModelFinder(method.RelationName).FindRelation);

            if (relation == null)
                throw new CIFException(GetType().Name + ": method '" + method.Name + "' is based on missing relation '" + method.RelationName + "'. Remove this method from the interface before generating code!");		

            // A relation that exists but cannot be represented as a table is also rejected with
            // CIFException.
            if (!CSQLForeignKey.RelationImplementsTable(relation))
                throw new CIFException(GetType().Name + ": method '" + method.Name + "' cannot implement relation '" + method.RelationName + "'. Remove this method from the interface before generating code!");		


            _type = EIFMethodType.Relation;
            _op = method.Operation;
            _table = new CSQLTable(false, null, _model, _model.Snapshot.Relations.Find(new CModelFinder(method.RelationName).FindRelation));
            
            if (_op == EOperation.opList)
            {
                _filterBy = method.FilterBy;
                _orderBy = method.OrderBy;
            }

            BuildParameterLists(method);
        }

        /// <summary>
        /// Custom methods get no SQL table or view, and their operation stays opUnknown.
        /// </summary>
        public void Init(CCustomMethod method)
        {
            _customMethod = method;

            _type = EIFMethodType.Custom;
            _include = method.Include;
            _class = method.Class;

            BuildParameterLists(method);
        }



        public void Init(CComposedMethod method)
        {
            // Must be set first, because the Composition property used on the next lines reads it.
            _composedMethod = method;

            _type = EIFMethodType.Composed;
            foreach (CCall call in Composition.Calls)
                _calls.Add(new CIFCall(_model, this, method.Composition, call));

            // The order here matters: all calls must exist and this method's InArgs must be filled
            // before InitArguments runs, since each call resolves its sources from sibling calls'
            // OutArgs and from this method's inputs.
            BuildParameterLists(method);

            foreach (CIFCall call in Calls)
                call.InitArguments();
        }



        
        //
        // Properties
        //

        public CModel        Model { get { return _model; } }
        public CMethod       CMethod { get { return _cmethod; } }
        public CIFInterface  Parent { get { return _parent; } }
        public EIFMethodType Type { get { return _type; } }
        public string        Name { get { return _name; } }
        public string        SafeName { get { return _safeName; } }
        public string        Description { get { return _description; } }
        public EOperation    Operation { get { return _op; } }
        public CSQLTable     Table { get { return _table; } }
        public CSQLView      View { get { return _view; } }
        public string        FilterBy { get { return _filterBy; } }
        public string        OrderBy { get { return _orderBy; } }
        public bool          ExtendedQuery { get { return _extendedQuery; } }
        public string        Include { get { return _include; } }
        public string        Class { get { return _class; } }
        /// <summary>
        /// Null for every kind except composed methods; RunAsTransaction is likewise false for
        /// them.
        /// </summary>
        public CComposition  Composition { get { return (_composedMethod==null?null:_composedMethod.Composition); } }
        public bool          RunAsTransaction { get { return (_composedMethod == null ? false : _composedMethod.RunAsTransaction); } }
        public bool          IsPrivate { get { return _isPrivate; } }  
        public List<CIFCall> Calls { get { return _calls; } }
        public List<CIFParameter> InArgs { get { return _inArgs; } }
        public List<CIFParameter> OutArgs { get { return _outArgs; } }
        /// <summary>
        /// Input arguments that tag replacement turned into placeholders, in the order they were
        /// met; the list is not cleared between GetReplacedValue calls.
        /// </summary>
        public List<CIFParameter> Bind { get { return _bind; } }

        public CEntityMethod EntityMethod { get { return _entityMethod; } }
        public CViewMethod   ViewMethod { get { return _viewMethod; } }
        

        //
        // Overrides
        //

        public override string ToString()
        {
            return Name;
        }


        //
        // Methods
        //

        public bool          RequiresConnection()
        {
            // Only two cases need no connection: a composed method that is not run as a
            // transaction, and a custom method flagged NoDatabase. For example, a composed method
            // with RunAsTransaction false returns false here even if its calls query the database.
            if ((  this.Type == EIFMethodType.Composed && this.RunAsTransaction == false) 
             || (  this.Type == EIFMethodType.Custom && _customMethod != null && _customMethod.NoDatabase == true)
             )
                return false;
            else
                return true;
        }

        /// <summary>
        /// Unlike RequiresConnection, a composed method is checked through its calls recursively:
        /// it needs a connection if any callee does. So a non-transactional composition of
        /// NoDatabase custom methods yields false, while one call to an entity method yields true.
        /// </summary>
        public bool          RequiresConnectionEx()
        {
            if (this.Type == EIFMethodType.Composed)
            {
                foreach(CIFCall call in this.Calls)
                    if (call.Method != null && call.Method.RequiresConnectionEx())
                        return true;
            }

            return this.RequiresConnection();
        }

        public bool          ReturnsArray()
        {
            // Every list operation returns an array, which covers all view methods and list-type
            // entity or relation methods; custom and composed methods ask the model, and the rest
            // return false.
            if (_op == EOperation.opList)
                return true;
            else if (_customMethod != null)
                return _customMethod.ReturnsArray(this._model);
            else if (_composedMethod != null)
                return _composedMethod.ReturnsArray(this._model);
            else
                return false;
        }

        public bool          ContainsArray()
        {
            if (_composedMethod != null)
                return _composedMethod.ContainsArrayCall(this._model);
            else
                return false;
        }

        /// <summary>
        /// The type name is derived from the safe method name by the model's naming rules.
        /// </summary>
        public string        ReturnValueTypeName()
        {
            return this.Model.Naming.MethodNaming.MethodReturnValue(this.SafeName);
        }


        //
        // Implementation
        //

        private CModel       _model;

        private CMethod      _cmethod;
        private CIFInterface _parent;
        private CEntityMethod _entityMethod;
        private CViewMethod  _viewMethod;
        private CCustomMethod _customMethod;
        private CComposedMethod _composedMethod;

        private EIFMethodType _type = EIFMethodType.Undefined;
        private string       _name = String.Empty;
        private string       _safeName = String.Empty;
        private string       _description = String.Empty;
        private EOperation   _op = EOperation.opUnknown;
        private CSQLTable    _table;
        private CSQLView     _view;
        private string       _filterBy;
        private string       _orderBy;
        private bool         _extendedQuery;
        private string       _include;
        private string       _class;
        private bool         _isPrivate;
        private List<CIFCall> _calls = new List<CIFCall>();
        private List<CIFParameter> _inArgs = new List<CIFParameter>();
        private List<CIFParameter> _outArgs = new List<CIFParameter>();
        private List<CIFParameter> _bind = new List<CIFParameter>();

        /// <summary>
        /// Appends one parameter per model argument to InArgs and one per return to OutArgs; every
        /// Init overload calls it exactly once.
        /// </summary>
        protected    void    BuildParameterLists(CMethod method)
        {
            foreach(CArgument arg in method.Arguments)
                _inArgs.Add(new CIFParameter(_model, this, arg));
            foreach(CReturn ret in method.ReturnSet)
                _outArgs.Add(new CIFParameter(_model, this, ret));
        }

        ParmeterInserter _parameterInserter = null;

        /// <summary>
        /// Rewrites one parsed token in place, and the first matching branch wins. An attribute
        /// name is tried as a view column when a view is set and as a table column only when there
        /// is no view. Tokens that match nothing are left unchanged.
        /// </summary>
        private void ReplaceTextTags(LANNENEX.Engine.Parser.CParserToken token)
        {
            // Plain "@id" in any letter case becomes the view's ID column or the table's ID
            // column.
            if (token.Type == LANNENEX.Engine.Parser.EParserToken.AttributeName && token.Token.ToLower().CompareTo("@id") == 0)
            {   // *** @id ***
                if (_view != null)
                {
                    token.Token = _view.GetID().Name;
                    return;
                }
                else if (_table != null)
                {
                    token.Token = (_table.Columns.Find(new CSQLColumnFinder(string.Empty).FindID)).MakeName();
                    return;
                }
            }
            else if (token.Type == LANNENEX.Engine.Parser.EParserToken.AttributeName && _view != null)
            {   // *** @named view column ***
                CSQLViewColumn viewColumn;
                viewColumn = (_view.Columns.Find(new CSQLViewColumnFinder(token.Token).FindNoCase));
                if (viewColumn != null)
                {
                    token.Token = viewColumn.Name;
                    return;
                }
            }
            else if (token.Type == LANNENEX.Engine.Parser.EParserToken.AttributeName && _table != null)
            {   // *** @named table column ***
                CSQLColumn tableColumn;
                tableColumn = (_table.Columns.Find(new CSQLColumnFinder(token.Token).FindNoCase));
                if (tableColumn != null)
                {
                    token.Token = (_table.Columns.Find(new CSQLColumnFinder(token.Token).FindNoCase)).MakeName();
                    return;
                }
            }
            else if (token.Type == LANNENEX.Engine.Parser.EParserToken.CompositeName && token.Exits[0].Token.ToLower().CompareTo("@in") == 0)
            {   // *** @in-argument ***
                // A composite such as "@in.Customer" looks up the input argument named by the
                // second part, records it in Bind and turns the token into a placeholder constant.
                CIFParameter sourceMember = _inArgs.Find(new CIFParameterFinder(token.Exits[1].Token).Find);
                if (sourceMember != null)
                {
                    _bind.Add(sourceMember);
                    token.Type = LANNENEX.Engine.Parser.EParserToken.Constant;
                    token.Token = (_parameterInserter != null) ? _parameterInserter() : "?";
                    return;
                }
            }
            else if (token.Type == LANNENEX.Engine.Parser.EParserToken.CompositeName && token.Exits[0].Token.ToLower().CompareTo("@out") == 0)
            {   // *** @out-argument ***
                // A composite "@out.X" becomes the column behind output parameter X: its view
                // column for views, or its table column for tables.
                CIFParameter sourceMember = _outArgs.Find(new CIFParameterFinder(token.Exits[1].Token).Find);
                if (sourceMember != null)
                {
                    if (_view != null)
                    {
                        token.Type = LANNENEX.Engine.Parser.EParserToken.AttributeName;
                        token.Token = sourceMember.ViewColumn.Name;
                        return;
                    }
                    else if (_table != null)
                    {
                        token.Type = LANNENEX.Engine.Parser.EParserToken.AttributeName;
                        token.Token = sourceMember.Column.MakeName();
                        return;
                    }
                }
            }
            else if (token.Type == LANNENEX.Engine.Parser.EParserToken.CompositeName && token.Exits[1].Token.ToLower().CompareTo("@id") == 0)
            {   // *** relation object id ***
                if (_view != null)
                {
                    CSQLViewColumn idColumn = _view.Columns.Find(new CSQLViewColumnFinder(token.Exits[0].Token + "ID").FindNoCase);
                    if (idColumn != null)
                    {
                        token.Type = LANNENEX.Engine.Parser.EParserToken.AttributeName;
                        token.Token = idColumn.Name;
                        return;
                    }
                }
                else if (_table != null)
                {
                    CSQLColumn idColumn = _table.Columns.Find(new CSQLColumnFinder(token.Exits[0].Token).FindParentNoCase);
                    if (idColumn == null)
                        idColumn = _table.Columns.Find(new CSQLColumnFinder(token.Exits[0].Token).FindFKNoCase);
                    if (idColumn != null)
                    {
                        token.Type = LANNENEX.Engine.Parser.EParserToken.AttributeName;
                        token.Token = idColumn.MakeName();
                        return;
                    }
                }
            }
            else if (token.Type == LANNENEX.Engine.Parser.EParserToken.CompositeName)
            {   // full (dotted) token: it must be the owner reference
                if (_view != null)
                {
                    if (token.Exits[0].Token.ToLower().CompareTo(_view.Name.ToLower()) == 0)
                    {   // actual owner reference         
                        token.Exits[0].Token = _view.MakeName();
                        return;
                    }
                }
                else if (_table != null)
                {
                    if (token.Exits[0].Token.ToLower().CompareTo(_table.Name.ToLower()) == 0)
                    {   // actual owner reference
                        token.Exits[0].Token = _table.MakeName();
                        CSQLColumn column = _table.Columns.Find(new CSQLColumnFinder(token.Exits[1].Token).FindNoCase);
                        if (column != null)
                            token.Exits[1].Token = column.MakeName();
                        return;
                    }
                }
            }
        }




        /// <summary>
        /// The previous inserter is restored afterwards, so the callback applies only to this
        /// replacement.
        /// </summary>
        public string GetReplacedValue(string unreplacedValue, bool isOrderBy, ParmeterInserter paramInsertCallback)
        {
            ParmeterInserter oldParameterInserter = _parameterInserter;
            _parameterInserter = paramInsertCallback;
            
            string result = GetReplacedValue(unreplacedValue, isOrderBy);

            _parameterInserter = oldParameterInserter;
            return result;
        }


        /// <summary>
        /// Uses the entity method as parse context, or the view method when there is none. Any
        /// failure while parsing, replacing or refactoring is rethrown as a CIFException naming the
        /// text and the method, and the original exception is not kept.
        /// </summary>
        public string GetReplacedValue(string unreplacedValue, bool isOrderBy)
        {
            try
            {
                IDataContext dc = (IDataContext)(_entityMethod==null ? (IDataContext)_viewMethod : (IDataContext)_entityMethod);

                // build the object tree and replace the tags
                LANNENEX.Engine.Execute.CBuild cbuild = new LANNENEX.Engine.Execute.CBuild(dc, unreplacedValue, true);
                // Each token of the parsed tree is handed to ReplaceTextTags, which edits it in
                // place before the tree is turned back into text.
                cbuild.TraverseNames(new LANNENEX.Engine.Parser.TraverseTreeDelegate(ReplaceTextTags));
                
                // create LANNENEX SQL dialect
                LANNENEX.Engine.Parser.CLEX refactorer = new LANNENEX.Engine.Parser.CLEX();
                return refactorer.Refactor(cbuild.Refactor());

            }
            catch
            {
                throw new CIFException(GetType().Name + ": error in tag '" + unreplacedValue + "' in method '" + this.Name + "'!");		
            }
        }

    } //end: CIFMethod
}
