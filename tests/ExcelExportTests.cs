/*
 * Checks the export end to end: builds the WBBEW table the query would return, runs it through
 * FENDARAData's agent and FENDARAReport, then reads the saved workbook back with NPOI. The test
 * exports twice on one day and expects one file. That file holds a header row and only the later
 * rows, with the metres as numbers and every other column as text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class ExcelExportTests
    {
        /// <summary>
        /// ROOTDRIVE is a new random folder under the temp path for each test instance, so it
        /// starts empty.
        /// </summary>
        private Dictionary<string, object> dicParamater = new Dictionary<string, object>
        {
            { "Company", "EVBEREL" },
            { "ExcelFile", "EVBEREL\\EVBERELReport.xls" },
            { "ROOTDRIVE", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) },
        };

        [Fact]
        public void ExportWritesTheRowsShownAndReplacesAnEarlierExportOfTheDay()
        {
            Export(new[] { "20260101", "ART9", "RED", "9", "A1", "12", "旧" });
            Export(new[] { "20260105", "ART100", "RED", "1.5", "A1", "12", "华纺" },
                new[] { "20260210", "ART200", "BLUE", "-0.25", "B2", "34", "纺织" });

            // Assert.Single fails if the first export left a file of its own, so one file means
            // the day's export is overwritten.
            string file = Assert.Single(Directory.GetFiles(Path.Combine((string)dicParamater["ROOTDRIVE"], "取样统计")));
            Assert.Equal("取样统计" + DateTime.Now.ToString("yyyyMMdd") + ".xls", Path.GetFileName(file));
            ISheet sheet;
            using (FileStream stream = File.OpenRead(file))
            {
                sheet = new HSSFWorkbook(stream).GetSheetAt(0);
            }
            Assert.Equal(new[] { "取样日期", "品种", "颜色", "米数", "业务员", "客户号", "客户" }, Values(sheet.GetRow(0)));
            // Only the metres cell comes back numeric, 1.5 as #1.5; the date and the customer
            // number 12 stay text.
            Assert.Equal(new[] { "20260105", "ART100", "RED", "#1.5", "A1", "12", "华纺" }, Values(sheet.GetRow(1)));
            Assert.Equal(new[] { "20260210", "ART200", "BLUE", "#-0.25", "B2", "34", "纺织" }, Values(sheet.GetRow(2)));
            // No fourth row: nothing past the two rows of the second export is written.
            Assert.Null(sheet.GetRow(3));
        }

        // As btnEXCEL_Click does it, with a table WBBEW as the query returns it.
        private void Export(params string[][] rows)
        {
            DataSet setUI = new DataSet();
            DataTable table = setUI.Tables.Add("WBBEW");
            foreach (string column in new[] { "WBEWBUCHDAT", "WBEWART", "WBEWFARBE", "MTR", "STAFF", "CUSTID", "CUSTOMER" })
            {
                table.Columns.Add(column, typeof(string));
            }
            foreach (string[] row in rows)
            {
                table.Rows.Add(row);
            }
            FENDARAData data = new FENDARAData(dicParamater);
            data.exAgent._app.Visible = false;
            FENDARAReport report = new FENDARAReport(dicParamater);
            report.dsSource = setUI;
            report.exAgent = data.exAgent;
            report.WriteExcelReport("OpenExcel");
        }

        // Numbers are shown as #number, so that the test sees which cells hold numbers.
        private static IEnumerable<string> Values(IRow row)
        {
            return row.Cells.Select(cell => cell.CellType == CellType.Numeric
                ? "#" + cell.NumericCellValue.ToString(CultureInfo.InvariantCulture)
                : cell.StringCellValue);
        }
    }
}
