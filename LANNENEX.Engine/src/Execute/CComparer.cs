/*
 * Evaluates one comparison between two values held as strings. The data type is fixed at
 * construction, either given directly or derived from both operands' ValueTypes through
 * COperator.UseType. Compare screens nulls, applies the operator through CompareData and inverts
 * the result for a negated operator. CompareByType gives a three-way result that can also order
 * values, and NegateCompareByType reverses that order.
 */
using System;
using System.Text.RegularExpressions;

namespace LANNENEX.Engine.Execute
{
    /// <summary>
    /// Compares string-encoded values using a data type resolved from both operands.
    /// </summary>
    public class CComparer
    {
        /// <summary>
        /// Settable after construction; every CompareByType call reads the current value.
        /// </summary>
        private EDataType _dataType;
        private bool _notOperator;
        private EFilterOperation _compareOperator;

        public EDataType DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }

        public bool NotOperator
        {
            get { return _notOperator; }
        }

        public EFilterOperation CompareOperator
        {
            get { return _compareOperator; }
        }

        public CComparer(bool notOperator, EFilterOperation compareOperator, IDataSource left, IDataSource right)
        {
            // Derived once from both value types; later changes to the operands do not change it.
            _dataType = COperator.UseType(left.ValueType, right.ValueType);
            _notOperator = notOperator;
            _compareOperator = compareOperator;
        }

        public CComparer(bool notOperator, EFilterOperation compareOperator, EDataType dataType)
        {
            _dataType = dataType;
            _notOperator = notOperator;
            _compareOperator = compareOperator;
        }

        /// <summary>
        /// Only the type is set, so the operator fields keep their defaults; suited to
        /// CompareByType alone.
        /// </summary>
        public CComparer(EDataType dataType)
        {
            _dataType = dataType;
        }

        /// <summary>
        /// Except for "is", a null side never matches, even under a negated operator: "a != 1" is
        /// false when a is null.
        /// </summary>
        public bool Compare(string dataLeft, string dataRight)
        {
            // "is" lets nulls through, since testing for null is its purpose.
            if (CompareOperator != EFilterOperation.Is)
            {
                if (dataLeft == null || dataRight == null)
                {
                    return false;
                }
            }

            if (!NotOperator)
            {
                return CompareData(dataLeft, dataRight);
            }
            else
            {
                return !CompareData(dataLeft, dataRight);
            }
        }

        protected bool CompareData(string dataLeft, string dataRight)
        {
            switch (CompareOperator)
            {
                case EFilterOperation.Equals:
                    return CompareByType(dataLeft, dataRight) == 0;

                case EFilterOperation.GreaterThan:
                    return CompareByType(dataLeft, dataRight) > 0;

                case EFilterOperation.GreaterThanOrEqual:
                    return CompareByType(dataLeft, dataRight) >= 0;

                case EFilterOperation.LessThan:
                    return CompareByType(dataLeft, dataRight) < 0;

                case EFilterOperation.LessThanOrEqual:
                    return CompareByType(dataLeft, dataRight) <= 0;

                case EFilterOperation.Like:
                    return CompareLike(dataLeft, dataRight);

                case EFilterOperation.Is:
                    // Only the left value is tested, so "is not null" is NOT Is, which is true
                    // when left is non-null.
                    return dataLeft == null;
            }
            // Any operation not listed above never matches.
            return false;
        }

        public int NegateCompareByType(string dataLeft, string dataRight)
        {
            return -1 * CompareByType(dataLeft, dataRight);
        }

        /// <summary>
        /// Nulls sort first: (null, x) is -1, (x, null) is 1, both null are 0. Conversion failures
        /// are rethrown as invalid-data-type errors.
        /// </summary>
        public int CompareByType(string dataLeft, string dataRight)
        {
            int compared = 0;

            if (dataLeft == null || dataRight == null)
            {
                return dataLeft == null ? (dataRight == null ? 0 : -1) : 1;
            }

            try
            {
                switch (DataType)
                {
                    case EDataType.dtString:
                    case EDataType.dtText:
                        // String CompareTo uses the current culture and may return any sign value,
                        // not only -1, 0 or 1.
                        compared = dataLeft.CompareTo(dataRight);
                        break;

                    case EDataType.dtInt:
                        // Convert parses with the current culture; "3.5" as dtInt throws and is
                        // rethrown below as an invalid data type.
                        long l = System.Convert.ToInt64(dataLeft), r = System.Convert.ToInt64(dataRight);
                        compared = l < r ? -1 : (l > r ? 1 : 0);
                        break;

                    case EDataType.dtDecimal:
                        decimal ld = System.Convert.ToDecimal(dataLeft), rd = System.Convert.ToDecimal(dataRight);
                        compared = ld < rd ? -1 : (ld > rd ? 1 : 0);
                        break;

                    case EDataType.dtFloat:
                        double lf = System.Convert.ToDouble(dataLeft), rf = System.Convert.ToDouble(dataRight);
                        compared = lf < rf ? -1 : (lf > rf ? 1 : 0);
                        break;

                    case EDataType.dtDateTime:
                        compared = DateTime.Compare(System.Convert.ToDateTime(dataLeft), System.Convert.ToDateTime(dataRight));
                        break;

                    case EDataType.dtBool:
                        // True sorts after false: (true, false) gives 1 - 0 = 1.
                        compared = (CDataConverter.BoolText(dataLeft) ? 1 : 0) - (CDataConverter.BoolText(dataRight) ? 1 : 0);
                        break;

                    default:
                        // This too is caught below, so callers receive
                        // CInstanceInvalidDataTypeException, not CModelException.
                        throw new CModelException("No comparision operator for type '" + DataType.ToString() + "'!");
                }
            }
            catch (Exception exc)
            {
                // Only the inner message is kept; the inner exception object is not passed on.
                throw new CInstanceInvalidDataTypeException("CComparer: Comparision failed for data of type '" + DataType.ToString() +
                    "'! Reason: " + exc.Message);
            }
            return compared;
        }

        /// <summary>
        /// Reached through Compare, both values are non-null here; the match is case-sensitive,
        /// since no RegexOptions are given.
        /// </summary>
        protected bool CompareLike(string data, string filter)
        {
            // LIKE to regex: "_" becomes one character and "%" any run, so "a%c" is "a.*c". Only
            // the listed metacharacters are escaped.
            Match match = Regex.Match(data,
                filter.Replace("\\", "\\\\").Replace(".", "\\.").Replace("{", "\\{").Replace("}", "\\}").Replace("|", "\\|").Replace("[", "\\[").Replace("]", "\\]").Replace("(", "\\(").Replace(")", "\\)").Replace("*", "\\*").Replace("+", "\\+").Replace("?", "\\?").Replace("-", "\\-").Replace("^", "\\^").Replace("$", "\\$").Replace("_", ".").Replace("%", ".*"));

            // The match must cover the whole value; a partial match elsewhere in the string does
            // not count.
            return match.Success && match.Index == 0 && match.Length == data.Length;
        }

    }
}
