/*
 * Builds a flat, type-annotated description of a CIFMethod's inputs and outputs, all in the
 * constructor. Parameters gets extra entries chosen by the method's operation (row limits,
 * extended query parts, transfer position and transaction values), then one entry per input
 * argument. Columns maps each table-bound input's column name to its parameter name. For methods
 * that return data, ResultColumns and ResultFields receive each output argument twice: keyed by
 * column and keyed by parameter name. TranslateToVariableInfo turns each model data type into a
 * CLR type, and GetSourceColumn traces a parameter back through view joins to a table column.
 */
using System;
using System.Collections.Generic;
using LANNENEX.Engine;
using LANNENEX.SQL;

namespace LANNENEX.Interface
{
    public class CIFMethod2
    {
		/// <summary>
		/// One typed value of the method, either synthetic (Parameter left null) or tied to a
		/// CIFParameter.
		/// </summary>
		public class VariableInfo
        {
			public CIFParameter Parameter;
			public string Name;
			public EDataType EDataType;
			public Type Type;
			public bool Nullable;
			public bool Array;
            
			/// <summary>
			/// Returns the table column behind the parameter: the direct column if bound, otherwise
			/// the first JoinedTableColumn found by walking the JoinedViewColumn chain, or null if
			/// the chain ends without one. Needs Parameter to be set, so entries built for
			/// synthetic values cannot use it.
			/// </summary>
			public CSQLColumn GetSourceColumn()
			{
				CSQLColumn column = Parameter.Column;
				
				if(column == null)
				{
					CSQLViewColumn viewColumn = Parameter.ViewColumn;
					while(viewColumn != null)
					{
						if(viewColumn.JoinedTableColumn != null)
						{
							column = viewColumn.JoinedTableColumn;
							break;
						}
						else if(viewColumn.JoinedViewColumn == null)
						{
							// Neither a table column nor another view column to follow, so the
							// result stays null.
							break;
						}
						
						viewColumn = viewColumn.JoinedViewColumn;
					}
				}
				
				return column;
            }
		}

        public CIFMethod Method;
		public string Name;
		public string Table;
		public bool ReturnsArray;

        /// <summary>
        /// Keyed by name; Dictionary.Add throws on a duplicate key, so an input whose safe name
        /// equals a synthetic name such as "maxRowsToReturn" stops the constructor.
        /// </summary>
        public readonly Dictionary<string, VariableInfo> Parameters = new Dictionary<string, VariableInfo>();
        
        /// <summary>
        /// Only input arguments bound to a table column appear here; view-bound and unbound inputs
        /// do not.
        /// </summary>
        public readonly Dictionary<string, string> Columns = new Dictionary<string, string>(); // <table_col, param_name>
        
        /// <summary>
        /// Keyed by the table column's MakeName() or the view column's name; each value is named
        /// with the parameter's safe name and takes its nullability from the column.
        /// </summary>
        public readonly Dictionary<string, VariableInfo> ResultColumns = new Dictionary<string, VariableInfo>();
        
        /// <summary>
        /// Keyed by the parameter's safe name; the value's Name is set to the bound column name
        /// when there is one. Left null for new, delete and set operations.
        /// </summary>
        public readonly Dictionary<string, VariableInfo> ResultFields = new Dictionary<string, VariableInfo>();
		
