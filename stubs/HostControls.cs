// Stand-in for the host program's grid and shell libraries (BelneLia.TorroRex.GridControls,
// .GridControls.Bindings, .GridControls.Filter, the controls and screens of
// BelneLia.TorroRex.UI.Infrastructure, and BelneLia.Visualisation.CommonShell): a WPF DataGrid
// that shows a table of records, the editor control around it, and the screen base.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.Visualisation.CommonShell;
using Unity;

namespace BelneLia.TorroRex.GridControls.Filter
{
    public enum DataColumnFilterOperator
    {
        Equal,
        GreaterEqual,
        LessEqual
    }
}

namespace BelneLia.TorroRex.GridControls
{
    public enum SortingMode
    {
        None
    }

    public abstract class DataTable
    {
    }

    public abstract class DataRow
    {
        public static readonly Type StringType = typeof(string);
        public static readonly Type DoubleType = typeof(double);

        public abstract IDataCell this[int index] { get; }
    }

    public interface IDataCell
    {
        DataRow Row { get; }

        BindingDataColumn Column { get; }

        string ValueAsString { get; }

        string Mask { get; set; }

        string Tooltip { get; set; }
    }

    /// <summary>
    /// Shows the BindingDataTable bound to Table: a column per BindingDataColumn and a row per
    /// record. The grid never enters its own edit mode; an editable column's cells hold a TextBox.
    /// </summary>
    public class GridControl : DataGrid
    {
        public static readonly DependencyProperty TableProperty = DependencyProperty.Register("Table",
            typeof(DataTable), typeof(GridControl), new PropertyMetadata(null, OnTableChanged));

        public GridControl()
        {
            AutoGenerateColumns = false;
            IsReadOnly = true;
        }

        public bool AllowRecordFiltering { get; set; }

        public bool AllowColumnChooser { get; set; }

        public bool AllowColumnReorder
        {
            get { return CanUserReorderColumns; }
            set { CanUserReorderColumns = value; }
        }

        public Visibility FilterHeaderVisibility { get; set; }

        public SortingMode SortingMode { get; set; }

        /// <summary>
        /// The stand-in has no filter header: it draws the rows again once the input in hand is
        /// handled, so that values changed behind the grid show.
        /// </summary>
        public void SyncColumnsFilterVisibility()
        {
            Dispatcher.BeginInvoke(new Action(Items.Refresh));
        }

        private static void OnTableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (GridControl)d;
            var table = e.NewValue as BindingDataTable;
            grid.Columns.Clear();
            grid.ItemsSource = table == null ? null : table.Rows;
            for (int i = 0; table != null && i < table.Columns.Count; i++)
            {
                grid.Columns.Add(CreateColumn(table.Columns[i], "[" + i + "]"));
            }
        }

        private static DataGridColumn CreateColumn(BindingDataColumn column, string cellPath)
        {
            FrameworkElementFactory cell;
            if (column.NormalTemplate != null)
            {
                cell = new FrameworkElementFactory(typeof(Control));
                cell.SetValue(TemplateProperty, column.NormalTemplate);
                cell.SetBinding(DataContextProperty, new Binding(cellPath));
            }
            else if (column.IsReadOnly)
            {
                cell = new FrameworkElementFactory(typeof(TextBlock));
                cell.SetBinding(TextBlock.TextProperty, new Binding(cellPath + ".ValueAsString"));
                cell.SetBinding(ToolTipProperty, new Binding(cellPath + ".Tooltip"));
            }
            else
            {
                cell = new FrameworkElementFactory(typeof(TextBox));
                cell.SetBinding(TextBox.TextProperty, new Binding(cellPath + ".Value") { Mode = BindingMode.TwoWay });
            }
            cell.SetValue(HorizontalAlignmentProperty, column.CellContentHorizontalAlignment);
            return new DataGridTemplateColumn
            {
                Header = column.Header,
                Width = column.Width,
                CellTemplate = new DataTemplate { VisualTree = cell }
            };
        }
    }
}

namespace BelneLia.TorroRex.GridControls.Bindings
{
    /// <summary>
    /// A column showing the record value at its path, "[n]" for the record's n-th value.
    /// </summary>
    public class BindingDataColumn
    {
        public BindingDataColumn(string path)
        {
            Index = int.Parse(path.Trim('[', ']'), CultureInfo.InvariantCulture);
        }

        public int Index { get; }

        public string Header { get; set; }

        public Type DefaultDataType { get; set; }

        public double Width { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsColumnSelected { get; set; }

        public BindingMode BindingMode { get; set; }

        public object Tag { get; set; }

        public bool CanChangeVisibility { get; set; }

        public bool CanSorting { get; set; }

        public HorizontalAlignment CellContentHorizontalAlignment { get; set; }

        /// <summary>
        /// Draws the cell when set; its DataContext is the cell.
        /// </summary>
        public ControlTemplate NormalTemplate { get; set; }

        public string ValueDisplayFormat { get; set; }
    }

