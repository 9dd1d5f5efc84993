/*
 * Builds and holds a small editable grid of filter ranges, one row per filterable quantity, and
 * turns the entered bounds into filter conditions. BuildData assembles a BindingDataTable whose
 * columns come from CreateBindingFields and whose rows are the records placed in RawData. The grid
 * edits those same records through two-way bindings on indexed paths. GetPropertyFilter and
 * GetFilterUnits later read the edited records back, so they return rows only after BuildData has
 * run. RunCommand is the outside entry point: it wires change handlers onto RawData, hands out the
 * conditions, or blanks the bounds, while ClearData detaches and empties everything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls;
using Microsoft.Practices.Composite.Events;
using Unity;
using BelneLia.TorroRex.GridControls.Filter;

namespace VALVARIA.Molecular
{
    /// <summary>
    /// View model that raises its own PropertyChanged for Table and RawData and identifies itself
    /// through the base Type as a filter view model.
    /// </summary>
    public class MolecularFilterViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {

        #region //Field

        /// <summary>
        /// Injected aggregator; the EventAggregator setter swaps it and moves event registration
        /// along with it.
        /// </summary>
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Grid table exposed to the view; null until BuildData runs and again after ClearData.
        /// </summary>
        private DataTable _table = null;

        /// <summary>
        /// Column positions inside each record's DataColumns: 0 holds the name, 1 the lower bound,
        /// 2 the upper bound and 3 the unit. CreateBindingFields, BuildBindingData,
        /// GetPropertyFilter and the Clear command all depend on this layout.
        /// </summary>
        private int _minvalueindex = 1;
        private int _maxvalueindex = 2;
        private int _unitindex = 3;
        // special raw data view for multi proeprties
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();


        #endregion

        #region //Ctor
        public MolecularFilterViewModel()
        {
            Type = MolecularViewModelType.MolecularFilterViewModel;

        }

        #endregion

        #region //InotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name and does nothing when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        #region //Property

        /// <summary>
        /// Filled by Unity property injection after construction rather than through the
        /// constructor.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get
            {
                return _eventAggregator;
            }
            set
            {
                // Only a different instance triggers the swap: events are unregistered from the
                // old aggregator before it is replaced and registered on the new one, and a null
                // on either side is skipped.
                if (_eventAggregator != value)
                {
                    if (_eventAggregator != null)
                        UnregisterEvents(_eventAggregator);
                    _eventAggregator = value;
                    if (_eventAggregator != null)
                        RegisterEvents(_eventAggregator);
                }
            }
        }

        private void UnregisterEvents(IEventAggregator aggregator)
        {
            
        }

        private void RegisterEvents(IEventAggregator aggregator)
        {
            
        }


        public DataTable Table
        {
            get
            {
                return _table;
            }
            private set
            {
                // Tears down the old table only when a different instance is assigned, so
                // assigning the same table leaves its rows intact.
                if (!ReferenceEquals(_table, value))
                {
                    BindingDataTable bindingTable = _table as BindingDataTable;
                    if (bindingTable != null)
                    {
                        // Captures the source before detaching it, so the rows are cleared only
                        // after the grid no longer observes them.
                        VALVARIADataCollection collection = bindingTable.ItemsSource as VALVARIADataCollection;
                        bindingTable.ItemsSource = null;
                        if (collection != null)
                            collection.Clear();
                        bindingTable.Reset();
                    }
                    _table = value;
                }


                // Raised on every assignment, even when the reference did not change, so the view
                // re-reads Table each time.
                OnPropertyChanged("Table");
            }
        }



        /// <summary>
        /// Collection of filter rows that the grid edits directly through its DataRecords;
        /// RunCommand attaches outside change handlers to it.
        /// </summary>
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

        #region // Method
        /// <summary>
        /// Rebuilds the grid from scratch and marks the view model clean; assigning Table releases
        /// the previous table first.
        /// </summary>
        public override void BuildData()
        {

            Table = BuildBindingData();
            IsDirty = false;
        }

        /// <summary>
        /// Returns four columns bound by index paths into each record's DataColumns, matching the
        /// layout held in the index fields.
        /// </summary>
        public IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> list = new List<BindingDataColumn>();
            // Each column starts at the default width and takes a saved width when
            // ColumnWidthSetting has an entry keyed by that column's index; for example, an entry
            // 1→120 widens only the Min column to 120.
            double columnwidth = VALVARIAPreDefineValue.DataColumnWidth;
            if (this.ColumnWidthSetting != null && this.ColumnWidthSetting.ContainsKey(0))
            {
                columnwidth = this.ColumnWidthSetting[0];
            }
            // Name column, bound to path [0]; it is read-only and the user cannot hide it.
            BindingDataColumn column = new BindingDataColumn("[0]")
            {
                    Header = string.Empty,
                    DefaultDataType = VALVARIADataRecord.StringType,
                    Width = columnwidth,
                    IsReadOnly = true,
                    IsColumnSelected = true,
                    BindingMode = System.Windows.Data.BindingMode.TwoWay,

                    Tag = "PropName",
                    CanChangeVisibility = false
                };

            list.Add(column);

            columnwidth = VALVARIAPreDefineValue.DataColumnWidth;
            if (this.ColumnWidthSetting != null && this.ColumnWidthSetting.ContainsKey(_minvalueindex))
            {
                columnwidth = this.ColumnWidthSetting[_minvalueindex];
            }
             // The path is built from the index, giving [1] for the lower bound. The column is
             // editable and typed as double, which GetPropertyFilter relies on when it reads the
             // value back.
             column = new BindingDataColumn("[" + _minvalueindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderMin,
                DefaultDataType = VALVARIADataRecord.DoubleType,
                Width = columnwidth,
                Tag = "MinValue",
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                CanSorting = false,
                CellContentHorizontalAlignment = System.Windows.HorizontalAlignment.Right
            };

            list.Add(column);


            columnwidth = VALVARIAPreDefineValue.DataColumnWidth;
            if (this.ColumnWidthSetting != null && this.ColumnWidthSetting.ContainsKey(_maxvalueindex))
            {
                columnwidth = this.ColumnWidthSetting[_maxvalueindex];
            }
             column = new BindingDataColumn("[" + _maxvalueindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderMax,
                DefaultDataType = VALVARIADataRecord.DoubleType,
                Width = columnwidth,
                Tag = "MaxValue",
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                CanSorting = false,
                CellContentHorizontalAlignment = System.Windows.HorizontalAlignment.Right
            };

            list.Add(column);

            columnwidth = VALVARIAPreDefineValue.DataColumnWidth;
            if (this.ColumnWidthSetting != null && this.ColumnWidthSetting.ContainsKey(_unitindex))
            {
                columnwidth = this.ColumnWidthSetting[_unitindex];
            }
            // The unit column is read-only; its text is filled in when the rows are built.
            column = new BindingDataColumn("[" + _unitindex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.ColumnHeaderUnit,
                DefaultDataType = VALVARIADataRecord.StringType,
                Width = columnwidth,
                Tag = "PropUnit",
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                CanSorting = false,
                CellContentHorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                IsReadOnly = true

            };
            list.Add(column);

            return list;
        }

        /// <summary>
        /// Creates the table, then empties and refills RawData with two fixed rows, so repeated
        /// builds never duplicate rows.
        /// </summary>
        public virtual DataTable BuildBindingData()
        {
            BindingDataTable resulttable = new BindingDataTable(CreateBindingFields());

            RawData.Clear();

            var unittable = _container.Resolve<IValvariaUnitTable>();
            IValvariaPropertyList propertylist = this.UnityContainer.Resolve<IValvariaPropertyList>();
            //build special raw data

            //create temperature record 
            VALVARIADataRecord record = new VALVARIADataRecord();
            // First row: its tag points to the Temperature property, and its CustomizedObject
            // becomes the field name of the conditions built from this row.
            VALVARIADataTag datatag = new VALVARIADataTag()
            {
                DataType = VALVARIADataColumnType.Temperature,
                Property = propertylist.Find("Temperature"),
                CustomizedObject = VALVARIAFilterName.fn_CR
            };
            // The unit text follows the current case: the case's unit set for the Temperature
            // property's dimension supplies the name shown in column 3.
            IValvariaUnitValue unitvalue = Case.CurrentUnits.GetUnitValueForDimension(datatag.Property.Units.Name);
            record.DataColumns.Add(VALVARIAFilterName.fn_CR);
            // Both bounds start as null, which GetPropertyFilter treats as no limit.
            record.DataColumns.Add(null);
            record.DataColumns.Add(null);
            record.DataColumns.Add(unitvalue.Name);
            record.Tag = datatag;
            RawData.DataRecords.Add(record);

            //create endpoint record 
            record = new VALVARIADataRecord();

            // Second row has no Property, so its unit is the fixed percent sign rather than one
            // looked up from the case.
            datatag = new VALVARIADataTag()
            {
                DataType = VALVARIADataColumnType.Temperature,
                CustomizedObject = VALVARIAFilterName.fn_cp
            };
            record.DataColumns.Add(VALVARIAFilterName.fn_cp);
            record.DataColumns.Add(null);
            record.DataColumns.Add(null);
            record.DataColumns.Add("%");
            record.Tag = datatag;
            RawData.DataRecords.Add(record);

            // The grid shows the same record objects held in RawData, so edits made in the grid
            // reach GetPropertyFilter without any copying.
            resulttable.ItemsSource = RawData.DataRecords;

            return resulttable;
        }
        protected void UpdateFontStyleDataCell(IDataCell iDataCell)
        {
            VALVARIAUtility.SetUserModifiableFontStyle(iDataCell);
        }
        /// <summary>
        /// Resolves the document from the container and returns its current case on every read.
        /// </summary>
        public IValvariaCase Case
        {
            get
            {
                IValvariaDocument doc = _container.Resolve<IValvariaDocument>();
                return doc.GetCurrentCase();
            }
            set
            {
            }
        }

        /// <summary>
        /// Turns each row's non-null bounds into conditions: the lower bound becomes GreaterEqual
        /// and the upper bound LessEqual, both on the field named by the row tag's
        /// CustomizedObject. A row with Min 300 and Max 500 gives two conditions, &gt;= 300 and
        /// &lt;= 500; a row with neither bound gives none.
        /// </summary>
        public ObservableCollection<VALVARIAItemFilterCondition> GetPropertyFilter()
        {
            ObservableCollection<VALVARIAItemFilterCondition> filters = new ObservableCollection<VALVARIAItemFilterCondition>();
            foreach (var item in RawData.DataRecords)
            {

                if (item.DataColumns[_minvalueindex] != null)
                {

                    VALVARIADataTag dt = item.Tag as VALVARIADataTag;

                    // The cell must hold a double here; any other type makes the as cast yield
                    // null and Value throw.
                    var value = (item.DataColumns[_minvalueindex] as double?).Value;

                    filters.Add(new VALVARIAItemFilterCondition
                    {
                        FieldName = dt.CustomizedObject.ToString(),
                        DataType = typeof(double),
                        Operand = value,
                        Operator = DataColumnFilterOperator.GreaterEqual,

                    });



                }

                if (item.DataColumns[_maxvalueindex] != null)
                {

                    VALVARIADataTag dt = item.Tag as VALVARIADataTag;

                    var value = (item.DataColumns[_maxvalueindex] as double?).Value;

                    filters.Add(new VALVARIAItemFilterCondition
                    {
                        FieldName = dt.CustomizedObject.ToString(),
                        DataType = typeof(double),
                        Operand = value,
                        Operator = DataColumnFilterOperator.LessEqual,

                    });
                }



            }
            return filters;


        }

        /// <summary>
        /// Returns one unit string per row in row order, read from the last column, which is the
        /// unit column at index 3.
        /// </summary>
        public List<string> GetFilterUnits()
        {
            List<string> units = new List<string>();
            foreach (var item in RawData.DataRecords)
            {
                units.Add(item.DataColumns.Last().ToString());

            }
            return units;
        }
        /// <summary>
        /// Converts an SI value into the named unit of the named dimension; if either the dimension
        /// or the unit cannot be found, the SI value is returned unchanged.
        /// </summary>
        public double ConvertSIToUnit(string dimensionname, string unitname, double sivalue)
        {

            var unittable = _container.Resolve<IValvariaUnitTable>();
            IValvariaUnitDimension propertyDimension = unittable.FindDimension(dimensionname);
            if (propertyDimension == null)
            {
                // return sivalue as Current unit
                return sivalue;

            }
            IValvariaUnitValue unitvalue = propertyDimension.FindValue(unitname);
            if (unitvalue == null)
            {
                // return sivalue as Current unit
                return sivalue;
            }
            return unitvalue.ConvertSIToThis(sivalue);
        }

        #endregion

        #region // Command Handle

        /// <summary>
        /// ItemsSource is detached before Table is set to null, so the setter finds no source to
        /// clear, and RawData is emptied explicitly afterwards.
        /// </summary>
        public override void ClearData()
        {
            BindingDataTable bindingTable = Table as BindingDataTable;
            if (bindingTable != null)
            {
                bindingTable.ItemsSource = null;
            }
            Table = null;
            RawData.Clear();
        }

        /// <summary>
        /// Dispatches on an exact, case-sensitive command name; unknown names and args of the wrong
        /// type are ignored.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (String.Equals("AddPropertyChangedEventHandler", commandname))
            {
                PropertyChangedEventHandler handler = args as PropertyChangedEventHandler;
                if (handler != null)
                {
                    RawData.PropertyChanged += handler;
                }
            }
            else if (String.Equals("RemovePropertyChangedEventHandler", commandname))
            {
                PropertyChangedEventHandler handler = args as PropertyChangedEventHandler;
                if (handler != null)
                {
                    RawData.PropertyChanged -= handler;
                }
            }
            else if (String.Equals("GetConditions", commandname))
            {
                // The caller supplies the list, and the conditions are appended to whatever it
                // already holds.
                List<VALVARIAItemFilterCondition> container = args as List<VALVARIAItemFilterCondition>;

                if (container != null)
                {
                   
                    container.AddRange(GetPropertyFilter());
                    
                }
            }
            else if (String.Equals("Clear", commandname))
            {
                // Blanks both bounds on every row but keeps the rows, names and units, so the next
                // GetPropertyFilter returns no conditions.
                foreach (var item in RawData.DataRecords)
                {
                    item.DataColumns[_maxvalueindex] = null;
                    item.DataColumns[_minvalueindex] = null;
                }
            }
        }
        #endregion
    }
}
