/*
 * Evaluates named SQL-style functions over the string values of its argument sources. The
 * constructor picks one delegate from the function name and argument count and sets the result
 * type. ValueOf then calls whichever delegate is set, passing it the argument values for the given
 * instance, or throws when none fits. Plain functions are stateless static methods. The aggregates
 * (count, sum, max, min, avg) read their single source themselves and fold each call into running
 * state kept on the instance, so their result depends on how many times, and in which order,
 * ValueOf has been called.
 */
using System;

namespace LANNENEX.Engine.Execute
{
	/// <summary>
	/// The LANNENEX implementation of a set of pre-defined SQL Scalar Functions.
	/// </summary>
	public class CScalarFunctions : CFunctions, IDataSource
	{
		/// <summary>
		/// _funcX receives the instance ID rather than argument values. Only the aggregates set it,
		/// and ValueOf tries it before any fixed-arity delegate.
		/// </summary>
		private ScalarFunctionUnknown _funcX;
		private ScalarFunction0Arg _func0;
		private ScalarFunction1Arg _func1;
		private ScalarFunction2Arg _func2;
		private ScalarFunction3Arg _func3;
		/// <summary>
		/// Running state of the aggregates: the result so far, the number of rows folded in, and
		/// the exact sum for an integer avg. Count counts every call, while the others count only
		/// non-null values. Nothing in this class resets them.
		/// </summary>
		private string _aggregatedValue = null;
		private int _aggregatedCounter = 0;
		private long _aggregatedSum = 0;
		private bool _isAggregateFunction = false;

		public EDataType ValueType
		{
			get { return DataType; }
		}
		/// <summary>
		/// An unknown name, or a Sources count that differs from the set delegate's arity, is
		/// reported only here at evaluation, not by the constructor.
		/// </summary>
		public string ValueOf(string instanceID)
		{
			if (_funcX != null) return _funcX(instanceID);
			else if (Sources.Length == 0 && _func0 != null) return _func0();
			else if (Sources.Length == 1 && _func1 != null) return _func1(Sources[0].ValueOf(instanceID));
			else if (Sources.Length == 2 && _func2 != null) return _func2(Sources[0].ValueOf(instanceID), Sources[1].ValueOf(instanceID));
			else if (Sources.Length == 3 && _func3 != null) return _func3(Sources[0].ValueOf(instanceID), Sources[1].ValueOf(instanceID), Sources[2].ValueOf(instanceID));

			throw new CUndefinedScalarFunctionException(GetType().Name + ": No function '" + FunctionName + "' with " + Sources.Length.ToString() + " arguments is available in LANNENEX!");
		}
		/// <summary>
		/// True only for count, sum, max, min and avg.
		/// </summary>
		public bool AggregatedValue()
		{
			return _isAggregateFunction;
		}

