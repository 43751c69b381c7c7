/*
 * Wraps one call step inside a composed method and works out where that call's inputs and its
 * optional flow-control condition get their values. The constructor resolves the called method,
 * either on a separately named interface or on the enclosing method's own interface, and fills
 * OutArgs from the call's return set. InitArguments then fills Map and Condition from the
 * enclosing method's inputs or from sibling calls' outputs. It relies on CIFMethod building every
 * sibling call (and its own InArgs) before calling InitArguments on any of them, because it reads
 * siblings' OutArgs and the parent's InArgs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANNENEX.Engine;

namespace LANNENEX.Interface
{
    public class CIFCall
    {
        //
        // Constructor
        //

        public CIFCall(CModel model, CIFMethod method, CComposition composition, CCall call)
        {
            _model = model;
            _parent = method;
            _call = call;

            // The dataset name is the key that other calls and the static finders match against a
            // member's SourceDataset.
            _name = call.Dataset.Name;

            // A call into another interface builds its own shallow CIFInterface, so none of that
            // interface's methods are built up front and only the called one is loaded on demand
            // below.
            if (call.InterfaceName != null)
                _interface = new CIFInterface(model, model.Publish.Interfaces.Find(new CModelFinder(call.InterfaceName).FindInterface), true);
            else
                _interface = method.Parent;

            // LoadMethod throws CIFException when the named method does not exist, so construction
            // fails instead of leaving _method null.
            _method = _interface.LoadMethod(model, call.MethodName);
            // Must follow the assignment of _method, because the return set is computed from
            // Method.CMethod.
            InitReturnSet();
        }


        //
        // Properties
        //
        
        public CModel          Model      { get { return _model; } }
        public CCall           Call       { get { return _call; } }
        public CIFMethod       Parent     { get { return _parent; } }
        public string          Name       { get { return _name; } }
        public string          SafeName   { get { return CIFSafe.Safe(_name); } }
        public CIFInterface    Interface  { get { return _interface; } }
        public CIFMethod       Method     { get { return _method; } }
        /// <summary>
        /// Keyed by the called method's input argument name; arguments with no matching dataset
        /// member or no resolvable source have no entry.
        /// </summary>
        public Dictionary<string,CIFSource> Map { get { return _map; } }
        public CIFSource       Condition  { get { return _condition; } }
        public List<CIFParameter> OutArgs { get { return _outArgs; } }



        //
        // Overridables
        //

        public override string ToString()
        {
            return Name;
        }

        
        //
        // Static functions
        //

        public static CIFParameter FindSourceArgument(List<CIFCall> calls, CMember member)
        {
            // Returns the first input parameter named SourceMember on any call whose name equals
            // SourceDataset; if a same-named call lacks it, the search continues with later calls,
            // and null comes back when nothing matches.
            foreach (CIFCall call in calls)
                if (call.Name.CompareTo(member.SourceDataset) == 0)
                    foreach (CIFParameter param in call.Method.InArgs)
                        if (param.Name.CompareTo(member.SourceMember) == 0)
                            return param;

            return null;
        }

        /// <summary>
        /// Same search as FindSourceArgument, but over each call's return-set parameters instead of
        /// the called method's inputs.
        /// </summary>
        public static CIFParameter FindSourceReturn(List<CIFCall> calls, CMember member)
        {
            foreach (CIFCall call in calls)
                if (call.Name.CompareTo(member.SourceDataset) == 0)
                    foreach (CIFParameter param in call.OutArgs)
                        if (param.Name.CompareTo(member.SourceMember) == 0)
                            return param;

            return null;
        }

        public bool           ReturnsArray() { return _call.ReturnsArray(_model, _method.CMethod); }

        /// <summary>
        /// Call only once per instance: a second run would Add the same keys again and
        /// Dictionary.Add throws on a duplicate key.
        /// </summary>
        public void    InitArguments()
        {
            foreach (CIFParameter dataMember in _method.InArgs)
            {
                // Only arguments that the call's dataset names as a member get a source; the rest
                // stay out of Map.
                CMember member = FindMember(dataMember.Name);
                if (member != null)
                {
                    // The dataset name "In" stands for the enclosing method's own inputs, which
                    // are matched by the parameter's AttributeName rather than by Name.
                    if (member.SourceDataset.CompareTo("In") == 0)
                    {   // argument is an input
                        foreach (CIFParameter arg in _parent.InArgs)
                            if (arg.Parameter.AttributeName.CompareTo(member.SourceMember) == 0)
                            {
                                _map.Add(dataMember.Name,new CIFSource(null, arg));
                                break;
                            }
                    }
                    else
                    {   // argument is an output from a call
                        // Any other dataset name refers to a sibling call, whose return-set
                        // parameters are matched by Name.
                        CIFCall call = FindSourceCall(member.SourceDataset);
                        foreach (CIFParameter arg in call.OutArgs)
                            if (arg.Name.CompareTo(member.SourceMember) == 0)
                            {
                                _map.Add(dataMember.Name, new CIFSource(call, arg));
                                break;
                            }
                    }
                }
            }


            // update condition

            if (_call.FlowControl.Type != EFlowControl.None)
            {
                // Without flow control the condition stays null.
                if (_call.FlowControl.SourceDataset.CompareTo("In") == 0)
                {   // source is an input
                    // List.Find yields null when no input matches, so the source may wrap a null
                    // parameter.
                    _condition = new CIFSource(null, _parent.InArgs.Find(p => p.Parameter.AttributeName.CompareTo(_call.FlowControl.SourceMember) == 0));
                }
                else
                {   // source is an output of another call
                    CIFCall call = FindSourceCall(_call.FlowControl.SourceDataset);
                    _condition = new CIFSource(call, call.OutArgs.Find(p => p.Name.CompareTo(_call.FlowControl.SourceMember) == 0));
                }
            }
        }



        //
        // Implementation
        //

        private CModel     _model;

        private CCall      _call;
        private CIFMethod  _parent;
        private string     _name = String.Empty;
        private CIFInterface _interface;
        private CIFMethod  _method;
        private Dictionary<string, CIFSource> _map = new Dictionary<string, CIFSource>();
        private CIFSource  _condition;     // may be null
        private List<CIFParameter> _outArgs = new List<CIFParameter>();

        /// <summary>
        /// Builds one parameter per return of this call, wrapped against the called method rather
        /// than the enclosing one.
        /// </summary>
        protected void    InitReturnSet()
        {
            foreach (CReturn ret in _call.ReturnSet(Method.CMethod))
                OutArgs.Add(new CIFParameter(Model, Method, ret));
        }

        /// <summary>
        /// Searches every call of the enclosing method, this one included, by dataset name; returns
        /// null when no call has that name.
        /// </summary>
        protected CIFCall FindSourceCall(string sourceCallName)
        {
            foreach (CIFCall call in _parent.Calls)
                if (call.Name.CompareTo(sourceCallName) == 0)
                    return call;

            return null;
        }

        /// <summary>
        /// Linear search of the call's dataset members by exact name; null when absent.
        /// </summary>
        protected CMember FindMember(string name)
        {
            foreach (CMember member in _call.Dataset.Members)
                if (member.Name.CompareTo(name) == 0)
                    return member;

            return null;
        }

    } //end: CIFCall





    /// <summary>
    /// Thrown throughout this namespace when the model has missing or inconsistent methods,
    /// entities, views or tags.
    /// </summary>
    public class CIFException : Exception
    {
        public CIFException()
        {
        }

        public CIFException(string message)
            : base(message)
        {
        }
    } //end: CIFException
}
