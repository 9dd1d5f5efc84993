using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System.Windows;
using System.Windows.Controls;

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
}
