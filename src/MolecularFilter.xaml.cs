/*
 * Builds filter conditions from a class drop-down, a base-type drop-down and a condition grid, and
 * pushes them to the bound view model. Each selection change and each grid condition change calls
 * UpdateResult, unless CanUpdateResult is false. UpdateResult sends the condition list to the view
 * model as "GetConditions" and to its parent as "UpdateFilterResult". It then resyncs the grid's
 * column filter visibility and raises UpdateFilterEvent. The reset button clears the flag while it
 * resets both drop-downs, so only one update runs afterwards.
 */
using BelneLia.TorroRex.GridControls.Filter;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace VALVARIA.Molecular
{
    /// <summary>
    /// MolecularFilter.xaml 的交互逻辑
    /// </summary>
    public partial class MolecularFilter : UserControl
    {
        /// <summary>
        /// Default is null. The constructor binds FilterGrid's own view model to this property, so
        /// the grid and this control always use the same view model.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(MolecularFilter), new UIPropertyMetadata(null));

        /// <summary>
        /// When false, all three change handlers skip UpdateResult. It stays false through
        /// construction and is cleared during a reset to batch several changes into one update.
        /// </summary>
        public bool CanUpdateResult { get; set; }

        /// <summary>
        /// Index 0 is the "all" entry. Any other index i becomes class code i - 1 in UpdateResult,
        /// so "Naphthenes [HC]" at index 2 filters on Class = 1.
        /// </summary>
        private List<string> DisplayClassList = new List<string>()
        {
            VALVARIABasicScreensResource.TextClassAll,
            "Paraffins [HC]",
            "Naphthenes [HC]",
            "Aromatics [HC]",
            "Mercaptans [S1]",
            "Thiophene/Sulfide [S1]",
            "Thiophene/Sulfide [S2]",
            "Sulfoxides [S1Ox]",
            "Sulfur-Oxygen [S1Ox]",
            "Neutral Nitrogen [N1]",
            "Neutral Nitrogen [N2]",
            "Neutral Nitrogen-Sulfur [N1S1]",
            "Neutral Nitrogen-Oxygen [N1Ox]",
            "Basic Nitrogen [N1]",
            "Basic Nitrogen [N2]",
            "Basic Nitrogen-Sulfur [N1S1]",
            "Basic Nitrogen-Oxygen [N1Ox]",
            "Phenols [O1]",
            "Paraffinic acids [O2]",
            "Aromatic acids [O2]",
            "Olefins [HC]",
            "Nickel porphyrins [Ni]",
            "Vanadium porphyrins [VO]"
        };

        public MolecularFilter()
        {
            InitializeComponent();
            FilterGrid.SetGridBinding("ViewModel.Table");
            // The binding source is this control, so replacing ViewModel later also re-targets the
            // grid.
            BindingOperations.SetBinding(FilterGrid, VALVARIACompositeEditorControl.ViewModelProperty, new Binding
            {
                Source = this,
                Path = new PropertyPath("ViewModel")
            });
            FilterGrid.ConditionChanged += FilterGrid_ConditionChanged;

            // The initial selection is set before the handler is attached, so it does not trigger
            // an update.
            Class.ItemsSource = DisplayClassList;
            Class.SelectedIndex = 0;
            Class.SelectionChanged += Class_SelectionChanged;

            var baseTypeList = new List<string>()
            {
                VALVARIABasicScreensResource.TextBaseTypeMass,
                VALVARIABasicScreensResource.TextBaseTypeVol,
                VALVARIABasicScreensResource.TextBaseTypeMol
            };

            SubClass.ItemsSource = baseTypeList;
            SubClass.SelectedIndex = 0;
            SubClass.SelectionChanged += SubClass_SelectionChanged;

            // Set last, so updates can only start once every control is populated and wired.
            CanUpdateResult = true;
        }

        private void SubClass_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CanUpdateResult)
            {
                UpdateResult();
            }
        }

        private void Class_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CanUpdateResult)
            {
                UpdateResult();
            }
        }

        private void FilterGrid_ConditionChanged(object sender, EventArgs e)
        {
            if (CanUpdateResult)
            {
                UpdateResult();
            }
        }

        private void UpdateResult()
        {
            var conditions = new List<VALVARIAItemFilterCondition>();
            // Index 0 ("all") adds no class condition, and the list may then hold only the
            // base-type condition.
            if (Class.SelectedIndex > 0)
            {
                var filter = new VALVARIAItemFilterCondition
                {
                    FieldName = "Class",
                    Operator = DataColumnFilterOperator.Equal,
                    Operand = Class.SelectedIndex - 1
                };

                conditions.Add(filter);
            }

            // Only a missing selection (-1) skips this step. The operand is the displayed text,
            // whereas the class operand is a number.
            if (SubClass.SelectedIndex >= 0)
            {
                var filter = new VALVARIAItemFilterCondition
                {
                    FieldName = "Base Type",
                    Operator = DataColumnFilterOperator.Equal,
                    Operand = SubClass.SelectedValue.ToString()
                };

                conditions.Add(filter);
            }

            // The same list goes to both. The parent call is skipped when the view model has no
            // parent.
            ViewModel.RunCommand("GetConditions", conditions);
            ViewModel.Parent?.RunCommand("UpdateFilterResult", conditions);

            // Runs after the view model has received the new conditions.
            FilterGrid.MainGrid.SyncColumnsFilterVisibility();
            PublishUpdateFilterEvent();
        }

        public event EventHandler<EventArgs> UpdateFilterEvent;


        /// <summary>
        /// Does nothing when there are no subscribers. Subscribers are notified after every
        /// completed UpdateResult.
        /// </summary>
        public void PublishUpdateFilterEvent()
        {
            if (UpdateFilterEvent != null)
            {
                UpdateFilterEvent(this, new EventArgs());
            }
        }

        public IValvariaViewModel ViewModel
        {
            set { SetValue(ViewModelProperty, value); }
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
        }

        /// <summary>
        /// With the flag off, neither SelectedIndex assignment nor the "Clear" command causes its
        /// own update. After the reset, index 0 on SubClass still yields a "Base Type" condition in
        /// the final UpdateResult.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CanUpdateResult = false;
            Class.SelectedIndex = 0;
            SubClass.SelectedIndex = 0;
            ViewModel.RunCommand("Clear", null);
            CanUpdateResult = true;

            UpdateResult();
        }
    }
}
