// Stand-in for Xamarin.Forms.DataGrid (DataGridColumn, ColumnCollection, SortData): the column definitions of a DataGrid.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Xamarin.Forms.DataGrid
{
    public class DataGridColumn
    {
        public string Title { get; set; }

        public GridLength Width { get; set; }

        public string PropertyName { get; set; }

        public DataTemplate CellTemplate { get; set; }

        public bool SortingEnabled { get; set; }

        public LayoutOptions HorizontalContentAlignment { get; set; }
    }

    public class ColumnCollection : List<DataGridColumn>
    {
    }

    /// <summary>
    /// Only an index here; the library's SortData also holds ascending or descending order.
    /// </summary>
    public class SortData
    {
        public SortData(int index)
        {
            Index = index;
        }

        public int Index { get; }

        public static implicit operator SortData(int index)
        {
            return new SortData(index);
        }
    }
}
