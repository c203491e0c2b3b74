/*
 * A WPF document control that lists stock movement rows and exports them to an Excel workbook
 * built from a template. SetUp takes the Oracle connection and proxy from the parameter dictionary
 * and hands them to a FENDARAData helper; Window_Loaded then creates the filter row. The query
 * button fills that row with the box and date-picker values, or defaults, and runs
 * BuildFENDARAData, which calls GetWBBEW. The result is merged into setUI and shown in the grid.
 * The Excel button hands setUI to FENDARAReport, which fills the template, saves it, moves it into
 * the report folder and opens it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Data.SqlClient;
using System.Data.OracleClient;
using ReflectionStudio.Core.Events;
using ReflectionStudio.Core.Helpers;
using INTEX.DataBase.Tools;
using System.Collections.Generic;
using ProcessDomain;
using IntexDB;
using System.IO;
using System.Data.OleDb;
using System.Text;

namespace WPFExcelReport
{
    /// <summary>
    /// Interaction logic for FENDARA.xaml
    /// </summary>
    public partial class FENDARA : ReflectionStudio.Components.UserControls.DocumentBase
    {
        //<summary>
        //OracleConnection
        //</summary>
        public OracleConnection OracleDB;
        /// <summary>
        /// SetUp replaces this instance with a command created from OracleDB.
        /// </summary>
        public OracleCommand orlReadCommand = new OracleCommand();
        public IntexReptServBLClient proxy;
        /// <summary>
        /// Kept so btnEXCEL_Click can build FENDARAData and FENDARAReport with the same parameters
        /// SetUp received.
        /// </summary>
        Dictionary<string, object> dicParamater;

        public DataSet dsResult;

        /// <summary>
        /// Holds the rows of the last query; the grid binds to its WBBEW table and the Excel export
        /// reads it, so an export before any query writes no data rows.
        /// </summary>
        public DataSet setUI = new DataSet();

        /// <summary>
        /// Used for queries, date conversion and padding; built in SetUp with the parameterless
        /// constructor, unlike m_DataX.
        /// </summary>
        private FENDARAData m_Data = null;

        /// <summary>
        /// Built anew on each export with the dictionary constructor, and it supplies the exAgent
        /// the report writes through.
        /// </summary>
        private FENDARAData m_DataX = null;

        /// <summary>
        /// Set by the date pickers. An empty value means no date was picked, and btnQuery_Click
        /// replaces it with a default that then stays in the field for later queries.
        /// </summary>
        private string fromdndate = "";
        private string enddndate = "";
        public DataSet dsParamaters;
        public DataRow dwABPOS;

        public INTEXDBC INTEXDBC;

        /// <summary>
        /// Created in Window_Loaded; a query before that throws NullReferenceException on the first
        /// assignment, which btnQuery_Click catches and traces.
        /// </summary>
        DataRow dwUI;
        DataTable tableUI;
        #region Constructor

        public FENDARA()
        {
            InitializeComponent();
            base.Name = "取样统计";
        }

        /// <summary>
        /// Needs the keys "OracleDB" and "proxy" in dicParamater; a missing key throws
        /// KeyNotFoundException out of SetUp.
        /// </summary>
        public override void SetUp(Dictionary<string, object> dicParamater)
        {
            base.SetUp(dicParamater);
            InitializeComponent();
            this.dicParamater = dicParamater;

            OracleDB = (OracleConnection)dicParamater["OracleDB"];
            proxy = (IntexReptServBLClient)dicParamater["proxy"];
            orlReadCommand = OracleDB.CreateCommand();

            orlReadCommand.Parameters.Add("OrdNum", OracleType.NVarChar).Value = "";


            m_Data = new FENDARAData();
            m_Data.OracleDB = this.OracleDB;
            m_Data.proxy = this.proxy;
            INTEXDBC = new INTEXDBC(OracleDB, proxy);
            //INITIALISE agents

            // the place to initialise DataRow & DataColumn
            tableUI = new DataTable("UIData");
            // These column names are the keys btnQuery_Click writes and GetWBBEW reads, so
            // renaming one must be done in all three places.
            tableUI.Columns.Add("ART", typeof(string));
            tableUI.Columns.Add("CUST", typeof(string));
            tableUI.Columns.Add("STAFF", typeof(string));
            tableUI.Columns.Add("FROMDNDATE", typeof(string));
            tableUI.Columns.Add("ENDDNDATE", typeof(string));

        }

        #endregion

        private void InitDataBinding()
        {

        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // dwUI is never added to tableUI; it only carries the filter values to
                // BuildFENDARAData through named columns.
                dwUI = tableUI.NewRow();
                InitDataBinding();
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// sender and e are never read, so txtART_KeyUp can call this with nulls.
        /// </summary>
        private void btnQuery_Click(object sender, EventArgs e)
        {
            try
            {
                DataSet dssrc;
                String str_art, str_cust, str_staff;
                using (LongOperation longOperation = new LongOperation(this, "读取符合条件的记录"))
                {

                    dssrc = new DataSet();

                    // Clearing setUI and accepting the change means Merge below starts from empty
                    // tables, so rows from the previous query do not pile up.
                    setUI.Clear();
                    setUI.AcceptChanges();
                    str_art = txtART.Text.Trim();
                    // Right gets "0000" plus the trimmed box text and a length of 4; the query
                    // treats "0000" as matching every customer.
                    str_cust = m_Data.Right("0000" + txtCUST.Text.Trim(), 4);
                    str_staff = txtSTAFF.Text.Trim();

                    if (str_staff == "")
                    {
                        // "AA" is the value the query reads as "any staff" through its :STAFF =
                        // 'AA' test.
                        str_staff = "AA";
                    }

                    if (fromdndate == "")
                    {
                        // Dates are bound as strings and compared with WBEWBUCHDAT, so "20000000"
                        // and "99999999" act as open lower and upper bounds.
                        fromdndate = "20000000";
                    }
                    if (enddndate == "")
                    {
                        enddndate = "99999999";
                    }

                    dwUI["ART"] = str_art;
                    dwUI["CUST"] = str_cust;
                    dwUI["STAFF"] = str_staff;
                    dwUI["FROMDNDATE"] = fromdndate;
                    dwUI["ENDDNDATE"] = enddndate;
                    dssrc = m_Data.BuildFENDARAData(dwUI);
                    setUI.Merge(dssrc);
                    // If GetWBBEW failed, the merged set has no WBBEW table, the indexer returns
                    // null and the grid shows nothing.
                    MasterDg.DataContext = setUI.Tables["WBBEW"];
                }
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// No try/catch here, so a failure while building the agent or report is not traced the way
        /// the query errors are.
        /// </summary>
        private void btnEXCEL_Click(object sender, RoutedEventArgs e)
        {
            m_DataX = new FENDARAData(dicParamater);
            // The Excel instance stays hidden while the sheet is filled.
            m_DataX.exAgent._app.Visible = false;
            m_DataX.OracleDB = this.OracleDB;
            m_DataX.proxy = this.proxy;

            FENDARAReport FENDARAReport = new FENDARAReport(dicParamater);
            FENDARAReport.dsSource = setUI;
            // The "OpenExcel" argument is what makes ServerShareFile start Excel on the finished
            // file.
            FENDARAReport.PrintType = "OpenExcel";
            FENDARAReport.exAgent = m_DataX.exAgent;
            FENDARAReport.WriteExcelReport("OpenExcel");
        }

        private void txtART_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                btnQuery_Click(null, null);
            }
        }

        private void FROM_DN_DATE_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Emptied first so that if GetDate throws, the query falls back to the default
                // start date.
                fromdndate = "";
                fromdndate = m_Data.GetDate(sender);

            }
            catch (System.Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);

            }
        }

        private void END_DN_DATE_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Emptied first so that if GetDate throws, the query falls back to the default end
                // date.
                enddndate = "";
                enddndate = m_Data.GetDate(sender);
            }
            catch (System.Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);

            }
        }
    }

    #region data

    public class FENDARAData : BaseFunction
    {
        public FENDARAData()
            : base()
        {

        }

        public FENDARAData(Dictionary<string, object> DicGlobalPara)
            : base(DicGlobalPara)
        {

        }



        #region 获取表数据

        /// <summary>
        /// Runs the query through Connect2Proxy and always returns a DataSet; on any exception it
        /// returns an empty one, so callers never get null.
        /// </summary>
        public DataSet GetWBBEW(DataRow dwABPOS)
        {
            DataSet dsResult;
            DataSet dsRun = new DataSet();
            String strTableAcc = "WBBEW";
            String ART = dwABPOS["ART"].ToString().Trim();
            String CUST = dwABPOS["CUST"].ToString().Trim();
            String STAFF = dwABPOS["STAFF"].ToString().Trim();
            String FROMDNDATE = dwABPOS["FROMDNDATE"].ToString().Trim();
            String ENDDNDATE = dwABPOS["ENDDNDATE"].ToString().Trim();
            try
            {
                orlReadCommand = OracleDB.CreateCommand();
                // Only book codes '34' and '35' are kept, and MTR is signed and scaled: WBEWMTR
                // 12500 gives 12.5 for '34' and -12.5 for '35'. WBEWLP chars 1-2 must match
                // KSTKSTKRS and chars 3-6 must match KSTKST. The last test keeps rows whose first
                // WBEWLP char and numeric chars 3-6 appear together in KUNDVER. An empty :ART
                // makes the LIKE pattern '%%', which matches every non-null article.
                orlReadCommand.CommandText =
                "select " +
                  "WBEWBUCHDAT," +
                  "WBEWART," +
                  "WBEWFARBE, " +
                  "TRIM(DECODE(WBEWBS,'34',WBEWMTR,'35',-WBEWMTR)*0.001) AS MTR, " +
                  "B.KSTKSTKRS AS STAFF," +
                  "TO_NUMBER(B.KSTKST) AS CUSTID," +
                  "TRIM(B.KSTBEZ) AS CUSTOMER " +
                  "from wbbew A, KSTSTELL B " +
                  "where wbewlb = 'KS' AND A.WBEWMANDANT = B.KSTMANDANT " +
                  "AND SUBSTR(A.WBEWLP,1,2) = B.KSTKSTKRS " +
                  "AND SUBSTR(WBEWLP,3,4) = B.KSTKST " +
                  "AND WBEWBS IN ('34','35') " +
                  "AND (A.WBEWBUCHDAT >= " +
                  ":FROMDNDATE AND " +
                  " A.WBEWBUCHDAT <= " +
                  ":ENDDNDATE" +
                  ") " +
                  "AND A.WBEWART LIKE '%' || " +
                  ":ART" +
                  " || '%' " +
                  "AND (B.KSTKSTKRS = " +
                  ":STAFF OR :STAFF = 'AA' ) " +
                  "AND (B.KSTKST = " +
                  ":CUST OR :CUST = '0000' ) " +
                  "AND " +
                  " (SUBSTR(WBEWLP,1,1),TO_NUMBER(SUBSTR(WBEWLP,3,4))) IN " +
                  "(SELECT DISTINCT TRIM(KDVVB),TO_NUMBER(KDVKUNDNR) " +
                  " FROM KUNDVER WHERE TRIM(KDVVB) IS NOT NULL)";
                orlReadCommand.Parameters.Add("FROMDNDATE", OracleType.VarChar).Value = FROMDNDATE;
                orlReadCommand.Parameters.Add("ENDDNDATE", OracleType.VarChar).Value = ENDDNDATE;
                orlReadCommand.Parameters.Add("ART", OracleType.VarChar).Value = ART;
                // :STAFF and :CUST each appear twice in the text; both uses bind to the one named
                // parameter.
                orlReadCommand.Parameters.Add("STAFF", OracleType.VarChar).Value = STAFF;
                orlReadCommand.Parameters.Add("CUST", OracleType.VarChar).Value = CUST;
                dsResult = Connect2Proxy(orlReadCommand);
                if (dsResult.Tables.Count > 0)
                {
                    dsResult.Tables[0].TableName = strTableAcc;
                    byte[] buffer;
                    String result;
                    foreach (DataRow dwResult in dsResult.Tables[strTableAcc].Rows)
                    {
                        // Reads each char of CUSTOMER back as one byte through ISO-8859-1 and
                        // decodes those bytes as gb2312, rebuilding the Chinese customer name.
                        buffer = System.Text.Encoding.GetEncoding("ISO-8859-1").GetBytes(dwResult["CUSTOMER"].ToString().Trim());
                        result = System.Text.Encoding.GetEncoding("gb2312").GetString(buffer);
                        dwResult["CUSTOMER"] = result;
                    }
                }
                // Merging into dsRun gives an empty set rather than null when the proxy returned
                // no tables.
                dsRun.Merge(dsResult);
            }
            catch (System.Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }




            return dsRun;
        }

        #endregion

        #region  create brand new order
        /// <summary>
        /// Wraps GetWBBEW in a fresh DataSet; any error is traced and an empty set is returned.
        /// </summary>
        public DataSet BuildFENDARAData(DataRow dwUI)
        {
            DataSet dsReturn = new DataSet();
            DataSet dssrc = new DataSet();
            try
            {
                dssrc = GetWBBEW(dwUI);
                dsReturn.Merge(dssrc);
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }

            return dsReturn;
        }
        #endregion
    }

    #endregion

    #region report

    class FENDARAReport : BaseReport
    {
        //<summary>
        //OracleConnection
        //</summary>
        public OracleConnection OracleDB;
        public OracleCommand orlReadCommand = new OracleCommand();
        public IntexReptServBLClient proxy;
        Dictionary<string, object> dicParamater;

        public DataSet dsResult;

        public DataSet setUI = new DataSet();

        private string ABPAUFFKRS;
        private string ABPAUFFLFD;
        private string ABPAUFFPOS;
        private string DocType;

        private string strCompany;
        private string strExcelFile;

        string CellName = "";
        string CellValue = "";

        private Dictionary<String, int> qpplan = new Dictionary<String, int>();

        public FENDARAReport()
            : base()
        {
        }

        /// <summary>
        /// Needs the keys "Company" and "ExcelFile"; Root falls back to C:\IntexReport when
        /// "ROOTDRIVE" is absent.
        /// </summary>
        public FENDARAReport(Dictionary<string, object> dicParamater)
            : base(dicParamater)
        {
            strCompany = dicParamater["Company"].ToString().Trim();
            strExcelFile = dicParamater["ExcelFile"].ToString().Trim();
            if (dicParamater.ContainsKey("ROOTDRIVE"))
            {
                Root = dicParamater["ROOTDRIVE"].ToString();
            }
            else
                Root = "C:\\IntexReport";
        }

        #region Excel

        #region Report Excel
        /// <summary>
        /// Copies the WBBEW table into a table with fixed string columns so the sheet gets a known
        /// column order, then writes it from row 2, column 1.
        /// </summary>
        public void FillInExcelData(DataSet setSoruce, int xStart = 2, int yStart = 1)
        {
            try
            {
                DataTable tableSource = setSoruce.Tables["WBBEW"];

                DataTable tableReset = new DataTable();
                tableReset.Columns.Add("WBEWBUCHDAT", typeof(string));
                tableReset.Columns.Add("WBEWART", typeof(string));
                tableReset.Columns.Add("WBEWFARBE", typeof(string));
                tableReset.Columns.Add("MTR", typeof(string));
                tableReset.Columns.Add("STAFF", typeof(string));
                tableReset.Columns.Add("CUSTID", typeof(string));
                tableReset.Columns.Add("CUSTOMER", typeof(string));

                // MissingSchemaAction.Ignore drops any source column not listed above and fills
                // the rest by name. If the WBBEW table is absent, Merge throws and the catch
                // traces it.
                tableReset.Merge(tableSource, false, System.Data.MissingSchemaAction.Ignore);
                exAgent.DataTableToExcel(tableReset, 2, 1);

                int RowCount = tableReset.Rows.Count;
                //填入序列号
                exAgent.SetCellValue(1, 1, 1, false);
                // Data sits in rows 2 to RowCount+1, and column 4 is MTR; with 3 rows this
                // converts D2:D4 to numbers.
                exAgent.BatchConvert2Number(2, 4, RowCount + 1, 4);
                exAgent.SetCellValue(1, 1, "取样日期", false);
            }
            catch (System.Exception e)
            {
                Tracer.Error(e.StackTrace, e);

            }
        }
        #endregion Report


        #region WriteExcelReport
        public override void WriteExcelReport(string fileType)
        {
            try
            {
                //获取公司代码和保存路径
                strCompany = "EVBEREL";
                strExcelFile = "EVBEREL\\EVBERELReport.xls";
                this.Standard = "WB14KS";
                TemplatePath = Path.Combine(ReflectionStudio.Core.PathHelper.ApplicationPath, @"Report\EVBEREL\EVBERELReport.xls");




                // The file goes into a subfolder of Root made by SetFolder.
                destfolder = SetFolder(Root, "取样统计");

                // Month and day are zero-padded, so month 1 day 15 adds "0115" after the year.
                // Two exports on the same day get the same name and the later one replaces the
                // earlier file.
                string strDateTime = System.DateTime.Now.ToString("yyyyMMdd");
                String ordernumber = "取样统计" + strDateTime;

                exAgent.CheckWorkBook(ordernumber);

                ServerShareFile("", year, month, ordernumber, fileType);

            }
            catch (System.Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);

            }
        }
        #endregion

        #region generate report based on the config
        ///Generate Standard Report
        ///内销使用年月在存入共享的路径中
        private void ServerShareFile(string KRS, string year, string month, string ordernumer, string fileType)
        {

            String destfile = "";
            try
            {
                // Final path in destfolder; CreateFile returns the temporary path the agent saved
                // to.
                filename = destfolder + "\\" + ordernumer + ".xls";
                // Create Excel Report using Excel COM Interface
                destfile = CreateFile(ordernumer);

                // File.Move fails if the target exists, so once the new file is there any earlier
                // file with the same name is removed first.
                if (File.Exists(destfile) && File.Exists(filename))
                {
                    File.Delete(filename);
                }
                // When CreateFile failed and returned "", File.Move throws ArgumentException,
                // which is caught, and Excel is not opened.
                File.Move(destfile, filename);
                if (fileType == "OpenExcel")
                    System.Diagnostics.Process.Start("EXCEL.EXE", filename);
            }
            catch (System.Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
            finally
            {
                // After a successful move destfile no longer exists, so this only removes a
                // temporary file left by a failed move.
                if (File.Exists(destfile))
                {
                    File.Delete(destfile);
                }

            }

        }

        /// <summary>
        /// 建立一个新的Excel文档
        /// </summary>
        /// <param name="orderno"></param>
        private String CreateFile(string orderno)
        {
            // Stays "" when opening the template or creating the sheet throws, and ServerShareFile
            // then skips the move.
            String destfile = "";
            try
            {
                //打开模版
                exAgent.Open(TemplatePath);
                //设置其它Excel参数
                exAgent.Company = this.strCompany;
                exAgent.strExcelFile = this.strExcelFile;
                // The new sheet is named after the report name with ".xls", and the agent's
                // FileName afterwards gives the saved temporary path.
                exAgent.CreateNewSheet(orderno + ".xls", this.Standard, orderno, "", "");
                destfile = exAgent.FileName;



                // Fill Content In Excel
                exAgent.SetCurrentSheet(1);

                // dsSource is the form's setUI, assigned in btnEXCEL_Click before WriteExcelReport
                // runs.
                FillInExcelData(dsSource, 3, 1);
                //存盘
                exAgent.Save("");
                exAgent.Close();

            }
            catch (System.Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);

            }
            return destfile;

        }



        #endregion
        #endregion
    }
    #endregion
}