		/// <summary>
		/// Matches FunctionName against exact lowercase spellings inside the branch for the
		/// argument count. An unmatched name leaves every delegate null and DataType and Arguments
		/// untouched here.
		/// </summary>
		public CScalarFunctions(string functionName, int arguments)
			:base(functionName, arguments)
		{
			// No argument present
			if (arguments == 0)
			{
				switch (FunctionName)
				{
					case "getdate":
						_func0 = new ScalarFunction0Arg(GetDate);
						DataType = EDataType.dtDateTime;
						Arguments = new EFunctionArgument[0];
						break;
					default: break;
				}
			}
			else if (arguments == 1)
			{
				switch (FunctionName)
				{
					case "char":
						_func1 = new ScalarFunction1Arg(Char);
						DataType = EDataType.dtString;
						Arguments = new EFunctionArgument[1];
						break;
					case "len":
						_func1 = new ScalarFunction1Arg(Len);
						DataType = EDataType.dtInt;
						Arguments = new EFunctionArgument[1];
						break;
					case "lower":
						_func1 = new ScalarFunction1Arg(Lower);
						DataType = EDataType.dtString;
						Arguments = new EFunctionArgument[1];
						break;
					case "upper":
						_func1 = new ScalarFunction1Arg(Upper);
						DataType = EDataType.dtString;
						Arguments = new EFunctionArgument[1];
						break;
					case "rtrim":
						_func1 = new ScalarFunction1Arg(RTrim);
						DataType = EDataType.dtString;
						Arguments = new EFunctionArgument[1];
						break;
					case "ltrim":
						_func1 = new ScalarFunction1Arg(LTrim);
						DataType = EDataType.dtString;
						Arguments = new EFunctionArgument[1];
						break;
					case "year":
						_func1 = new ScalarFunction1Arg(Year);
						DataType = EDataType.dtInt;
						Arguments = new EFunctionArgument[1];
						break;
					case "month":
						_func1 = new ScalarFunction1Arg(Month);
						DataType = EDataType.dtInt;
						Arguments = new EFunctionArgument[1];
						break;
					case "day":
						_func1 = new ScalarFunction1Arg(Day);
						DataType = EDataType.dtInt;
						Arguments = new EFunctionArgument[1];
						break;
					case "count":
						_funcX = new ScalarFunctionUnknown(Count);
						DataType = EDataType.dtInt;
						_isAggregateFunction = true;
						Arguments = new EFunctionArgument[1];
						break;
					case "sum":
						_funcX = new ScalarFunctionUnknown(Sum);
						// Sum, max, min and avg report dtUnknown because their arithmetic is
						// chosen at evaluation from Sources[0].ValueType.
						DataType = EDataType.dtUnknown;
						_isAggregateFunction = true;
						Arguments = new EFunctionArgument[1];
						break;
					case "max":
						_funcX = new ScalarFunctionUnknown(Max);
						DataType = EDataType.dtUnknown;
						_isAggregateFunction = true;
						Arguments = new EFunctionArgument[1];
						break;
					case "min":
						_funcX = new ScalarFunctionUnknown(Min);
						DataType = EDataType.dtUnknown;
						_isAggregateFunction = true;
						Arguments = new EFunctionArgument[1];
						break;
					case "avg":
						_funcX = new ScalarFunctionUnknown(Avg);
						DataType = EDataType.dtUnknown;
						_isAggregateFunction = true;
						Arguments = new EFunctionArgument[1];
						break;
					default: break;
				}
			}
			else if (arguments == 2)
			{
				switch (FunctionName)
				{
					case "isnull":
						_func2 = new ScalarFunction2Arg(IsNull);
						// isnull returns whichever argument it picks, so its type is not fixed
						// here.
						DataType = EDataType.dtUnknown;
						Arguments = new EFunctionArgument[2];
						break;
					case "charindex":
						_func2 = new ScalarFunction2Arg(CharIndex);
						DataType = EDataType.dtInt;
						Arguments = new EFunctionArgument[2];
						break;
					case "left":
						_func2 = new ScalarFunction2Arg(Left);
						DataType = EDataType.dtString;
						Arguments = new EFunctionArgument[2];
						break;
					case "right":
						_func2 = new ScalarFunction2Arg(Right);
						DataType = EDataType.dtString;
						Arguments = new EFunctionArgument[2];
						break;
					case "datepart":
						_func2 = new ScalarFunction2Arg(DatePart);
						DataType = EDataType.dtInt;
						// The first argument is marked Constant because it names the date part,
						// such as "dd", rather than holding a value. Arrays built with only a
						// length keep every entry at the enum's default.
						Arguments = new EFunctionArgument[2] { EFunctionArgument.Constant , EFunctionArgument.Variable };
						break;
					default: break;
				}
			}
			else if (arguments == 3)
			{
				switch (FunctionName)
				{
					case "replace":
						_func3 = new ScalarFunction3Arg(Replace);
						DataType = EDataType.dtString;
						Arguments = new EFunctionArgument[3];
						break;
					case "substring":
						_func3 = new ScalarFunction3Arg(SubString);
						DataType = EDataType.dtString;
						Arguments = new EFunctionArgument[3];
						break;
					case "dateadd":
						_func3 = new ScalarFunction3Arg(DateAdd);
						DataType = EDataType.dtDateTime;
						Arguments = new EFunctionArgument[3] { EFunctionArgument.Constant , EFunctionArgument.Variable , EFunctionArgument.Variable };
						break;
					case "datediff":
						_func3 = new ScalarFunction3Arg(DateDiff);
						DataType = EDataType.dtInt;
						Arguments = new EFunctionArgument[3] { EFunctionArgument.Constant , EFunctionArgument.Variable , EFunctionArgument.Variable };
						break;
					// CHARINDEX has an optional third argument
					case "charindex":
						// Both charindex registrations use the same name; the delegate type
						// selects the two- or three-parameter overload.
						_func3 = new ScalarFunction3Arg(CharIndex);
						DataType = EDataType.dtInt;
						Arguments = new EFunctionArgument[3];
						break;
					default: break;
				}
			}
		}

		#region Available SQL Scalar Functions

