using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace INTEX.DataBase.Tools
{
    /// <summary>
    /// The base of the Excel reports: the source data, the agent that writes the workbook and
    /// where the finished file goes.
    /// </summary>
    public abstract class BaseReport
    {
        public DataSet dsSource;
        public string PrintType;
        public ExcelAgent exAgent;

        public string Root;
        public string Standard;
        public string TemplatePath;
        public string destfolder;
        public string filename;
        public string year = DateTime.Now.Year.ToString();
        public string month = DateTime.Now.Month.ToString();

        #region Constructor

        public BaseReport()
        {
        }

        public BaseReport(Dictionary<string, object> dicParamater)
        {
        }

        #endregion

        /// <summary>
        /// The folder root\name, created when it is missing.
        /// </summary>
        public string SetFolder(string root, string name)
        {
            string folder = Path.Combine(root, name);
            Directory.CreateDirectory(folder);
            return folder;
        }

        public abstract void WriteExcelReport(string fileType);
    }
}
