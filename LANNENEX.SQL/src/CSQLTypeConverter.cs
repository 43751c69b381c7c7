/*
 * Maps a model data type to the SQL Server column type name used in generated DDL, adding no
 * length, precision or scale. A null type yields an empty string, and a value with no case throws
 * CSQLException.
 */
using System;
using LANNENEX.Engine;

namespace LANNENEX.SQL
{
    public class CSQLTypeConverter
    {
        public static string EDataTypeToSQLType(CModel model, EDataType? dt)
        {
            if (dt == null)
                return string.Empty;

            switch ((EDataType)dt)
            {
                case EDataType.dtBlob:
                    return "image";

                case EDataType.dtBool:
                    return "bit";

                case EDataType.dtDateTime:
                    return "datetime";

                case EDataType.dtDecimal:
                    return "decimal";

                case EDataType.dtFloat:
                    return "float";

                // Integers and IDs both follow the model's integer size: 64 gives bigint, and any
                // other size gives int.
                case EDataType.dtInt:
                case EDataType.dtID:
                    if (model.ModelInfo.IntegerSize == 64)
                        return "bigint";
                    else
                        return "int";

                case EDataType.dtString:
                    return "nvarchar";

                case EDataType.dtText:
                    return "ntext";
            }

            // Reached only by enum values that have no case above.
            throw new CSQLException("LANNENEXSqlServer: undefined data type: " + dt.ToString());
        }
    }
}
