/*
 * Base class for expression operators. It fixes the result data type once, at construction: from
 * one operand, from two operands through UseType, or as dtUnknown. Derived operators switch on
 * DataType in ValueOf to choose the arithmetic.
 */
using System;

namespace LANNENEX.Engine.Execute
{
    public class COperator
    {
        private EDataType _dataType;

        protected EDataType DataType
        {
            get { return _dataType; }
        }

        /// <summary>
        /// Rules are checked in order. Equal types win. Unknown or text on both sides gives text.
        /// Unknown or text on one side gives the other side's type. Then: int with int gives int,
        /// exact numerics give decimal, any numerics give float, bool mixed with int gives int, and
        /// bool mixed with float gives float. For example, dtText and dtDecimal skip the first two
        /// rules and return dtDecimal through the left-is-text rule.
        /// </summary>
        public static EDataType UseType(EDataType leftType, EDataType rightType)
        {
            if (leftType == rightType)
                return leftType;

            if (leftType == EDataType.dtUnknown || leftType == EDataType.dtText)
            {
                if (rightType == EDataType.dtUnknown || rightType == EDataType.dtText)
                    return EDataType.dtText;
            }

            if (leftType == EDataType.dtUnknown)
                return rightType;

            if (leftType == EDataType.dtText)
                return rightType;

            if (rightType == EDataType.dtUnknown)
                return leftType;

            if (rightType == EDataType.dtText)
                return leftType;

            if (CDataType.IsIntNumber(leftType) && CDataType.IsIntNumber(rightType))
                return EDataType.dtInt;

            if (CDataType.IsExactNumeric(leftType) && CDataType.IsExactNumeric(rightType))
                return EDataType.dtDecimal;

            if (CDataType.IsNumeric(leftType) && CDataType.IsNumeric(rightType))
                return EDataType.dtFloat;

            if ((leftType == EDataType.dtBool || CDataType.IsIntNumber(leftType)) && (rightType == EDataType.dtBool || CDataType.IsIntNumber(rightType)))
                return EDataType.dtInt;

            if ((leftType == EDataType.dtBool || leftType == EDataType.dtFloat) && (rightType == EDataType.dtBool || rightType == EDataType.dtFloat))
                return EDataType.dtFloat;

            // A pair that matches no rule throws here, during construction, so a mismatched
            // expression fails when it is built, not when it is evaluated.
            throw new CExpressionDataTypeMismatchException(typeof(COperator).Name + ": No conversion path between datatypes '" + leftType.ToString() + "' and '" + rightType.ToString() +"'!");
        }

        public override string ToString()
        {
            return base.ToString() + " [" + _dataType.ToString() + "]";
        }

        /// <summary>
        /// Reads ValueType from both operands, so neither may be null.
        /// </summary>
        public COperator(IDataSource left, IDataSource right) :
            base()
        {
            _dataType = UseType(left.ValueType, right.ValueType);
        }

        public COperator(IDataSource unary) :
            base()
        {
            _dataType = unary.ValueType;
        }

        public COperator() :
            base()
        {
            _dataType = EDataType.dtUnknown;
        }
    }
}