    /// <summary>
    /// The rows over ItemsSource, made again when it is set, reset or raises CollectionChanged.
    /// </summary>
    public class BindingDataTable : DataTable
    {
        private IEnumerable _itemsSource;

        public BindingDataTable(IEnumerable<BindingDataColumn> columns)
        {
            Columns = new List<BindingDataColumn>(columns);
        }

        public IList<BindingDataColumn> Columns { get; }

        public ObservableCollection<BindingDataRow> Rows { get; } = new ObservableCollection<BindingDataRow>();

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                if (_itemsSource is INotifyCollectionChanged oldSource)
                {
                    oldSource.CollectionChanged -= ItemsSource_CollectionChanged;
                }
                _itemsSource = value;
                if (_itemsSource is INotifyCollectionChanged newSource)
                {
                    newSource.CollectionChanged += ItemsSource_CollectionChanged;
                }
                Reset();
            }
        }

        public void Reset()
        {
            Rows.Clear();
            if (_itemsSource != null)
            {
                foreach (object item in _itemsSource)
                {
                    Rows.Add(new BindingDataRow(this, item));
                }
            }
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Reset();
        }
    }

    public class BindingDataRow : DataRow
    {
        private readonly List<BindingDataCell> _cells = new List<BindingDataCell>();

        public BindingDataRow(BindingDataTable table, object dataItem)
        {
            DataItem = dataItem;
            foreach (BindingDataColumn column in table.Columns)
            {
                _cells.Add(new BindingDataCell(this, column));
            }
        }

        public object DataItem { get; }

        public override IDataCell this[int index]
        {
            get { return _cells[index]; }
        }
    }

    public class BindingDataCell : IDataCell
    {
        public BindingDataCell(BindingDataRow row, BindingDataColumn column)
        {
            Row = row;
            Column = column;
        }

        public DataRow Row { get; }

        public BindingDataColumn Column { get; }

        public string Mask { get; set; }

        public string Tooltip { get; set; }

        private UI.Infrastructure.VALVARIADataRecord Record
        {
            get { return (UI.Infrastructure.VALVARIADataRecord)((BindingDataRow)Row).DataItem; }
        }

        /// <summary>
        /// An edit is stored in the record as the column's DefaultDataType; an empty text clears it.
        /// </summary>
        public object Value
        {
            get { return Record[Column.Index]; }
            set
            {
                Record[Column.Index] = value == null || value as string == string.Empty
                    ? null
                    : Convert.ChangeType(value, Column.DefaultDataType, CultureInfo.CurrentCulture);
            }
        }

        public string ValueAsString
        {
            get
            {
                string format = Mask ?? Column.ValueDisplayFormat;
                var formattable = Value as IFormattable;
                if (formattable != null && format != null)
                {
                    return formattable.ToString(format, CultureInfo.CurrentCulture);
                }
                return Convert.ToString(Value, CultureInfo.CurrentCulture);
            }
        }
    }
}

namespace BelneLia.Visualisation.CommonShell
{
    public class ScreenSubject
    {
    }

    public class ScreenState
    {
    }
}

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaGenericWindowContent
    {
        bool CanClose();

        Control GetUI();
    }

    /// <summary>
    /// A control around one GridControl, MainGrid; a change of ViewModel calls OnViewModelChanged.
    /// </summary>
    public class VALVARIACompositeEditorControl : UserControl
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel",
            typeof(IValvariaViewModel), typeof(VALVARIACompositeEditorControl),
            new UIPropertyMetadata(null, (d, e) => ((VALVARIACompositeEditorControl)d).OnViewModelChanged(
                (IValvariaViewModel)e.OldValue, (IValvariaViewModel)e.NewValue)));

        public VALVARIACompositeEditorControl()
        {
            Content = MainGrid;
        }

        public GridControl MainGrid { get; } = new GridControl();

        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public virtual void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
        }

        /// <summary>
        /// Binds MainGrid to the table at the path, read from this control.
        /// </summary>
        public void SetGridBinding(string path)
        {
            MainGrid.SetBinding(GridControl.TableProperty, new Binding(path) { Source = this });
        }
    }

    public class VALVARIAScreenSubject : ScreenSubject
    {
        public IValvariaViewModel ViewModel { get; set; }
    }

    /// <summary>
    /// A screen the host shows in its shell: its content, and the header the shell shows for it.
    /// </summary>
    public class VALVARIABasicScreen : ContentControl
    {
        public object Header { get; set; }

        public virtual void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
        }
    }

    public static class VALVARIAShellHelpers
    {
        /// <summary>
        /// The stand-in shell has no zoom: the screen gets a scale transform of one.
        /// </summary>
        public static void BindScreenZoomToScaleTransform(FrameworkElement screen)
        {
            screen.LayoutTransform = new ScaleTransform(1, 1);
        }
    }
}
