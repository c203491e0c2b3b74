using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Windows.Controls;
using ProcessDomain;

namespace INTEX.DataBase.Tools
{
    /// <summary>
    /// The base of the reports' data classes: the connection, the report service and the helpers
    /// that their queries share.
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public OracleCommand orlReadCommand = new OracleCommand();
        public IntexReptServBLClient proxy;
        public ExcelAgent exAgent;

        #region Constructor

        public BaseFunction()
        {
        }

        public BaseFunction(Dictionary<string, object> DicGlobalPara)
        {
            exAgent = new ExcelAgent();
        }

        #endregion

        /// <summary>
        /// The last length characters of str, or the whole of str when it is shorter.
        /// </summary>
        public string Right(string str, int length)
        {
            if (str.Length <= length)
            {
                return str;
            }
            return str.Substring(str.Length - length);
        }

        /// <summary>
        /// The date picked in sender, a DatePicker, as yyyyMMdd; throws when none is picked.
        /// </summary>
        public string GetDate(object sender)
        {
            return ((DatePicker)sender).SelectedDate.Value.ToString("yyyyMMdd");
        }

        /// <summary>
        /// Runs the command's text with its parameters through the report service.
        /// </summary>
        public DataSet Connect2Proxy(OracleCommand orlCommand)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            foreach (OracleParameter parameter in orlCommand.Parameters)
            {
                parameters[parameter.ParameterName] = parameter.Value;
            }
            return proxy.GetData(orlCommand.CommandText, parameters);
        }
    }
}
