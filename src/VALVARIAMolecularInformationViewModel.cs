using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Unity;

namespace VALVARIA.Molecular
{
    /// <summary>
    /// Supplies a read-only two-column Property/Value table for the molecule identified by CompId.
    /// It is rebuilt on the "changemolecularinfo" command.
    /// </summary>
    public class VALVARIAMolecularInformationViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {

        #region property member

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Definitions for the DataTable.
        /// In this case there are two columns Property and Value.
        /// </summary>
        private int _propindex = 0;

        /// <summary>
        /// Definitions for the DataTable.
        /// In this case there are two columns Property and Value.
        /// </summary>
        private int _valueindex = 1;

        [Dependency]
        public IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            set
            {

                // Assigning the same instance again does nothing. A new instance is detached from
                // the old aggregator before it is stored and registered.
                if (!ReferenceEquals(_eventAggregator, value))
                {
                    // remove
                    if (!ReferenceEquals(_eventAggregator, null))
                    {
                        UnregisterEvents(_eventAggregator);
                    }
                    // store
                    _eventAggregator = value;

                    // register
                    if (!ReferenceEquals(_eventAggregator, null))
                    {
                        RegisterEvents(_eventAggregator);
                    }

                }
            }
        }

        private void UnregisterEvents(IEventAggregator aggregator)
        {

        }

        private void RegisterEvents(IEventAggregator aggregator)
        {


        }

        IEventAggregator _eventAggregator;

        VALVARIAMcPropertyDisplayController _propDispController = new VALVARIAMcPropertyDisplayController();

        VALVARIADataCollection _rawData = new VALVARIADataCollection();

        /// <summary>
        /// Internal DataTable data storage.
        /// </summary>
        DataTable _table;

        /// <summary>
        /// Public access to the DataTable object.
        /// </summary>
        public DataTable Table
        {
            get { return _table; }
            // A replaced BindingDataTable has its ItemsSource detached before its data is cleared
            // and the table is reset.
            private set
            {
                // Only perform the actions if this really is truly a new value.
                if (!ReferenceEquals(_table, value))
                {
                    // If the value does already exist, then we unsubscribe its events and clear the data.
                    var oldTable = _table as BindingDataTable;
                    if (oldTable != null)
                    {
                        // Store the data reference for later clearance.
                        var rData = oldTable.ItemsSource as VALVARIADataCollection;
                        oldTable.ItemsSource = null;
                        // Remove all data tracking instances.
                        if (rData != null)
                        {
                            rData.Clear();
                        }
                        // Clear the DataTable with the reset method.
                        oldTable.Reset();
                    }
                    // That was not the case so we can store what we just got.
                    _table = value;
                }
                // Notify subscribers of change.
                OnPropertyChanged("Table");
            }
        }

        public VALVARIADataCollection RawData
        {
            get { return _rawData; }
            private set
            {
                _rawData = value;
                OnPropertyChanged("RawData");
            }
        }

        #endregion

        #region construct

        public VALVARIAMolecularInformationViewModel()
        {
            Type = MolecularViewModelType.VALVARIAMolecularInformationViewModel;
            CompId = string.Empty;
        }

        #endregion

        #region property

        public string CompId { get; set; }

        public IValvariaCase Case
        {
            // The current case is resolved on every read, so units always follow the active case.
            // Assigned values are ignored.
            get { return _container.Resolve<IValvariaDocument>().GetCurrentCase(); }
            set { }
        }

        private VALVARIAMcPropertyDisplayController PropDispController
        {
            get { return _propDispController; }
        }

        #endregion

        #region data building
        /// <summary>
        /// Builds and initializes the DataTable object with the corresponding information and data records.
        /// </summary>
        public override void BuildData()
        {
            // Build the binding data.
            Table = BuildBindingData();
            // A freshly built table matches its source, so the dirty flag is reset.
            IsDirty = false;
        }

