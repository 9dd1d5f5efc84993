/*
 * Hosts a molecular information browser as generic window content. The constructor binds the
 * result and information grids to ViewModel.Table, the structure image to ViewModel.SelectedImage
 * and the filter expander header to ViewModel.FilterHeader. Loaded then turns on result-grid
 * virtualization, hands each subcontrol its child view model and runs two startup commands. When
 * the filter raises an update, the first result cell is selected again.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Data;

namespace VALVARIA.Molecular
{
    /// <summary>
    /// MolecularInformationBrowser.xaml 的交互逻辑
    /// </summary>
    public partial class VALVARIAMolecularInformationBrowser : UserControl, IValvariaGenericWindowContent
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel",
            typeof(IValvariaViewModel),
            typeof(VALVARIAMolecularInformationBrowser),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Backed by a dependency property, so the bindings below, whose Source is this control,
        /// refresh whenever a new view model is assigned.
        /// </summary>
        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        public VALVARIAMolecularInformationBrowser()
        {
            InitializeComponent();
            Result.SetGridBinding("ViewModel.Table");
            Information.SetGridBinding("ViewModel.Table");
            this.Loaded += VALVARIAMolecularInformationBrowser_Loaded;

            // Set in code with Source = this, so the path resolves through this control's
            // ViewModel property rather than through the DataContext.
            BindingOperations.SetBinding(MolecularStructureImage,
                Image.SourceProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath("ViewModel.SelectedImage")
                });

            BindingOperations.SetBinding(FilterExpander,
                Expander.HeaderProperty,
                new Binding
                {
                    Source = this,
                    Path = new PropertyPath("ViewModel.FilterHeader")
                });

            Filter.UpdateFilterEvent += Filter_UpdateFilterEvent;
        }

        /// <summary>
        /// Each filter update moves the result grid's selection back to its first cell.
        /// </summary>
        private void Filter_UpdateFilterEvent(object sender,System.EventArgs e)
        {
            Result.SelectFirstCell();
        }

        private void VALVARIAMolecularInformationBrowser_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Result.SetVirtualization();
            // ViewModel must be set before the control loads, because it is dereferenced here
            // without a null check.
            BindingData();
            // Runs only after BindingData, so the child view models are already attached to the
            // subcontrols.
            ViewModel.RunCommand("GetResultCount", null);
            ViewModel.RunCommand("UpdateCommandState", null);
        }

        public bool CanClose()
        {
            // Closing is never refused.
            return true;
        }

        public Control GetUI()
        {
            return this;
        }

        public void BindingData()
        {
            var filtervm =
                ViewModel.Children.FirstOrDefault(
                    v => string.Equals(v.Type, MolecularViewModelType.MolecularFilterViewModel));
            // If no child has this Type, the subcontrol keeps its current view model; if several
            // do, FirstOrDefault takes the first.
            if (filtervm != null)
            {
                Filter.ViewModel = filtervm;
            }
            var resultvm = ViewModel.Children.FirstOrDefault(
                v => string.Equals(v.Type, MolecularViewModelType.MolecularFilterResultViewModel));
            if (resultvm != null)
            {
                Result.ViewModel = resultvm;
            }
            var infovm =
                ViewModel.Children.FirstOrDefault(
                    v => string.Equals(v.Type, MolecularViewModelType.VALVARIAMolecularInformationViewModel));
            if (infovm != null)
            {
                Information.ViewModel = infovm;
            }
        }
    }


}
