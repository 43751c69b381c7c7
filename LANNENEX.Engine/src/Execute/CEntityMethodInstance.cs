/*
 * Binds an entity method from the model to its entity and to argument slots, and resolves names
 * used in expressions against them. The constructor finds the entity in the model snapshot and
 * throws if it is absent. It then builds one CParameterInstance for each input argument and each
 * return value. GetDataSource sends one-part paths to the entity, two-part paths starting with
 * '@in' or '@out' to those slots by case-insensitive name, and all other two-part paths to the
 * entity.
 */
using System;
using System.Collections.Generic;
using LANNENEX.Engine;
using LANNENEX.Engine.Execute;

namespace LANNENEX.Engine.Execute
{
    public class CEntityMethodInstance : IDataContext, IDataMethod
    {
        private CModel _model;
        private CEntityMethod _method;
        private CEntity _entity;

        private List<CParameterInstance> _inArgs = new List<CParameterInstance>();
        private List<CParameterInstance> _outArgs = new List<CParameterInstance>();

        /// <summary>
        /// Exposed through Instances; nothing in this class adds to it.
        /// </summary>
        private List<String> _instances = new List<string>();

        public CModel Model
        {
            get { return _model; }
        }

        public CEntityMethod Method
        {
            get { return _method; }
        }

        public CEntity Entity
        {
            get { return _entity; }
        }

        public List<String> Instances
        {
            get { return _instances; }
        }

        public int Execute()
        {
            throw new CModelException("Execute method not implemented!");
        }

        public IDataSource GetDataSource(string[] dataSourcePath)
        {
            // A single segment names an entity attribute, so the entity resolves it.
            if (dataSourcePath.Length == 1)
            {
                return Entity.GetDataSource(dataSourcePath);
            }
            else if (dataSourcePath.Length == 2)
            {
                // Both sides are lowercased, so '@IN' matches too. An unmatched parameter name
                // falls through to return null; it is not passed on to the entity.
                if (dataSourcePath[0].ToLower().CompareTo("@in") == 0)
                {
                    foreach (CParameterInstance arg in _inArgs)
                    {
                        if (arg.Parameter.Name.ToLower().CompareTo(dataSourcePath[1].ToLower()) == 0)
                            return arg;
                    }
                }
                else if (dataSourcePath[0].ToLower().CompareTo("@out") == 0)
                {
                    foreach (CParameterInstance arg in _outArgs)
                    {
                        if (arg.Parameter.Name.ToLower().CompareTo(dataSourcePath[1].ToLower()) == 0)
                            return arg;
                    }
                }
                else
                {
                    return Entity.GetDataSource(dataSourcePath);
                }
            }

            // Reached for paths of zero or more than two segments, and for '@in' or '@out' names
            // that match no parameter.
            return null;
        }

        /// <summary>
        /// Needs _model and _method to be set first. Each CParameterInstance looks up its data type
        /// through this object's Method and throws if the type is unknown.
        /// </summary>
        protected void Init()
        {
            // initialise Input arguments
            foreach (CArgument arg in Method.Arguments)
            {
                _inArgs.Add(new CParameterInstance(_model, this, (CParameter)arg));
            }

            // initialise Outout arguments
            foreach (CReturn arg in Method.ReturnSet)
            {
                _outArgs.Add(new CParameterInstance(_model, this, (CParameter)arg));
            }
        }

        public CEntityMethodInstance(CModel model, CEntityMethod method)
        {
            _model = model;
            _method = method;

            // The entity is found by the method's entity name; without it the instance cannot
            // resolve attributes, so construction throws.
            _entity = Model.Snapshot.Entities.Find(new CModelFinder(Method.EntityName).FindEntity);
            if (_entity == null)
            {
                throw new CModelInstanceException(GetType().Name + ": Failed to instantiate method '" + Method.Name + "' entity '" + Method.EntityName + "' not found!");
            }

            // Runs last because the parameter instances read Method and Model through this object.
            Init();
        }
    }
}
