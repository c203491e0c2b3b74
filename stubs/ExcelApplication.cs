// Stand-in for Excel's application object, which can't be had here: ExcelAgent keeps one in _app
// and the report screen only hides it. The workbooks themselves are written with NPOI.
namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public bool Visible { get; set; }
    }
}