        /// <summary>
        /// Method that returns a list of all the data columns defined for the DataTable object.
        /// </summary>
        public IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            var dataColumns = new List<BindingDataColumn>();
            double width = VALVARIAPreDefineValue.DataColumnWidth;
            // Saved widths are keyed by column index, and the default width is the fallback.
            if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(_propindex))
            {
                width = ColumnWidthSetting[_propindex];
            }
            // The binding path indexes the record's DataColumns. With _propindex 0, the path is
            // "[0]", the property name added first in BuildBindingData.
            var propertyColumn = new BindingDataColumn("[" + _propindex.ToString() + "]")
                          {
                             Header = VALVARIABasicScreensResource.TextPropertyColumn,
                             DefaultDataType = DataRow.StringType,
                             Width = width,
                             IsReadOnly = true, 
                             IsColumnSelected = true,
                             BindingMode = BindingMode.TwoWay,
                             Tag = VALVARIABasicScreensResource.TextPropertyColumn,
                             CanChangeVisibility = false,
                          };

            dataColumns.Add(propertyColumn);

            width = VALVARIAPreDefineValue.DataColumnWidth;
             if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(_valueindex))
             {
                 width = ColumnWidthSetting[_valueindex];
             }
             // With _valueindex 1, the path is "[1]", the value added second to each record.
             var valueColumn = new BindingDataColumn("[" + _valueindex.ToString() + "]")
             {
                 Header = VALVARIABasicScreensResource.ColumnHeaderValue,
                 DefaultDataType =DataRow.DoubleType,
                 Width = width,
                 Tag=VALVARIABasicScreensResource.ColumnHeaderValue,
                 BindingMode = BindingMode.TwoWay,
                 CanSorting = false,
                 CellContentHorizontalAlignment = HorizontalAlignment.Right,
                 IsReadOnly = true
             };

             dataColumns.Add(valueColumn);
            return dataColumns;
        }

        /// <summary>
        /// Root method that builds the entire DataTable object and returns the newly created instance.
        /// </summary>
        public virtual DataTable BuildBindingData()
        {
            // Create a new BindingDataTable and define its resulting columns based on CreateBindingFields.
            var dataTable = new BindingDataTable(CreateBindingFields());
            // populate data.
            RawData.Clear();

            // The case's temperature unit name is passed so temperature values come back in those
            // units.
            string tUnitName = Case.CurrentUnits.GetUnitValueForDimension("Temperature").Name;
            // An empty CompId yields a table with both columns but no rows.
            if (!string.IsNullOrEmpty(CompId))
            {
                var propdic = UnityContainer.Resolve<IValvariaCalculateAssay>().GetMCPropertyForMolecule(CompId, tUnitName);
                foreach (var item in propdic)
                {
                    // Properties the display controller rejects get no row.
                    if (PropDispController.CanDisplay(item.Key))
                    {
                        VALVARIADataRecord newrecord = new VALVARIADataRecord();
                        newrecord.DataColumns.Add(item.Key);
                        // The FEMPTY marker is stored as null rather than as a value in the Value
                        // column.
                        if (item.Value == VALVARIAPreDefineValue.FEMPTY)
                        {
                            newrecord.DataColumns.Add(null);
                        }
                        else
                        {
                            newrecord.DataColumns.Add(item.Value);
                        }
                        RawData.DataRecords.Add(newrecord);
                    }
                }
            }
            // This is assigned only after all records are added, because the loop below formats
            // the rows it produces.
            dataTable.ItemsSource = RawData.DataRecords;

            foreach (var row in dataTable.Rows)
            {
                // CetaneNumber always gets a fixed two-decimal mask. Every other row takes the
                // controller's mask for its property name.
                if (string.Equals(row[_propindex].ValueAsString, "CetaneNumber"))
                {
                    row[_valueindex].Mask = "f2";
                }
                else
                {
                    var name = row[_propindex].ValueAsString;
                    row[_valueindex].Mask = PropDispController.GetMask(name);
                }
                // The tooltip repeats the value cell's text.
                row[_valueindex].Tooltip = row[_valueindex].ValueAsString;
            }

            // Return the constructed DataTable
            return dataTable;
        }

        #endregion

        public override void RunCommand(string commandname, object arg)
        {
            // Null or empty names, unknown names, and "changemolecularinfo" with a null argument
            // are all ignored. Matching is case-sensitive.
            if (string.IsNullOrEmpty(commandname))
            {
                return;
            }
            if (string.Equals(commandname, "changemolecularinfo")
                && arg != null)
            {
                // The argument is converted with ToString, so any object whose text is the
                // component id works.
                ChangeMolecularInfo(arg.ToString());
            }
        }

        public void ChangeMolecularInfo(string cmpid)
        {
            // CompId must be set first, because BuildData reads it to pick the molecule.
            CompId = cmpid;
            BuildData();
        }
    }
}
