/*
 * Holds a typed literal as a string and serves it as a data source. ValueOf returns the same text
 * for every instance ID, unless the object was built to throw on read. WriteData and ReadData
 * convert between the culture-dependent text a user types or sees and a culture-invariant stored
 * form, and the value type picks the conversion. Types other than bool, date-time, decimal and
 * float pass through unchanged.
 */
using System;
using System.Globalization;

namespace LANNENEX.Engine.Execute
{
    public class CConstantValue : IDataSource
    {
        private EDataType _dataType;

        private string _data;

        /// <summary>
        /// When true, ValueOf throws instead of returning the data; only the four-argument
        /// constructor sets it.
        /// </summary>
        private bool _raiseException;

        public CConstantValue() :
            base()
        {
        }

        public CConstantValue(EDataType dataType) :
            base()
        {
            _dataType = dataType;
        }

        public CConstantValue(EDataType dataType, string data) :
            base()
        {
            _dataType = dataType;
            _data = data;
        }

        public CConstantValue(EDataType dataType, string data, bool raiseException) :
            base()
        {
            _dataType = dataType;
            _data = data;
            _raiseException = raiseException;
        }

        public string Data
        {
            get { return _data; }
            set { _data = value; }
        }

        public EDataType ValueType
        {
            get { return _dataType; }
        }

        /// <summary>
        /// The instance ID is ignored because a constant has one value for all instances. When the
        /// flag is set, the exception message shows the data, or '&lt;null&gt;'.
        /// </summary>
        public string ValueOf(string instanceID)
        {
            if (_raiseException)
                throw new CUndefinedConstantException("Constant '" + (_data != null ? _data : "<null>") + "' is undefined!");

            return Data;
        }

        public bool AggregatedValue()
        {
            return false;
        }

        /// <summary>
        /// Reports whether Convert.ToInt32 accepts the text under the current culture; any
        /// exception, such as a bad format or overflow, gives false. A null input converts to 0 and
        /// so returns true.
        /// </summary>
        public static bool TryInt(string data)
        {
            try
            {
                Convert.ToInt32(data);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same test for double: '1e3' passes and 'abc' fails.
        /// </summary>
        public static bool TryDouble(string data)
        {
            try
            {
                Convert.ToDouble(data);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        //User provides string, input data is in regional settings. save data in a universal string format
        public string WriteData(string regionalString)
        {
            string universalString = regionalString;

            switch (ValueType)
            {
                case EDataType.dtBool:
                    // Booleans are stored as '1' or '0', the same form that comparisons produce
                    // and CFilterSet tests for.
                    universalString = CDataConverter.BoolText(regionalString) ? "1" : "0";
                    break;

                case EDataType.dtDateTime:
                    // Parsed with the current culture, then written in the sortable 's' pattern,
                    // yyyy-MM-ddTHH:mm:ss, so the stored text does not depend on the culture.
                    universalString = DateTime.Parse(regionalString).ToString("s", CultureInfo.InvariantCulture);
                    break;

                case EDataType.dtDecimal:
                    // Under a comma-decimal culture, '1,5' is stored as '1.5'.
                    universalString = Convert.ToDecimal(regionalString).ToString(CultureInfo.InvariantCulture);
                    break;

                case EDataType.dtFloat:
                    universalString = Convert.ToDouble(regionalString).ToString(CultureInfo.InvariantCulture);
                    break;
            }

            return universalString;
        }

        //User reads a universal string, want to display the data in a regional string format (converting data based on value type
        public string ReadData(string universalString)
        {
            string regionalString = universalString;

            switch (ValueType)
            {
                
                case EDataType.dtBool:
                    regionalString = CDataConverter.BoolText(universalString) ? "1" : "0";
                    break;

                case EDataType.dtDateTime:
                    // ParseExact throws FormatException unless the stored text is in the 's'
                    // pattern that WriteData writes; the output uses the current culture.
                    regionalString = DateTime.ParseExact(universalString, "s", CultureInfo.InvariantCulture).ToString();
                    break;

                case EDataType.dtDecimal:
                    // Reverse of WriteData: under a comma-decimal culture, '1.5' shows as '1,5'.
                    regionalString = Convert.ToDecimal(universalString, CultureInfo.InvariantCulture).ToString();
                    break;

                case EDataType.dtFloat:
                    regionalString = Convert.ToDouble(universalString, CultureInfo.InvariantCulture).ToString();
                    break;
            }

            return regionalString;
        }
    }
}
