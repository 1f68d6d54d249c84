// Stand-in for Xamarin.Forms.DataGrid (DataGrid): a grid holding its columns and rows (the items of ItemsSource, sorted by SortedColumnIndex), with the selected row and pull-to-refresh; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.Forms.DataGrid
{
    public class DataGrid : Grid
    {
        #region Bindable properties

        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(DataGrid), null);

        public static readonly BindableProperty ColumnsProperty =
            BindableProperty.Create(nameof(Columns), typeof(ColumnCollection), typeof(DataGrid), null);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(DataGrid), null, BindingMode.TwoWay,
                coerceValue: (b, v) =>
                {
                    if (!((DataGrid)b).SelectionEnabled && v != null)
                        throw new InvalidOperationException("Datagrid must be SelectionEnabled=true to set SelectedItem");
                    return v;
                });

        public static readonly BindableProperty SelectionEnabledProperty =
            BindableProperty.Create(nameof(SelectionEnabled), typeof(bool), typeof(DataGrid), true,
                propertyChanged: (b, o, n) =>
                {
                    var self = (DataGrid)b;
                    if (!(bool)n && self.SelectedItem != null)
                        self.SelectedItem = null;
                });

        public static readonly BindableProperty IsRefreshingProperty =
            BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(DataGrid), false, BindingMode.TwoWay);

        public static readonly BindableProperty RefreshingEnabledProperty =
            BindableProperty.Create(nameof(RefreshingEnabled), typeof(bool), typeof(DataGrid), true);

        public static readonly BindableProperty PullToRefreshCommandProperty =
            BindableProperty.Create(nameof(PullToRefreshCommand), typeof(ICommand), typeof(DataGrid), null);

        public static readonly BindableProperty RowHeightProperty =
            BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(DataGrid), 40);

        public static readonly BindableProperty HeaderHeightProperty =
            BindableProperty.Create(nameof(HeaderHeight), typeof(int), typeof(DataGrid), 40);

        public static readonly BindableProperty HasUnevenRowsProperty =
            BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(DataGrid), false);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(DataGrid), Color.Black);

        public static readonly BindableProperty HeaderBackgroundProperty =
            BindableProperty.Create(nameof(HeaderBackground), typeof(Color), typeof(DataGrid), Color.White);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(DataGrid), 13.0);

        public static readonly BindableProperty HeaderFontSizeProperty =
            BindableProperty.Create(nameof(HeaderFontSize), typeof(double), typeof(DataGrid), 13.0);

        public static readonly BindableProperty AscendingIconStyleProperty =
            BindableProperty.Create(nameof(AscendingIconStyle), typeof(Style), typeof(DataGrid), null);

        public static readonly BindableProperty DescendingIconStyleProperty =
            BindableProperty.Create(nameof(DescendingIconStyle), typeof(Style), typeof(DataGrid), null);

        public static readonly BindableProperty RowsBackgroundColorPaletteProperty =
            BindableProperty.Create(nameof(RowsBackgroundColorPalette), typeof(IColorProvider), typeof(DataGrid), null);

        public static readonly BindableProperty SortedColumnIndexProperty =
            BindableProperty.Create(nameof(SortedColumnIndex), typeof(SortData), typeof(DataGrid), null);

        #endregion

        public DataGrid()
        {
            Columns = new ColumnCollection();
            RowsBackgroundColorPalette = new PaletteCollection { Color.White };
        }

        #region Properties

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public ColumnCollection Columns
        {
            get { return (ColumnCollection)GetValue(ColumnsProperty); }
            set { SetValue(ColumnsProperty, value ?? new ColumnCollection()); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public bool SelectionEnabled
        {
            get { return (bool)GetValue(SelectionEnabledProperty); }
            set { SetValue(SelectionEnabledProperty, value); }
        }

        public bool IsRefreshing
        {
            get { return (bool)GetValue(IsRefreshingProperty); }
            set { SetValue(IsRefreshingProperty, value); }
        }

        public bool RefreshingEnabled
        {
            get { return (bool)GetValue(RefreshingEnabledProperty); }
            set { SetValue(RefreshingEnabledProperty, value); }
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

        public int HeaderHeight
        {
            get { return (int)GetValue(HeaderHeightProperty); }
            set { SetValue(HeaderHeightProperty, value); }
        }

        public bool HasUnevenRows
        {
            get { return (bool)GetValue(HasUnevenRowsProperty); }
            set { SetValue(HasUnevenRowsProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public Color HeaderBackground
        {
            get { return (Color)GetValue(HeaderBackgroundProperty); }
            set { SetValue(HeaderBackgroundProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public double HeaderFontSize
        {
            get { return (double)GetValue(HeaderFontSizeProperty); }
            set { SetValue(HeaderFontSizeProperty, value); }
        }

        public Style AscendingIconStyle
        {
            get { return (Style)GetValue(AscendingIconStyleProperty); }
            set { SetValue(AscendingIconStyleProperty, value); }
        }

        public Style DescendingIconStyle
        {
            get { return (Style)GetValue(DescendingIconStyleProperty); }
            set { SetValue(DescendingIconStyleProperty, value); }
        }

        public IColorProvider RowsBackgroundColorPalette
        {
            get { return (IColorProvider)GetValue(RowsBackgroundColorPaletteProperty); }
            set { SetValue(RowsBackgroundColorPaletteProperty, value); }
        }

        public SortData SortedColumnIndex
        {
            get { return (SortData)GetValue(SortedColumnIndexProperty); }
            set { SetValue(SortedColumnIndexProperty, value); }
        }

        #endregion

        #region Rows

        /// <summary>The rows shown now: the items of ItemsSource, ordered by the sorted column when it can sort.</summary>
        public IReadOnlyList<object> Rows
        {
            get
            {
                var source = ItemsSource;
                if (source == null)
                    return new object[0];
                var items = source.Cast<object>().ToList();
                var sort = SortedColumnIndex;
                if (sort == null || sort.Order == SortingOrder.None || sort.Index < 0 || sort.Index >= Columns.Count)
                    return items;
                var column = Columns[sort.Index];
                if (!column.IsSortable)
                    return items;
                Func<object, object> key = item => GetValueByPath(item, column.PropertyName);
                return sort.Order == SortingOrder.Descending
                    ? items.OrderByDescending(key).ToList()
                    : items.OrderBy(key).ToList();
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
            var value = column.PropertyName != null ? GetValueByPath(item, column.PropertyName) : item;
            var label = new Label
            {
                Text = Convert.ToString(value, CultureInfo.InvariantCulture),
                FontSize = FontSize,
                HorizontalOptions = column.HorizontalContentAlignment,
                VerticalOptions = column.VerticalContentAlignment
            };
            return new ContentView { Content = label, BindingContext = item };
        }

        /// <summary>What a pull on the list does: IsRefreshing turns true, then PullToRefreshCommand runs.</summary>
        public void BeginRefresh()
        {
            var command = PullToRefreshCommand;
            if (!RefreshingEnabled || command == null || !command.CanExecute(null))
                return;
            IsRefreshing = true;
            command.Execute(null);
        }

        static object GetValueByPath(object item, string path)
        {
            object value = item;
            foreach (var part in path.Split('.'))
            {
                if (value == null || part.Length == 0)
                    break;
                var property = value.GetType().GetProperty(part, BindingFlags.Public | BindingFlags.Instance);
                value = property?.GetValue(value);
                if (property == null)
                    return null;
            }
            return value;
        }

        #endregion
    }
}
