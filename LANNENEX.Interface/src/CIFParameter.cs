/*
 * Binds one argument or return value of an interface method to whatever supplies it: a column of
 * the method's table, a column of its view, or a parameter of a call inside a composed method.
 * From that binding it derives the data type, nullability, ID and uniqueness, in that order of
 * precedence. The finder class supplies name predicates for List.Find, CIFSafe wraps name
 * sanitizing, and CIFSource pairs a call with one of its parameters.
 */
using System;
using LANNENEX.Engine;
using LANNENEX.SQL;

namespace LANNENEX.Interface
{
	#region CIFParameter
	public class CIFParameter
	{
	    private CModel _model;
		private string _name = string.Empty;
	    private string _safeName = string.Empty;
		private CIFMethod _parent;
		private CSQLColumn _column;
		private CSQLViewColumn _viewColumn;
		private CIFParameter _subParameter;
		private EDataType? _dataType = null;
		private CParameter _parameter;

        /// <summary>
        /// Used by IsNullable only when the parameter is bound to nothing; the constructors set it
        /// from MustExist.
        /// </summary>
        public bool _defaultToNullable;

	    public CModel Model
	    {
	        get { return _model; }
	    }

	    public string Name
		{
			get { return _name; }
		}
		
        public string SafeName
        {
            get { return _safeName; }
        }

		public CIFMethod Parent
		{
			get { return _parent; }
		}

		public CSQLColumn Column
		{
			get { return _column; }
		}

		public CSQLViewColumn ViewColumn
		{
			get { return _viewColumn; }
		}

		public CIFParameter SubParameter
		{
			get { return _subParameter; }
		}

		public EDataType? DataType
		{
			get { return _dataType; }
		}
		
		public CParameter Parameter
		{
			get { return _parameter; }
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Precedence: table column, then view column, then the sub-parameter (recursively), then
		/// _defaultToNullable.
		/// </summary>
		public bool IsNullable
        {
            get 
            {
                if(_column != null)
                {
                    return _column.Nullable;
                }
                else if(_viewColumn != null)
                {
                    return _viewColumn.Nullable;
                }
                else if(_subParameter != null)
                {
                    return _subParameter.IsNullable;
                }
                
                return _defaultToNullable;
            }
        }
        
        public bool IsID
        {
            get 
            {
                if(_column != null)
                {
                    return _column.IsID;
                }
                else if(_viewColumn != null)
                {
                    // A view column counts as the ID when it joins the ID column of the view's
                    // from-table.
                    return _viewColumn.View.FromTable.GetID() == _viewColumn.JoinedTableColumn;
                }
                else if(_subParameter != null)
                {
                    return _subParameter.IsID;
                }
                
                return false;
            }
        }
        
        public bool IsUnique
        {
            get 
            {
                if(IsID)
                {
                    return true;
                }
                else if(_column != null && _column.Unqiue)
                {
                    return true;
                }
                
                return false;
            }
        }
		
		protected CIFParameter()
		{
		}
		
		public CIFParameter(CModel model, CIFMethod parent, CArgument arg)
		{
		    _model = model;
			_parent = parent;
			_name = arg.Name;
		    _safeName = CIFSafe.Safe(_name);
			// An ID argument is always typed dtID. Otherwise DataType may be null, and Init then
			// infers the type from the bound column. So Init must run after this assignment.
			_dataType = arg.IsID ? (EDataType?)EDataType.dtID : arg.DataType;
            // For example, MustExist = false gives nullable true. When MustExist has no value, the
            // field keeps its initial false.
            _defaultToNullable = arg.MustExist.HasValue ? !arg.MustExist.Value : _defaultToNullable;
            Init(arg);
		}
		
		public CIFParameter(CModel model, CIFMethod parent, CReturn ret)
		{
            _model = model;
            _parent = parent;
			_name = ret.Name;
            _safeName = CIFSafe.Safe(_name);
			_dataType = ret.IsID ? (EDataType?)EDataType.dtID : ret.DataType;
            _defaultToNullable = ret.MustExist.HasValue ? !ret.MustExist.Value : _defaultToNullable;
            Init(ret);
		}
		
		/// <summary>
		/// Binding depends on the parent: a table takes priority over a view, and a view over a
		/// composition. If none matches, the parameter stays unbound.
		/// </summary>
		protected void Init(CParameter param)
		{
			_parameter = param;
			
			if(_parent.Table != null)
			{
				if(param.AttributeName != null)
				{
					_column = _parent.Table.Columns.Find((new CSQLColumnFinder(param.AttributeName)).Find);
				}
				else if(param.IsID)
				{
                    // A relation ID binds to the foreign key named by NodeName. A specialization
                    // ID binds to the column that points to the super entity. Any other ID binds
                    // to the table's own ID column.
                    if(param.RelationName != null && param.NodeName != null)
                    {
                        _column = _parent.Table.Columns.Find((new CSQLColumnFinder(param.NodeName)).FindFK);
                    }
                    else if(param.SpecializationName != null)
                    {
                        _column = _parent.Table.Columns.Find((new CSQLColumnFinder(_model.Snapshot.Specializations.Find((new CModelFinder(param.SpecializationName)).FindSpecialization).SuperEntity)).FindParent);
                    }
                    else
                    {
						_column = _parent.Table.Columns.Find((new CSQLColumnFinder()).FindID);
                    }
				}
			}
			else if(_parent.View != null)
			{
				if(param.AttributeName != null || param.IsID)
				{
					// View columns are looked up by attribute name, and an ID parameter without
					// one is looked up under "ID".
					_viewColumn = _parent.View.Columns.Find((new CSQLViewColumnFinder(param.AttributeName ?? "ID")).Find);
				}
			}
			else if(_parent.Composition != null)
			{
				// An exact type check, so a subclass of CArgument or CReturn binds no
				// sub-parameter.
				if(param.GetType() == typeof(CArgument))
				{
				    _subParameter = CIFCall.FindSourceArgument(_parent.Calls, _parent.Composition.FindMember(_model, param));
				}
				else if(param.GetType() == typeof(CReturn))
				{
				    _subParameter = CIFCall.FindSourceReturn(_parent.Calls, _parent.Composition.FindMember(_model, param));
				}
			}
			
			// Only fills a missing type: a declared type or the forced dtID from the constructor
			// wins over the column's type.
			if(!_dataType.HasValue)
			{
				if(_column != null)
				{
					_dataType = StringToDataType(_column.DataType);
				}
				else if(_viewColumn != null)
				{
					_dataType = StringToDataType(_viewColumn.DataType);
				}
				else if(_subParameter != null)
				{
					_dataType = _subParameter.DataType;
				}
			}
		}

		/// <summary>
		/// Case-insensitive through ToLower. For example, "NVARCHAR" gives dtString, while an
		/// unlisted name such as "varchar" gives null. "long" and "bigint" give dtInt, and
		/// TranslateToVariableInfo then picks the CLR width.
		/// </summary>
		protected EDataType? StringToDataType(string strDT)
		{
			EDataType? dt = null;
			
			switch(strDT.ToLower())
			{
				case "long":
				case "int":
				case "bigint":
				case "integer":
					dt = EDataType.dtInt;
					break;
					
				case "decimal":
					dt = EDataType.dtDecimal;
					break;
					
				case "float":
					dt = EDataType.dtFloat;
					break;
					
				case "string":
				case "nvarchar":
					dt = EDataType.dtString;
					break;
					
				case "text":
				case "ntext":
					dt = EDataType.dtText;
					break;
					
				case "blob":
				case "image":
					dt = EDataType.dtBlob;
					break;
					
				case "datetime":
					dt = EDataType.dtDateTime;
					break;

				case "bool":
				case "bit":
					dt = EDataType.dtBool;
					break;
			}
			
			return dt;
		}
	}
	#endregion
	
