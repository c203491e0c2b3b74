// Does the host program's part, which is not in this repository: fills the settings, creates the
// report screen, hands it the settings and shows it.
// Start: Example.exe <SQLite database file> <folder for exported files>
using System;
using System.Collections.Generic;
using System.Data.OracleClient;
using System.Windows;
using ProcessDomain;

namespace WPFExcelReport.Example
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Dictionary<string, object> dicParamater = new Dictionary<string, object>();
            // The report never opens this connection: its queries go through the proxy.
            dicParamater["OracleDB"] = new OracleConnection();
            dicParamater["proxy"] = new IntexReptServBLClient(args[0]);
            dicParamater["Company"] = "EVBEREL";
            dicParamater["ExcelFile"] = "EVBEREL\\EVBERELReport.xls";
            dicParamater["ROOTDRIVE"] = args[1];

            FENDARA document = new FENDARA();
            document.SetUp(dicParamater);
            new Application().Run(new Window { Title = document.Name, Content = document });
        }
    }
}