		/// <summary>
		/// Only null selects the fallback; an empty string is returned unchanged.
		/// </summary>
		public static string IsNull(string value, string valueIfNull)
		{
			if (value == null)
				return valueIfNull;
			return value;
		}
		/// <summary>
		/// Reads the value as an integer character code and returns that single character. Text
		/// that is not an integer makes Convert throw.
		/// </summary>
		public static string Char(string value)
		{
			return Convert.ToChar(Convert.ToInt32(value)).ToString();
		}
		/// <summary>
		/// Returns the zero-based position of searchString within value, or "-1" when it is absent,
		/// as IndexOf does. Note the argument order: the search text comes first.
		/// </summary>
		public static string CharIndex(string searchString, string value)
		{
			return (value.IndexOf(searchString, 0)).ToString();
		}
		public static string CharIndex(string searchString, string value, string startLocation)
		{
			// A null start means searching from the beginning. Positions stay zero-based, so
			// "abcabc" searched for "c" from "3" gives "5".
			int startLoc = (startLocation != null) ? Convert.ToInt32(startLocation) : 0;
			return (value.IndexOf(searchString, startLoc)).ToString();
		}
		public static string Replace(string value, string replace, string replaceWith)
		{
			return value.Replace(replace, replaceWith);
		}
		public static string Left(string value, string numChars)
		{
			return value.Substring(0, Convert.ToInt32(numChars));
		}
		public static string Right(string value, string numChars)
		{
			// Takes the last numChars characters: "abcdef" with "2" gives Substring(4), which is
			// "ef". A count above the length gives a negative start, and Substring throws.
			return value.Substring(value.Length - Convert.ToInt32(numChars));
		}
		public static string SubString(string value, string startIndex, string length)
		{
			// startIndex is zero-based as in string.Substring, so "abcdef", "1", "3" gives "bcd".
			return value.Substring(Convert.ToInt32(startIndex), Convert.ToInt32(length));
		}
		public static string Len(string value)
		{
			// Counts every character, trailing spaces included.
			return value.Length.ToString();
		}
		public static string Lower(string value)
		{
			return value.ToLower();
		}
		public static string Upper(string value)
		{
			return value.ToUpper();
		}
		public static string LTrim(string value)
		{
			return value.TrimStart();
		}
		public static string RTrim(string value)
		{
			return value.TrimEnd();
		}
		public static string GetDate()
		{
			// Formats with the current culture's default pattern, unlike DateAdd, which returns
			// the sortable "s" form.
			return DateTime.Now.ToString();
		}
		public static string Year(string value)
		{
			// DateTime.Parse without a format provider reads the text by the current culture's
			// rules, and unparsable text throws. Month, Day and the date-part functions parse the
			// same way.
			return DateTime.Parse(value).Year.ToString();
		}
		public static string Month(string value)
		{
			return DateTime.Parse(value).Month.ToString();
		}
		public static string Day(string dateTime)
		{
			return DateTime.Parse(dateTime).Day.ToString();
		}
		public static string DatePart(string datePart, string value)
		{
			string ret = string.Empty;
			// Each part has several aliases. Matching is exact and case-sensitive, and any other
			// name throws CFunctionException.
			switch (datePart)
			{
				case "year":
				case "yy":
				case "yyyy":
					ret = DateTime.Parse(value).Year.ToString();
					break;
				case "month":
				case "mm":
				case "m":
					ret = DateTime.Parse(value).Month.ToString();
					break;
				case "dayofyear":
				case "dy":
				case "y":
					ret = DateTime.Parse(value).DayOfYear.ToString();
					break;
				case "day":
				case "dd":
				case "d":
					ret = DateTime.Parse(value).Day.ToString();
					break;
				case "hour":
				case "hh":
					ret = DateTime.Parse(value).Hour.ToString();
					break;
				case "minute":
				case "mi":
				case "n":
					ret = DateTime.Parse(value).Minute.ToString();
					break;
				case "second":
				case "ss":
				case "s":
					ret = DateTime.Parse(value).Second.ToString();
					break;
				case "millisecond":
				case "ms":
					ret = DateTime.Parse(value).Millisecond.ToString();
					break;
				default:
					throw new CFunctionException("DatePart: datePart '" + datePart + "' not supported!");
			}
			return ret;
		}
		public static string DateAdd(string datePart, string number, string value)
		{
			DateTime date = DateTime.Parse(value);
			switch (datePart)
			{
				case "year":
				case "yy":
				case "yyyy":
					date = date.AddYears(Convert.ToInt32(number));
					break;
				case "month":
				case "mm":
				case "m":
					date = date.AddMonths(Convert.ToInt32(number));
					break;
				case "dayofyear":
				case "dy":
				case "y":
					// dayofyear and its aliases add days exactly as day does.
					date = date.AddDays(Convert.ToInt32(number));
					break;
				case "day":
				case "dd":
				case "d":
					date = date.AddDays(Convert.ToInt32(number));
					break;
				case "hour":
				case "hh":
					date = date.AddHours(Convert.ToInt32(number));
					break;
				case "minute":
				case "mi":
				case "n":
					date = date.AddMinutes(Convert.ToInt32(number));
					break;
				case "second":
				case "ss":
				case "s":
					date = date.AddSeconds(Convert.ToInt32(number));
					break;
				case "millisecond":
				case "ms":
					date = date.AddMilliseconds(Convert.ToInt32(number));
					break;
				default:
					throw new CFunctionException("DateAdd: datePart '" + datePart + "' not supported!");
			}
			return (date.ToString("s"));	// Return the date in sortable format: 2009-06-15T13:45:30 
		}
		public static string DateDiff(string datePart, string startDate, string value)
		{
			// Counts the boundaries of the chosen part that lie between the dates: "mm" between
			// Jan 2010 and Feb 2011 gives 13, "dd" between Jan 31 and Feb 1 gives 1.
			string start = DatePart(datePart, startDate);
			string end = DatePart(datePart, value);
			// The two DatePart calls above already throw for an unsupported datePart, so this
			// switch only sees supported names. Their part strings are used only by the month and
			// year paths.
			DateTime from = DateTime.Parse(startDate), to = DateTime.Parse(value);
			long unit = 0;
			switch (datePart)
			{
				case "month":
				case "mm":
				case "m":
					// The month difference combines the year gap with the month parts: Nov 2010 to
					// Feb 2011 gives 1*12 + 2 - 11 = 3.
					return ((to.Year - from.Year) * 12 + Convert.ToInt32(end) - Convert.ToInt32(start)).ToString();
				case "dayofyear":
				case "dy":
				case "y":
				case "day":
				case "dd":
				case "d":
					// Both tick counts are floored to whole units before subtracting. So 23:59 to
					// 00:01 the next day counts as 1 day, while 00:01 to 23:59 of the same day
					// counts as 0.
					unit = TimeSpan.TicksPerDay;
					break;
				case "hour":
				case "hh":
					unit = TimeSpan.TicksPerHour;
					break;
				case "minute":
				case "mi":
				case "n":
					unit = TimeSpan.TicksPerMinute;
					break;
				case "second":
				case "ss":
				case "s":
					unit = TimeSpan.TicksPerSecond;
					break;
				case "millisecond":
				case "ms":
					unit = TimeSpan.TicksPerMillisecond;
					break;
			}
			// Years are the difference of the parts; the other units count whole units from the
			// calendar's start.
			if (unit > 0)
				return (to.Ticks / unit - from.Ticks / unit).ToString();
			// Only the year aliases reach here: 31 Dec 2010 to 1 Jan 2011 gives 2011 - 2010 = 1.
			return (Convert.ToInt32(end) - Convert.ToInt32(start)).ToString();
		}

