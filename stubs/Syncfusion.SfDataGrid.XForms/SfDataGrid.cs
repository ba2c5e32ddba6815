// Stand-in for Syncfusion's SfDataGrid (Syncfusion.SfDataGrid.XForms), which no package registry
// here serves. Only the members PelbeTia calls, plus RowItems/RowBackground/DoubleTapRow for the
// host's text screen (the Android host's stand-in), which shows the rows instead of a renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    public enum SelectionMode { None, Single }

    public enum SelectionUnit { Row }

    public enum ColumnSizer { None, Auto, Star, LastColumnFill }

    public enum AutoGenerateColumnsMode { None, SmartReset }

    /// <summary>
    /// A grid of rows (the items of ItemsSource) shown in Columns. SelectedItem is cleared when its
    /// item leaves ItemsSource, whatever SelectionMode says (SelectionMode only matters to a user's
    /// touch).
    /// </summary>
    public class SfDataGrid : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            nameof(ItemsSource), typeof(object), typeof(SfDataGrid), null,
            propertyChanged: (b, o, n) => ((SfDataGrid)b).OnItemsSourceChanged(o, n));

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
            nameof(SelectedItem), typeof(object), typeof(SfDataGrid), null,
            propertyChanged: (b, o, n) => ((SfDataGrid)b).ClearLostSelection());

        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(
            nameof(SelectionMode), typeof(SelectionMode), typeof(SfDataGrid), SelectionMode.None);

        public static readonly BindableProperty SelectionUnitProperty = BindableProperty.Create(
            nameof(SelectionUnit), typeof(SelectionUnit), typeof(SfDataGrid), SelectionUnit.Row);

        public static readonly BindableProperty ColumnSizerProperty = BindableProperty.Create(
            nameof(ColumnSizer), typeof(ColumnSizer), typeof(SfDataGrid), ColumnSizer.None);

        public static readonly BindableProperty AutoGenerateColumnsProperty = BindableProperty.Create(
            nameof(AutoGenerateColumns), typeof(bool), typeof(SfDataGrid), true);

        public static readonly BindableProperty AutoGenerateColumnsModeProperty = BindableProperty.Create(
            nameof(AutoGenerateColumnsMode), typeof(AutoGenerateColumnsMode), typeof(SfDataGrid),
            AutoGenerateColumnsMode.SmartReset);

        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(
            nameof(RowHeight), typeof(double), typeof(SfDataGrid), 48d);

        public static readonly BindableProperty HeaderRowHeightProperty = BindableProperty.Create(
            nameof(HeaderRowHeight), typeof(double), typeof(SfDataGrid), 48d);

        public static readonly BindableProperty GridStyleProperty = BindableProperty.Create(
            nameof(GridStyle), typeof(DataGridStyle), typeof(SfDataGrid), null,
            defaultValueCreator: b => new DataGridStyle());

        public event EventHandler<GridDoubleTappedEventArgs> GridDoubleTapped;
        public event EventHandler<QueryRowStyleEventArgs> QueryRowStyle;

        public object ItemsSource { get => GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public SelectionUnit SelectionUnit { get => (SelectionUnit)GetValue(SelectionUnitProperty); set => SetValue(SelectionUnitProperty, value); }
        public ColumnSizer ColumnSizer { get => (ColumnSizer)GetValue(ColumnSizerProperty); set => SetValue(ColumnSizerProperty, value); }
        public bool AutoGenerateColumns { get => (bool)GetValue(AutoGenerateColumnsProperty); set => SetValue(AutoGenerateColumnsProperty, value); }
        public AutoGenerateColumnsMode AutoGenerateColumnsMode { get => (AutoGenerateColumnsMode)GetValue(AutoGenerateColumnsModeProperty); set => SetValue(AutoGenerateColumnsModeProperty, value); }
        public double RowHeight { get => (double)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public double HeaderRowHeight { get => (double)GetValue(HeaderRowHeightProperty); set => SetValue(HeaderRowHeightProperty, value); }
        public DataGridStyle GridStyle { get => (DataGridStyle)GetValue(GridStyleProperty); set => SetValue(GridStyleProperty, value); }

        /// <summary>The columns, in order (filled by &lt;datagrid:SfDataGrid.Columns&gt; or Columns.Add).</summary>
        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();

        // ---- For the host's text screen -------------------------------------------------------

        /// <summary>Host: the items of ItemsSource, in order, as a new list (empty when none).</summary>
        public IList RowItems()
        {
            var rows = new List<object>();
            if (ItemsSource is IEnumerable items && !(ItemsSource is string))
                foreach (var item in items)
                    rows.Add(item);
            return rows;
        }

        /// <summary>
        /// Host: the background of the row at 0-based <paramref name="index"/> in RowItems().
        /// Raises QueryRowStyle for that item and returns the Style.BackgroundColor the handler set,
        /// when it marked the event Handled; Color.Default (no colour of its own) otherwise.
        /// </summary>
        public Color RowBackground(int index)
        {
            var args = new QueryRowStyleEventArgs(RowItems()[index]);
            QueryRowStyle?.Invoke(this, args);
            return args.Handled ? args.Style.BackgroundColor : Color.Default;
        }

        /// <summary>
        /// Host: a double tap on the row at 0-based <paramref name="index"/> in RowItems(): selects
        /// the row (SelectedItem), then raises GridDoubleTapped with RowData = the item.
        /// </summary>
        public void DoubleTapRow(int index)
        {
            object item = RowItems()[index];
            SelectedItem = item;
            GridDoubleTapped?.Invoke(this, new GridDoubleTappedEventArgs(item));
        }

        // ---- Selection cleared with its item ---------------------------------------------------

        private void OnItemsSourceChanged(object oldSource, object newSource)
        {
            if (oldSource is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= OnItemsChanged;
            if (newSource is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += OnItemsChanged;
            // The selection survives a new source (or a change of it) only while its item is in it.
            ClearLostSelection();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => ClearLostSelection();

        private void ClearLostSelection()
        {
            if (SelectedItem != null && !RowItems().Contains(SelectedItem))
                SelectedItem = null;
        }
    }

    /// <summary>A column: shows the property MappingName of each row item under HeaderText.</summary>
    public class GridColumn : BindableObject
    {
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(
            nameof(HeaderText), typeof(string), typeof(GridColumn), "");

        public static readonly BindableProperty MappingNameProperty = BindableProperty.Create(
            nameof(MappingName), typeof(string), typeof(GridColumn), "");

        public static readonly BindableProperty IsHiddenProperty = BindableProperty.Create(
            nameof(IsHidden), typeof(bool), typeof(GridColumn), false);

        public static readonly BindableProperty WidthProperty = BindableProperty.Create(
            nameof(Width), typeof(double), typeof(GridColumn), double.NaN);

        public static readonly BindableProperty TextAlignmentProperty = BindableProperty.Create(
            nameof(TextAlignment), typeof(TextAlignment), typeof(GridColumn), TextAlignment.Center);

        public static readonly BindableProperty HeaderTextAlignmentProperty = BindableProperty.Create(
            nameof(HeaderTextAlignment), typeof(TextAlignment), typeof(GridColumn), TextAlignment.Center);

        public static readonly BindableProperty ColumnSizerProperty = BindableProperty.Create(
            nameof(ColumnSizer), typeof(ColumnSizer), typeof(GridColumn), ColumnSizer.None);

        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        public string MappingName { get => (string)GetValue(MappingNameProperty); set => SetValue(MappingNameProperty, value); }
        public bool IsHidden { get => (bool)GetValue(IsHiddenProperty); set => SetValue(IsHiddenProperty, value); }
        public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public TextAlignment TextAlignment { get => (TextAlignment)GetValue(TextAlignmentProperty); set => SetValue(TextAlignmentProperty, value); }
        public TextAlignment HeaderTextAlignment { get => (TextAlignment)GetValue(HeaderTextAlignmentProperty); set => SetValue(HeaderTextAlignmentProperty, value); }
        public ColumnSizer ColumnSizer { get => (ColumnSizer)GetValue(ColumnSizerProperty); set => SetValue(ColumnSizerProperty, value); }
    }

    /// <summary>A column showing its values as text.</summary>
    public class GridTextColumn : GridColumn
    {
    }

    /// <summary>The grid's look; pages derive from it to change the border width.</summary>
    public class DataGridStyle
    {
        public virtual float GetBorderWidth() => 1f;
    }

    /// <summary>The style of one row, as QueryRowStyle handlers set it.</summary>
    public class DataGridRowStyle
    {
        public Color BackgroundColor { get; set; } = Color.Default;
    }

    public class GridDoubleTappedEventArgs : EventArgs
    {
        public GridDoubleTappedEventArgs(object rowData) { RowData = rowData; }

        /// <summary>The item of the row tapped.</summary>
        public object RowData { get; }
    }

    public class QueryRowStyleEventArgs : EventArgs
    {
        public QueryRowStyleEventArgs(object rowData) { RowData = rowData; }

        /// <summary>The item of the row asked about.</summary>
        public object RowData { get; }

        public DataGridRowStyle Style { get; } = new DataGridRowStyle();

        /// <summary>Set true to have the grid use Style.</summary>
        public bool Handled { get; set; }
    }
}
