using System;
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
    public class CSQLTypeConverter
    {
        /// <summary>
        /// A null type maps to an empty string rather than an error. Any enum value without a case
        /// falls through to the exception below.
        /// </summary>
        public static string EDataTypeToSQLType(CModel model, EDataType? dt)
        {
            if (dt == null)
                return string.Empty;

            switch ((EDataType)dt)
            {
                case EDataType.Binary:
                    return "image";

                case EDataType.Bool:
                    return "bit";

                case EDataType.Date:
                    return "datetime";

                case EDataType.Decimal:
                    return "decimal";

                case EDataType.Double:
                    return "float";

                case EDataType.Integer:
                // Integer and AutoID share one size setting: an IntegerSize of 64 gives bigint,
                // and every other value gives int.
                case EDataType.AutoID:
                    if (model.ModelInfo.IntegerSize == 64)
                        return "bigint";
                    else
                        return "int";

                case EDataType.String:
                    return "nvarchar";

                case EDataType.Text:
                    return "ntext";
            }

            throw new CSQLException("LANNENEXSqlServer: undefined data type: " + dt.ToString());
        }
    }
}
