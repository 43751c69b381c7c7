/*
 * Resolves names used in view expressions to data sources. CViewInstanceFinder supplies
 * case-insensitive name predicates for searching attribute lists. CViewInstanceInner maps a one-
 * or two-part path to the view's from source or to a named extend-with source, then hands on the
 * last part. CViewMethodInstance binds a method to its view and builds parameter instances for its
 * arguments and return set. It resolves @in and @out paths to those parameters and passes other
 * paths to the view.
 */
using System;
using System.Collections.Generic;

namespace LANNENEX.Engine.Execute
{
	public class CViewInstanceFinder
	{
		private string _name;
		public bool FindViewAttribute(CViewInstanceAttribute cmp)
		{
			// Both names are compared lowercased, so they match regardless of case, and a null
			// entry never matches. The method shape suits a Predicate over the list element type.
			return (cmp != null ? cmp.ViewAttribute.Name.ToLower().CompareTo(_name) == 0 : false);
		}
		public bool FindExtendWithAttribute(CViewInstanceExtendWithAttribute cmp)
		{
			return (cmp != null ? cmp.Name.ToLower().CompareTo(_name) == 0 : false);
		}
		public CViewInstanceFinder(string name)
		{
			_name = name.ToLower();
		}
	}

	public class CViewInstanceInner : IDataContext
	{
		private CViewInstance _viewInstance;
		public CViewInstance ViewInstance
		{
			get { return _viewInstance; }
		}
		public IDataSource GetDataSource(string[] dataSourcePath)
		{
			CViewInstanceExtendWith covi = null;
			string[] path = new string[1];
			// A path of any length other than one or two leaves covi null, so null is returned.
			// Null is also returned when GetFrom or GetExtendWith gives null.
			if (dataSourcePath.Length == 1)
			{
				// No alias specified, thus defaults to 'from'
				covi = ViewInstance.GetFrom();
				path[0] = dataSourcePath[0];
			}
			else if (dataSourcePath.Length == 2)
			{
				// From has an alias always
				if (dataSourcePath[0].ToLower().CompareTo("@from") == 0)
				{
					covi = ViewInstance.GetFrom();
				}
				else
				{
					covi = ViewInstance.GetExtendWith(dataSourcePath[0]);
				}
				// Only the final name is passed on, as a one-part path, to the chosen source.
				path[0] = dataSourcePath[1];
			}
			if (covi == null)
				return null;
			return covi.GetDataSource(path);
		}
		public CViewInstanceInner(CViewInstance viewInstance)
		{
			_viewInstance = viewInstance;
		}
	}

	public class CViewMethodInstance : IDataContext, IDataSource, IDataMethod
	{
		private CModel _model;
		private CViewMethod _method;
		private CViewInstance _view;

		public CModel Model
		{
			get { return _model; }
		}
		public CViewMethod Method
		{
			get { return _method; }
		}
		public CViewInstance View
		{
			get { return _view; }
		}

		#region IDataMethod Members
		private List<CParameterInstance> _inArgs = new List<CParameterInstance>();
		private List<CParameterInstance> _outArgs = new List<CParameterInstance>();
		private List<string> _instances = new List<string>();
		public List<string> Instances
		{
			get { return _instances; }
		}
		#endregion

		public CViewMethodInstance(CModel model, CViewMethod method)
		{
			_model = model;
			_method = method;
			_view = new CViewInstance(model, model.Publish.Views.Find(new CModelFinder(method.ViewName).FindView));
			if (_view == null)
				throw new CModelInstanceException(GetType().Name + ": Failed to instantiate method '" + Method.Name + "', view '" + Method.ViewName + "' not found!");
			Init();
		}

		/// <summary>
		/// Arguments are created before the return set, and each parameter is given this instance.
		/// </summary>
		protected void Init()
		{
			// Create the arguments
			foreach (CArgument arg in Method.Arguments)
				_inArgs.Add(new CParameterInstance(_model, this, arg));

			// Create the return set
			foreach (CReturn ret in Method.ReturnSet)
				_outArgs.Add(new CParameterInstance(_model, this, ret));
		}

		#region Executable Members
		public int Execute()
		{
			throw new CModelException("Execute method not implemented!");
		}
		#endregion

		#region IDataContext Members
		public IDataSource GetDataSource(string[] dataSourcePath)
		{
			if (dataSourcePath.Length == 1)
			{
				return View.GetDataSource(dataSourcePath);
			}
			if (dataSourcePath.Length == 2)
			{
				// Prefixes and parameter names are matched case-insensitively. An unmatched @in or
				// @out name falls through to the final null rather than going to the view.
				if (dataSourcePath[0].ToLower().CompareTo("@in") == 0)
				{
					foreach (CParameterInstance arg in _inArgs)
						if (arg.Parameter.Name.ToLower().CompareTo(dataSourcePath[1].ToLower()) == 0)
							return arg;
				}
				else if (dataSourcePath[0].ToLower().CompareTo("@out") == 0)
				{
					foreach (CParameterInstance ret in _outArgs)
						if (ret.Parameter.Name.ToLower().CompareTo(dataSourcePath[1].ToLower()) == 0)
							return ret;
				}
				else
				{
					return View.GetDataSource(dataSourcePath);
				}
			}
			return null;
		}
		#endregion

		#region IDataSource Members
		public EDataType ValueType
		{
			get { return EDataType.dtString; }
		}
		public string ValueOf(string instanceID)
		{
			// The value of an instance is its own ID, but only for IDs listed in Instances; any
			// other ID yields null.
			if (!Instances.Contains(instanceID)) return null;
			return instanceID;
		}
		public bool AggregatedValue()
		{
			return false;
		}
		#endregion
	}
}
