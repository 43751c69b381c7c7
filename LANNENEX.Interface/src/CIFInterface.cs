/*
 * Wraps a model interface for code generation, holding its methods as CIFMethod objects and the
 * distinct include names of its custom methods. A full build wraps every method in dependency
 * order when constructed. A shallow build wraps none, and LoadMethod then builds and caches single
 * methods by name on demand. Both paths add an include name only for custom methods with a
 * non-empty include, and never add the same one twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANNENEX.Engine;

namespace LANNENEX.Interface
{
    public class CIFInterface
    {
        private CIFInterface() { }

        /// <summary>
        /// Defaults to a full build of every method.
        /// </summary>
        public CIFInterface(CModel model, CInterface modelInterface)
        {
            Init(model, modelInterface, false);
        }

        public CIFInterface(CModel model, CInterface modelInterface, bool bShallow)
        {
            Init(model, modelInterface, bShallow);
        }

        /// <summary>
        /// Returns the cached wrapper if one exists; otherwise builds it with the model stored by
        /// Init, caches it and records its include, and throws CIFException when the interface has
        /// no such method.
        /// </summary>
        public CIFMethod    LoadMethod(CModel model, string methodName)
        {
            CMethod method;

            foreach (CIFMethod m in _methods)
                if (m.Name == methodName)
                    return m;

            method = _interface.Methods.Find(new CModelFinder(methodName).FindMethod);
            if (method != null)
            {
                CIFMethod ifMethod;
                ifMethod = new CIFMethod(_model, this, method);
                _methods.Add(ifMethod);

                // Same include rule as in Init, so a lazily loaded custom method contributes its
                // include as well.
                if (ifMethod.Type == EIFMethodType.Custom && ifMethod.Include != null && ifMethod.Include != String.Empty)
                    if (!Includes.Contains(ifMethod.Include))
                        Includes.Add(ifMethod.Include);

                return ifMethod;
            }

            throw new CIFException(GetType().Name + ": method '" + methodName + "' not found in interface '" + _name + "'!");		
        }


        //
        // Overrides
        //

        public override string ToString()
        {
            return Name;
        }

        public void Init(CModel model, CInterface modelInterface, bool bShallow)
        {
            _model = model;
            _name = modelInterface.Name;
            _safeName = CIFSafe.Safe(_name);
            _interface = modelInterface;
            if (!bShallow)
            {
                // Sorting a copy leaves the model's own method list in its order; dependency order
                // lets a composed method's calls into this same interface find their callee
                // already in _methods through LoadMethod rather than building a second wrapper.
                foreach (CMethod method in CMethodSorter.SortByDependency(new List<CMethod>(modelInterface.Methods)))
                    _methods.Add(new CIFMethod(_model, this, method));

                foreach (CIFMethod ifMethod in Methods)
                    if (ifMethod.Type == EIFMethodType.Custom && ifMethod.Include != null && ifMethod.Include != String.Empty)
                        if (!Includes.Contains(ifMethod.Include))
                            Includes.Add(ifMethod.Include);
            }
        }

        //
        // Properties
        //

        public CModel          Model { get { return _model; } }
        public string          Name { get { return _name; } }
        public string          SafeName { get { return _safeName; } }
        public CInterface      Interface { get { return _interface; } }
        public List<CIFMethod> Methods { get { return _methods; } }
        public List<string>    Includes { get { return _includes; } }

        //
        // Implementation
        //

        private CModel          _model;
        private string          _name = String.Empty;
        private string          _safeName = String.Empty;
        private CInterface      _interface;
        private List<CIFMethod> _methods = new List<CIFMethod>();
        private List<string>    _includes = new List<string>();
    } //end: CIFInterface
}
