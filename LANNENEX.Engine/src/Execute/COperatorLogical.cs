/*
 * Evaluates a logical AND, OR or NOT over one or two child data sources whose values are the
 * strings "1" and "0", and yields "1" or "0" itself. The NOT form keeps its operand in _left and
 * leaves _right null, which AggregatedValue allows for.
 */
using System;

namespace LANNENEX.Engine.Execute
{
	public class COperatorLogical : IDataSource
	{
		private ELogicalOperator _operator = ELogicalOperator.And;
		private IDataSource _left;
		private IDataSource _right;

		#region IDataSource Members
		public EDataType ValueType
		{
			get { return EDataType.dtBool; }
		}
		public string ValueOf(string instanceID)
		{
			switch (_operator)
			{
				// Any value other than "1", null included, counts as false. The right side is read
				// only when the left side does not already decide the result.
				case ELogicalOperator.And: if ((_left.ValueOf(instanceID) != "1") || (_right.ValueOf(instanceID) != "1")) return "0"; return "1";
				case ELogicalOperator.Not: if (_left.ValueOf(instanceID) != "1") return "1"; return "0";
				case ELogicalOperator.Or: if ((_left.ValueOf(instanceID) != "1") && (_right.ValueOf(instanceID) != "1")) return "0"; return "1";
				default: break;
			}
			return "0";
		}
		public bool AggregatedValue()
		{
			return (_left.AggregatedValue() || (_right != null ? _right.AggregatedValue() : false));
		}
		#endregion

		public COperatorLogical(ELogicalOperator op, IDataSource left, IDataSource right)
		{
			_operator = op;
			_left = left;
			_right = right;
		}
		public COperatorLogical(IDataSource negateDataSource)
		{
			_operator = ELogicalOperator.Not;
			_left = negateDataSource;
			_right = null;
		}
	}
}
