/*
 * Runs FENDARAData's query on a fresh SQLite file through the report-service client. The
 * constructor fills cost centres, customer links and stock movements. Each test then builds the UI
 * row of filters and reads the WBBEW table back sorted by date. The expected rows show the metres
 * divided by 1000 and signed by movement type, with staff and customer number taken from the
 * location.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.IO;
using System.Linq;
using System.Text;
using ProcessDomain;
using Xunit;

namespace WPFExcelReport.Tests
{
    public class QueryTests
    {
        /// <summary>
        /// GetTempFileName makes a new empty file per test instance, and the first GetData call
        /// creates the three tables in it.
        /// </summary>
        private IntexReptServBLClient proxy = new IntexReptServBLClient(Path.GetTempFileName());

        public QueryTests()
        {
            // Names go in as GB2312 bytes read as ISO-8859-1, one character per byte, and the
            // expected output has them back in Chinese.
            Insert("KSTSTELL", "00", "A1", "0012", Gb2312("华纺"));
            Insert("KSTSTELL", "00", "B2", "0034", Gb2312("纺织"));
            Insert("KSTSTELL", "00", "B2", "0056", Gb2312("无名"));
            Insert("KUNDVER", "A", "0012");
            Insert("KUNDVER", "B", "0034");
            // WBEWMANDANT, WBEWLB, WBEWLP, WBEWBS, WBEWBUCHDAT, WBEWART, WBEWFARBE, WBEWMTR
            Insert("WBBEW", "00", "KS", "A10012", "34", 20260105, "ART100", "RED", 1500);
            // Type 35 is the row whose metres come out negative: 250 gives -0.25, while type 34
            // keeps 1500 as 1.5.
            Insert("WBBEW", "00", "KS", "A10012", "35", 20260210, "ART200", "BLUE", 250);
            Insert("WBBEW", "00", "KS", "B20034", "34", 20260301, "ART100", "RED", 1200);
            // Left out: another location, another type, a customer missing from KUNDVER.
            Insert("WBBEW", "00", "XX", "A10012", "34", 20260106, "ART100", "RED", 100);
            Insert("WBBEW", "00", "KS", "A10012", "30", 20260107, "ART100", "RED", 100);
            Insert("WBBEW", "00", "KS", "B20056", "34", 20260108, "ART100", "RED", 100);
        }

        [Fact]
        public void OpenQueryGivesSignedMetresAndChineseNames()
        {
            Assert.Equal(new[]
            {
                "20260105 ART100 RED 1.5 A1 12 华纺",
                "20260210 ART200 BLUE -0.25 A1 12 华纺",
                "20260301 ART100 RED 1.2 B2 34 纺织",
            }, Query("", "0000", "AA", "20000000", "99999999").Select(row => string.Join(" ", row.ItemArray)));
        }

        /// <summary>
        /// Article 200 keeps ART200, so the code need not match whole; customer 0034 and staff A1
        /// match parts of the location; 20260301 is kept, so the end date is included.
        /// </summary>
        [Theory]
        [InlineData("200", "0000", "AA", "20000000", "99999999", "20260210")]
        [InlineData("", "0034", "AA", "20000000", "99999999", "20260301")]
        [InlineData("", "0000", "A1", "20000000", "99999999", "20260105 20260210")]
        [InlineData("", "0000", "AA", "20260201", "20260301", "20260210 20260301")]
        public void EachFilterKeepsItsRows(string art, string cust, string staff, string from, string end, string dates)
        {
            Assert.Equal(dates, string.Join(" ", Query(art, cust, staff, from, end).Select(row => row["WBEWBUCHDAT"])));
        }

        private IEnumerable<DataRow> Query(string art, string cust, string staff, string from, string end)
        {
            FENDARAData data = new FENDARAData();
            data.OracleDB = new OracleConnection();
            data.proxy = proxy;
            DataTable tableUI = new DataTable("UIData");
            foreach (string column in new[] { "ART", "CUST", "STAFF", "FROMDNDATE", "ENDDNDATE" })
            {
                tableUI.Columns.Add(column, typeof(string));
            }
            DataRow dwUI = tableUI.NewRow();
            dwUI.ItemArray = new object[] { art, cust, staff, from, end };
            return data.BuildFENDARAData(dwUI).Tables["WBBEW"].Rows.Cast<DataRow>().OrderBy(row => row["WBEWBUCHDAT"]);
        }

        /// <summary>
        /// Binds the values as :p0, :p1 and so on in order, so each call must give every column of
        /// its table in declared order.
        /// </summary>
        private void Insert(string table, params object[] values)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            for (int i = 0; i < values.Length; i++)
            {
                parameters["p" + i] = values[i];
            }
            proxy.GetData("insert into " + table + " values (:" + string.Join(", :", parameters.Keys) + ")", parameters);
        }

        private static string Gb2312(string name)
        {
            return Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(name));
        }
    }
}