	#region CIFParameterFinder
	/// <summary>
	/// Predicates for List&lt;CIFParameter&gt;.Find that compare names case-insensitively. A null
	/// name never matches.
	/// </summary>
	public class CIFParameterFinder
	{
		private string _name;
		
		public bool Find(CIFParameter cmp)
		{
			if(_name != null && cmp.Name.ToLower().CompareTo(_name.ToLower()) == 0)
			{
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Matches by name only among parameters bound to a view column; FindTable does the same
		/// for table columns.
		/// </summary>
		public bool FindView(CIFParameter cmp)
		{
			if(cmp.ViewColumn != null)
			{
				return Find(cmp);
			}
			
			return false;
		}
		
		public bool FindTable(CIFParameter cmp)
		{
			if(cmp.Column != null)
			{
				return Find(cmp);
			}
			
			return false;
		}
		
		/// <summary>
		/// Private, so every finder is built with a name to match.
		/// </summary>
		private CIFParameterFinder()
		{
		}
		
		public CIFParameterFinder(string name)
		{
			_name = name;
		}
	}
	#endregion
	
	#region CIFSafe
	public class CIFSafe
	{
		public static string Safe(string unsafeString)
		{
		    return CSafeName.Safe(unsafeString);
		}
	}
	#endregion
	
	#region CIFSource
	/// <summary>
	/// Pairs a call with one of its parameters. Neither can change after construction.
	/// </summary>
	public class CIFSource
	{
		private CIFCall _call;
		private CIFParameter _parameter;
		
		public CIFCall Call
		{
			get { return _call; }
		}
		
		public CIFParameter Parameter
		{
			get { return _parameter; }
		}
		
		public CIFSource(CIFCall call, CIFParameter parameter)
		{
			_call = call;
			_parameter = parameter;
		}
	}
	#endregion
}
