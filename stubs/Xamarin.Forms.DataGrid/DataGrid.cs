// Stand-in for Xamarin.Forms.DataGrid (DataGrid): a grid holding its columns and rows (the items of ItemsSource, sorted by SortedColumnIndex), with the selected row and pull-to-refresh; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.Forms.DataGrid
{
    public class DataGrid : Grid
    {
        #region Bindable properties

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(DataGrid), null);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(DataGrid), null, BindingMode.TwoWay);

        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(DataGrid), false, BindingMode.TwoWay);

        public static readonly BindableProperty PullToRefreshCommandProperty =
            BindableProperty.Create(nameof(PullToRefreshCommand), typeof(ICommand), typeof(DataGrid), null);

        public static readonly BindableProperty RowHeightProperty =
            BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(DataGrid), 40);

        #endregion

        #region Properties

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Columns and the plain properties after it only hold a value, while the library backs
        /// most of them with bindable properties that bindings can target.
        /// </summary>
        public ColumnCollection Columns { get; set; }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public bool SelectionEnabled { get; set; }

        public bool IsRefreshing
        {
            get { return (bool)GetValue(IsRefreshingProperty); }
            set { SetValue(IsRefreshingProperty, value); }
        }

        public ICommand PullToRefreshCommand
        {
            get { return (ICommand)GetValue(PullToRefreshCommandProperty); }
            set { SetValue(PullToRefreshCommandProperty, value); }
        }

        public int RowHeight
        {
            get { return (int)GetValue(RowHeightProperty); }
            set { SetValue(RowHeightProperty, value); }
        }

        public int HeaderHeight { get; set; }

        public bool HasUnevenRows { get; set; }

        public Color BorderColor { get; set; }

        public Color HeaderBackground { get; set; }

        public double FontSize { get; set; }

        public double HeaderFontSize { get; set; }

        public Style AscendingIconStyle { get; set; }

        public Style DescendingIconStyle { get; set; }

        public PaletteCollection RowsBackgroundColorPalette { get; set; }

        public SortData SortedColumnIndex { get; set; }

        #endregion

        #region Rows

        /// <summary>The rows shown now: the items of ItemsSource, ordered by the sorted column.</summary>
        public IReadOnlyList<object> Rows
        {
            get
            {
                var source = ItemsSource;
                if (source == null)
                    return new object[0];
                var items = source.Cast<object>().ToList();
                var sort = SortedColumnIndex;
                if (sort == null)
                    return items;
                var column = Columns[sort.Index];
                // Rows are sorted ascending only, anew on each read, while the library also sorts
                // descending and flips the order when a sortable header is tapped.
                return items.OrderBy(item => GetValueByPath(item, column.PropertyName)).ToList();
            }
        }

        /// <summary>
        /// The view of one cell: the column's CellTemplate, whose BindingContext is the row's PropertyName value (or the row
        /// when the column names no property), or else a Label with that value as text.
        /// </summary>
        public View CreateCell(object item, DataGridColumn column)
        {
            if (column.CellTemplate != null)
            {
                var content = column.CellTemplate.CreateContent() as View;
                var cell = new ContentView { Content = content };
                cell.BindingContext = column.PropertyName != null ? GetValueByPath(item, column.PropertyName) : item;
                return cell;
            }
            var value = GetValueByPath(item, column.PropertyName);
            var label = new Label
            {
                Text = Convert.ToString(value, CultureInfo.InvariantCulture)
            };
            return new ContentView { Content = label };
        }

        /// <summary>What a pull on the list does: IsRefreshing turns true, then PullToRefreshCommand runs.</summary>
        public void BeginRefresh()
        {
            IsRefreshing = true;
            PullToRefreshCommand.Execute(null);
        }

        static object GetValueByPath(object item, string path)
        {
            return item.GetType().GetProperty(path).GetValue(item);
        }

        #endregion
    }
}
