using System.Windows.Controls;

namespace Labs.Filtering
{
    /// <summary>
    /// The grid of the report screens.
    /// </summary>
    public class FilteringDataGrid : DataGrid
    {
    }
}