		public CIFMethod2(CIFMethod method)
		{
			Method = method;
			Name = method.SafeName;
			Table = method.Table == null ? null : method.Table.MakeName();
			// A list is treated as an array result, as are custom and composed methods whose
			// result is an array.
			ReturnsArray = 
			    method.Operation == EOperation.opList || 
			    ((method.Type == EIFMethodType.Custom || method.Type == EIFMethodType.Composed) && method.ReturnsArray());
			
			//setup method parameters
			if(method.Operation == EOperation.opNew || method.Operation == EOperation.opDelete || method.Operation == EOperation.opSet)
			{
				// Methods that create, delete or set return no fields. The result block below
				// skips these same three operations, so it never touches the null dictionary.
				ResultFields = null;
			}
			else if(method.Operation == EOperation.opList)
			{
				Parameters.Add("maxRowsToReturn", new VariableInfo()
					                                  {
					                                      Type = typeof (Int32),
					                                      Nullable = true
					                                  });
			    
				// Extended queries add free-form criteria, positional parameters (object array)
				// and sort order on top of the row limit.
				if(method.ExtendedQuery)
				{
					Parameters.Add("extendedCriteria", new VariableInfo() 
					                                       {
					                                           Type = typeof(string),
					                                           Nullable = true
					                                       });
					
					Parameters.Add("extendedParameters", new VariableInfo() 
					                                         {
					                                             Type = typeof(object),
					                                             Nullable = true,
					                                             Array = true
					                                         });
					
					Parameters.Add("extendedSortOrder", new VariableInfo() 
					                                        {
					                                            Type = typeof(string),
					                                            Nullable = true
					                                        });
				}
			}
			else if(method.Operation == EOperation.opUpload)
            {
				// Uploads run in chunks: a transaction id, null for the first chunk, plus a flag
				// marking the last chunk.
				Parameters.Add("transactionId", new VariableInfo()
					                                {
					                                    Type = typeof(string),
					                                    Nullable = true,
					                                });
				
				Parameters.Add("endOfTransaction", new VariableInfo()
					                                   {
					                                       Type = typeof(bool),
					                                   });
            }
		    else if(method.Operation == EOperation.opDownload)
			{
				Parameters.Add("transactionId", new VariableInfo()
					                                {
					                                    Type = typeof(string),
					                                    Nullable = true,
					                                });
				
				// Downloads read a byte window: the start offset and the maximum length, both
				// Int32.
				Parameters.Add("startReadingAt", new VariableInfo()
					                                 {
					                                     Type = typeof(Int32),
					                                 });
				
				Parameters.Add("maxBytesToRead", new VariableInfo()
					                                 {
					                                     Type = typeof(Int32),
					                                 });
			}
		    else if((method.Type == EIFMethodType.Composed || method.Type == EIFMethodType.Custom) && method.ReturnsArray())
			{
			    Parameters.Add("maxRowsToReturn", new VariableInfo()
				                                      {
				                                          Type = typeof (Int32),
				                                          Nullable = true
				                                      });
			}
			
			// Gives the synthetic entries their names from their keys. It runs before the input
			// arguments are added, and those set their own names.
			foreach(KeyValuePair<string, VariableInfo> kv in Parameters)
			{
				kv.Value.Name = kv.Key;
			}
		    
			//method arguments
			foreach(CIFParameter parm in method.InArgs)
			{
			    VariableInfo vi = TranslateToVariableInfo(
			        Method.Model,
			        parm.DataType, 
				    parm.Column == null ? parm.IsNullable : parm.Column.Nullable);
				vi.Parameter = parm;
				vi.Name = parm.SafeName;
				Parameters.Add(vi.Name, vi);
				
				if(parm.Column != null)
				{
				    Columns.Add(parm.Column.MakeName(), parm.SafeName);
				}
			}
		    
			//custom return arguments
			if(method.Operation != EOperation.opSet && 
			   method.Operation != EOperation.opNew && 
			   method.Operation != EOperation.opDelete)
			{
				if(method.Operation == EOperation.opDownload)
				{
					// Returned so the caller can pass the transaction id to the next download call
					// and know when the data is exhausted.
					ResultFields.Add("transactionId", new VariableInfo()
						                                  {
						                                      Type = typeof(string),
						                                      Nullable = true,
						                                  });
					
					ResultFields.Add("endOfTransaction", new VariableInfo()
						                                     {
						                                         Type = typeof(bool),
						                                     });
				}
				else if(method.Operation == EOperation.opUpload)
				{
					ResultFields.Add("transactionId", new VariableInfo()
						                                  {
						                                      Type = typeof(string),
						                                      Nullable = true,
						                                  });
					
					ResultFields.Add("totalBytesUploaded", new VariableInfo()
						                                       {
						                                           Type = typeof(Int32),
						                                       });
				}
				
				foreach(CIFParameter parm in method.OutArgs)
				{
				    // Only outputs bound to a table or view column get a ResultColumns entry.
				    // Every output still gets a ResultFields entry below.
				    if(parm.Column != null || parm.ViewColumn != null)
				    {
						VariableInfo vi = TranslateToVariableInfo(
					        Method.Model,
					        parm.DataType, 
						    parm.Column == null ? parm.ViewColumn.Nullable : parm.Column.Nullable);
                        vi.Parameter = parm;
			            vi.Name = parm.SafeName;
					    
						ResultColumns.Add(parm.Column == null ? parm.ViewColumn.Name : parm.Column.MakeName(), vi);
				    }
					
			        // Unlike the ResultColumns entry, nullability here comes from IsNullable,
			        // which also covers sub-parameters and the declared default.
			        VariableInfo vi2 = TranslateToVariableInfo(
			            Method.Model,
			            parm.DataType, 
                        parm.IsNullable);
			        vi2.Parameter = parm;
			        
			        if(parm.Column != null)
			        {
			            vi2.Name = parm.Column.MakeName();
			        }
			        else if(parm.ViewColumn != null)
			        {
			            vi2.Name = parm.ViewColumn.Name;
			        }
			        
					ResultFields.Add(parm.SafeName, vi2);
				}
			}
		}
		
		/// <summary>
		/// Maps a model data type to a CLR type, wrapping the result with the given nullability. A
		/// null dt becomes dtUnknown and so typeof(object).
		/// </summary>
		public static VariableInfo TranslateToVariableInfo(CModel model, EDataType? dt, bool columnNullable)
		{
			Type type;
			switch(dt ?? EDataType.dtUnknown)
			{
				case EDataType.dtBlob:
					type = typeof(byte[]);
					break;
					
				case EDataType.dtBool:
					type = typeof(bool);
					break;
					
				case EDataType.dtDateTime:
					type = typeof(DateTime);
					break;
					
				case EDataType.dtDecimal:
					type = typeof(Decimal);
					break;
					
				case EDataType.dtFloat:
					type = typeof(Double);
					break;
					
				case EDataType.dtInt:
				case EDataType.dtID:
                    // Integer width follows the model setting: an IntegerSize of 64 gives Int64,
                    // and any other value, such as 32, gives Int32.
                    type = model.ModelInfo.IntegerSize == 64 ? typeof(Int64) : typeof(Int32);
					break;
					
				case EDataType.dtString:
				case EDataType.dtText:
					type = typeof(string);
					break;
					
				default:
					type = typeof(object);
					break;
			}
			
		    return new VariableInfo()
			{
				EDataType = dt ?? EDataType.dtUnknown,
				Type = type,
				Nullable = columnNullable
			};
		}
    }
}
