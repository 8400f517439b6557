using System.Windows.Controls;

namespace Labs.Filtering
{
    /// <summary>
    /// The grid of the screens; the screens use nothing beyond DataGrid.
    /// </summary>
    public class FilteringDataGrid : DataGrid
    {
    }
}
