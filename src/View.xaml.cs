using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VALVARIA.Molecular
{
    public class VALVARIAMolecularInformationGrid : VALVARIACompositeEditorControl
    {
        public VALVARIAMolecularInformationGrid()
        {
            MainGrid.AllowRecordFiltering = false;
            MainGrid.AllowColumnChooser = false;
            MainGrid.AllowColumnReorder = false;

            MainGrid.HeadersVisibility = System.Windows.Controls.DataGridHeadersVisibility.Column;

            MainGrid.FilterHeaderVisibility = System.Windows.Visibility.Hidden;
            MainGrid.SortingMode = BelneLia.TorroRex.GridControls.SortingMode.None;

            this.Loaded += VALVARIAMolecularInformationGrid_Loaded;
        }

        private void VALVARIAMolecularInformationGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded, once the control is in the tree and after the grid settings above.
            MainGrid.SyncColumnsFilterVisibility();
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // Data is built whenever a new view model arrives; a null new value builds nothing.
            if (newValue != null)
            {
                newValue.BuildData();
            }
        }
    }

    /// <summary>
    /// Grid of the filter table. Raises ConditionChanged when the user changes a bound.
    /// </summary>
    public class MolecularFilterGridControl : VALVARIACompositeEditorControl
    {
        public event EventHandler ConditionChanged;

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // The handler goes through the filter view model's own commands onto its rows, and
            // the filter table is built here alone.
            if (oldValue != null)
            {
                oldValue.RunCommand("RemovePropertyChangedEventHandler", new PropertyChangedEventHandler(RawData_PropertyChanged));
            }
            if (newValue != null)
            {
                newValue.RunCommand("AddPropertyChangedEventHandler", new PropertyChangedEventHandler(RawData_PropertyChanged));
                newValue.BuildData();
            }
        }

        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ConditionChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Grid of the filter result, four molecules a row, each cell drawn as the molecule's picture
    /// above its composition.
    /// </summary>
    public class MolecularFilterResultGrid : VALVARIACompositeEditorControl
    {
        public MolecularFilterResultGrid()
        {
            MainGrid.SelectionUnit = DataGridSelectionUnit.Cell;
            MainGrid.SelectionMode = DataGridSelectionMode.Single;
            MainGrid.CurrentCellChanged += MainGrid_CurrentCellChanged;
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // The template is read when the table is first built, so it goes first.
            if (newValue != null)
            {
                newValue.RunCommand("setimagecelltemplate", CreateCellTemplate());
                newValue.BuildData();
            }
        }

        private static ControlTemplate CreateCellTemplate()
        {
            // Both converters read the cell itself, which is the templated control's DataContext.
            var picture = new FrameworkElementFactory(typeof(Image));
            picture.SetBinding(Image.SourceProperty, new Binding { Converter = new ImageSourceConverter() });
            var composition = new FrameworkElementFactory(typeof(TextBlock));
            composition.SetBinding(TextBlock.TextProperty, new Binding { Converter = new TextSourceConverter() });
            composition.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.AppendChild(picture);
            panel.AppendChild(composition);
            return new ControlTemplate(typeof(Control)) { VisualTree = panel };
        }

        public void SetVirtualization()
        {
            MainGrid.EnableRowVirtualization = true;
        }

        public void SelectFirstCell()
        {
            if (MainGrid.Items.Count > 0 && MainGrid.Columns.Count > 0)
            {
                MainGrid.CurrentCell = new DataGridCellInfo(MainGrid.Items[0], MainGrid.Columns[0]);
                MainGrid.SelectedCells.Clear();
                MainGrid.SelectedCells.Add(MainGrid.CurrentCell);
            }
        }

        private void MainGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            var row = MainGrid.CurrentCell.Item as BindingDataRow;
            if (row == null || MainGrid.CurrentCell.Column == null || ViewModel == null)
            {
                return;
            }

            // The molecule's index in the result: the row's tag holds the offset of its first
            // molecule, and the column's tag the molecule's place in the row.
            IDataCell cell = row[MainGrid.Columns.IndexOf(MainGrid.CurrentCell.Column)];
            var tag = (VALVARIADataTag)((VALVARIADataRecord)row.DataItem).Tag;
            int index = (int)tag.CustomizedObject + (int)cell.Column.Tag;
            ViewModel.RunCommand("changeimage", index);
            ViewModel.RunCommand("changemolecularinfo", index);
        }
    }
}