		public string Count(string instanceID)
		{
			if (Sources.Length != 1)
				throw new CFunctionException("Count: Requires exactly one argument, received " + Sources.Length.ToString() + " arguments!");
			// Counts every call without reading the argument, so null values are counted too; the
			// results run "1", "2", "3".
			_aggregatedCounter++;
			_aggregatedValue = _aggregatedCounter.ToString();
			return _aggregatedValue;
		}
		public string Sum(string instanceID)
		{
			if (Sources.Length != 1)
				throw new CFunctionException("Sum: Requires exactly one argument, received " + Sources.Length.ToString() + " arguments!");
			string value = Sources[0].ValueOf(instanceID);
			if (value != null)
			{
				_aggregatedCounter++;
				// The first non-null value starts the sum from "0", and before that the result
				// stays null. Values 3, null, 4 give "3", "3", "7".
				if (_aggregatedCounter == 1) _aggregatedValue = "0";
				// The arithmetic follows the argument's declared type; any other type, strings and
				// dates included, throws.
				switch (Sources[0].ValueType)
				{
					case EDataType.dtInt: _aggregatedValue = (Convert.ToInt64(_aggregatedValue) + Convert.ToInt64(value)).ToString(); break;
					case EDataType.dtDecimal: _aggregatedValue = (Convert.ToDecimal(_aggregatedValue) + Convert.ToDecimal(value)).ToString(); break;
					case EDataType.dtFloat: _aggregatedValue = (Convert.ToDouble(_aggregatedValue) + Convert.ToDouble(value)).ToString(); break;
					default: throw new CFunctionException("Sum: value type '" + Sources[0].ValueType.ToString() + "' not supported!");
				}
			}
			return _aggregatedValue;
		}
		public string Max(string instanceID)
		{
			if (Sources.Length != 1)
				throw new CFunctionException("Max: Requires exactly one argument, received " + Sources.Length.ToString() + " arguments!");
			string value = Sources[0].ValueOf(instanceID);
			if (value != null)
			{
				_aggregatedCounter++;
				// The first non-null value is kept as given. A later value replaces it only when
				// numerically larger, and the stored text is that value's original string. Values
				// 5, 12, 9 give "5", "12", "12".
				if (_aggregatedCounter == 1)
					_aggregatedValue = value;
				else
					switch (Sources[0].ValueType)
					{
						case EDataType.dtInt: _aggregatedValue = Convert.ToInt64(_aggregatedValue) < Convert.ToInt64(value) ? value : _aggregatedValue; break;
						case EDataType.dtDecimal: _aggregatedValue = Convert.ToDecimal(_aggregatedValue) < Convert.ToDecimal(value) ? value : _aggregatedValue; break;
						case EDataType.dtFloat: _aggregatedValue = Convert.ToDouble(_aggregatedValue) < Convert.ToDouble(value) ? value : _aggregatedValue; break;
						default: throw new CFunctionException("Max: value type '" + Sources[0].ValueType.ToString() + "' not supported!");
					}
			}
			return _aggregatedValue;
		}
		public string Min(string instanceID)
		{
			if (Sources.Length != 1)
				throw new CFunctionException("Min: Requires exactly one argument, received " + Sources.Length.ToString() + " arguments!");
			string value = Sources[0].ValueOf(instanceID);
			if (value != null)
			{
				_aggregatedCounter++;
				// Mirrors Max with the comparison reversed: 5, 2, 9 give "5", "2", "2".
				if (_aggregatedCounter == 1)
					_aggregatedValue = value;
				else
					switch (Sources[0].ValueType)
					{
						case EDataType.dtInt: _aggregatedValue = Convert.ToInt64(_aggregatedValue) > Convert.ToInt64(value) ? value : _aggregatedValue; break;
						case EDataType.dtDecimal: _aggregatedValue = Convert.ToDecimal(_aggregatedValue) > Convert.ToDecimal(value) ? value : _aggregatedValue; break;
						case EDataType.dtFloat: _aggregatedValue = Convert.ToDouble(_aggregatedValue) > Convert.ToDouble(value) ? value : _aggregatedValue; break;
						default: throw new CFunctionException("Min: value type '" + Sources[0].ValueType.ToString() + "' not supported!");
					}
			}
			return _aggregatedValue;
		}
		public string Avg(string instanceID)
		{
			if (Sources.Length != 1)
				throw new CFunctionException("Avg: Requires exactly one argument, received " + Sources.Length.ToString() + " arguments!");
			string value = Sources[0].ValueOf(instanceID);
			if (value != null)
			{
				_aggregatedCounter++;
				// The running mean is the first value; each later value updates it as ((n-1)*mean
				// + value)/n, and an integer mean as sum/n, so that no truncation is carried on.
				if (_aggregatedCounter == 1)
					_aggregatedValue = value;
				else
					switch (Sources[0].ValueType)
					{
						// Avg = (Aggregatecount-1 * average + new_value) / Aggregatecount
						case EDataType.dtInt:
							// The exact integer sum is seeded from the first value on the second
							// row, then divided with integer truncation on every row. Values 1, 2,
							// 4 give "1", then 3/2 = "1", then 7/3 = "2".
							if (_aggregatedCounter == 2) _aggregatedSum = Convert.ToInt64(_aggregatedValue);
							_aggregatedSum += Convert.ToInt64(value);
							_aggregatedValue = (_aggregatedSum / _aggregatedCounter).ToString(); break;
						// Decimal and float update the previous mean: 1 then 2 gives (1*1 + 2)/2 =
						// 1.5.
						case EDataType.dtDecimal: _aggregatedValue = ((((_aggregatedCounter - 1) * Convert.ToDecimal(_aggregatedValue)) + Convert.ToDecimal(value)) / _aggregatedCounter).ToString(); break;
						case EDataType.dtFloat: _aggregatedValue = ((((_aggregatedCounter - 1) * Convert.ToDouble(_aggregatedValue)) + Convert.ToDouble(value)) / _aggregatedCounter).ToString(); break;
						default: throw new CFunctionException("Avg: value type '" + Sources[0].ValueType.ToString() + "' not supported!");
					}
			}
			return _aggregatedValue;
		}
		#endregion
	}
}
