/*
 * Builds and exports a filtered list of molecular components for the assay held by the parent
 * view. BuildData first reads the filter conditions (cut range, composition, base type, class,
 * formula). It then asks the assay for component mass fractions within the cut range and drops
 * rows rejected by FilterMolecular or at most 0.00001 percent. The remaining rows go into _sources
 * and behind RawData, which the lazily built four-column Table binds to. RunCommand is the entry
 * point from the parent: it maps selected row indexes to component IDs, re-filters, reports counts
 * and starts one of three Excel exports. Each export runs on a worker thread behind a progress
 * window and reads _sources, so BuildData must have produced data first.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;

using BelneLia.TorroRex.GridControls.Filter;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;

using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using System.Windows.Controls;
using System.Windows.Data;
using FlexCel.Core;
using FlexCel.XlsAdapter;


namespace VALVARIA.Molecular
{
    /// <summary>
    /// View model for the filtered molecular grid; the same rows it shows in the grid are the ones
    /// its export methods write to Excel.
    /// </summary>
    public class MolecularFilterResultViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Column positions, used three ways: as the binding path "[n]", as each column's Tag, and
        /// as the key into ColumnWidthSetting. Component ID is 0, formula 1, structure 2 and
        /// composition 3.
        /// </summary>
        private int _compidindex = 0;
        private int _formulaindex = 1;
        private int _structureindex = 2;
        private int _compositionindex = 3;

        /// <summary>
        /// Running count of rows written by ExportExcelFile across all sheets of one export. It is
        /// reset at the start of ExportInWorkThreadBySheet and incremented with Interlocked, so the
        /// progress text reads as (n/total) over the whole workbook.
        /// </summary>
        private int sumCount;
        private IEventAggregator _eventAggregator = null;
        private DataTable _table;
        /// <summary>
        /// Molecules that passed the last BuildData, in assay order. The grid row index from the
        /// changeimage and changemolecularinfo commands is used directly as an index into this
        /// list, and every export reads it. It is null until BuildData gets past both early
        /// returns.
        /// </summary>
        private List<MolecularData> _sources;



        /// <summary>
        /// Current filter conditions. UpdateFilterResult replaces the whole collection;
        /// GetBaseType, GetCutRange, GetComposition, FilterMolecular and ExportExcelFile read it.
        /// </summary>
        private ObservableCollection<VALVARIAItemFilterCondition> _conditions = new ObservableCollection<VALVARIAItemFilterCondition>();

        /// <summary>
        /// Row collection bound to the grid. BuildData gives it a fresh provider instead of
        /// replacing the collection, so the binding held by Table stays attached.
        /// </summary>
        private NotifyCollection<VALVARIADataRecord> _rawData = new NotifyCollection<VALVARIADataRecord>(new MolecularDataProvider());

        /// <summary>
        /// Filter bounds last accepted by GetCutRange and GetComposition, null when no usable
        /// condition was found. In this class only ExportExcelFile reads them, writing them into
        /// the sheet header rows.
        /// </summary>
        public double? cutRangeMin = 0;
        public double? cutRangeMax = 0;
        public double? compositionMin = 0;
        public double? compositionMax = 0;

        /// <summary>
        /// Tags the instance with its view-model type; the event aggregator arrives afterwards
        /// through Unity property injection.
        /// </summary>
        public MolecularFilterResultViewModel()
        {
            Type = MolecularViewModelType.MolecularFilterResultViewModel;
        }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; the Table and RawData setters
        /// call it.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(property));
            }
        }


        /// <summary>
        /// Display order of class worksheets in SortWorkSheetByName. A sheet whose name contains
        /// one of these strings is moved to the front in this list's order, including split sheets
        /// such as a class name followed by 1 or 2. Sheets that match none stay behind them.
        /// </summary>
        private List<string> ClassTypes = new List<string>
        {
            "Paraffins [HC]" ,
            "Naphthenes [HC]",
            "Aromatics [HC]",
            "Mercaptans [S1]" ,
            "Thiophene/Sulfide [S1]" ,
            "Thiophene/Sulfide [S2]" ,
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
            "Vanadium porphyrins [VO]",
        };

        /// <summary>
        /// Injected by Unity through the Dependency attribute. Assigning the same instance again
        /// does nothing. Otherwise the old aggregator goes to UnregisterEvents before the new one
        /// goes to RegisterEvents, and a null on either side is skipped.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            set
            {
                if (_eventAggregator != value)
                {
                    if (_eventAggregator != null)
                    {
                        this.UnregisterEvents(_eventAggregator);
                    }

                    _eventAggregator = value;

                    if (_eventAggregator != null)
                    {
                        this.RegisterEvents(_eventAggregator);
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



        /// <summary>
        /// Each read resolves the current case from the document service, and the setter ignores
        /// assignments. The temperature unit names used for the cut range and for the TB values
        /// come from here.
        /// </summary>
        public IValvariaCase Case
        {
            get { return _container.Resolve<IValvariaDocument>().GetCurrentCase(); }
            set { }
        }

        public ObservableCollection<VALVARIAItemFilterCondition> Conditions
        {
            get { return _conditions; }
            set { _conditions = value; }
        }




        /// <summary>
        /// Assigning a different table first detaches the old BindingDataTable from its items
        /// source. It clears that source when it is a VALVARIADataCollection and resets the old
        /// table, so the discarded table holds no rows.
        /// </summary>
        public DataTable Table
        {
            get { return _table; }
            private set
            {
                if (_table != value)
                {

                    BindingDataTable bt = _table as BindingDataTable;
                    if (bt != null)
                    {
                        VALVARIADataCollection sourcedata = bt.ItemsSource as VALVARIADataCollection;

                        bt.ItemsSource = null; // Detach

                        if (sourcedata != null)
                        {
                            sourcedata.Clear();
                        }

                        bt.Reset();
                    }

                    _table = value;
                }

                // Raised even when the same table is assigned again, so bound views refresh either
                // way.
                this.OnPropertyChanged("Table");
            }
        }

        public NotifyCollection<VALVARIADataRecord> RawData
        {
            get { return _rawData; }
            private set
            {
                _rawData = value;
                this.OnPropertyChanged("RawData");
            }
        }

        /// <summary>
        /// Returns the operand of the last "Base Type" condition. When there is no such condition,
        /// or its operand is null, empty or not a string, it returns the mass display text. The
        /// result is display text; GetBaseTypeByDisplayText turns it into the key the assay
        /// expects.
        /// </summary>
        private string GetBaseType()
        {
            string basetype = null;

            if (Conditions != null && Conditions.Count > 0)
            {
                foreach (VALVARIAItemFilterCondition con in Conditions)
                {
                    if (con.FieldName.Equals("Base Type"))
                    {
                        basetype = con.Operand as string;
                    }
                }
            }

            if (string.IsNullOrEmpty(basetype))
            {
                basetype = VALVARIABasicScreensResource.TextBaseTypeMass; // default is mass basis
            }
            return basetype;
        }


        /// <summary>
        /// Rebuilds _sources and the grid rows from the parent's assay. When the parent holds no
        /// assay, or the assay returns no component info, it returns early and leaves the previous
        /// rows, _sources and IsDirty unchanged.
        /// </summary>
        public override void BuildData()
        {

            // A new provider on each build; RawData is switched to it only after _sources is
            // complete.
            MolecularDataProvider provider = new MolecularDataProvider();

            IValvariaAssay clickAssay = this.Parent.GetDataObject() as IValvariaAssay;

            if (clickAssay == null)
            {
                return;
            }

            IValvariaCalculateAssay caAssay = UnityContainer.Resolve<IValvariaCalculateAssay>();

            // Starting bounds: they stay in place when no cut-range condition narrows them, and
            // GetCutRange accepts only operands strictly between them.
            double ibp = -12345;
            double fbp = 12345;

            // GetCutRange must run first because it sets ibp and fbp for the assay query.
            // GetComposition only refreshes the composition fields used by the export header.
            this.GetCutRange(ref ibp, ref fbp);
            this.GetComposition();

            // The unit name is passed with ibp and fbp, which come straight from the conditions
            // without conversion here.
            string unit_Temperature = Case.CurrentUnits.GetUnitValueForDimension("Temperature").Name;

            string basetype = GetBaseType();

            IValvariaAssayMCCompInfo item =
            clickAssay.GetMCCompInfo(GetBaseTypeByDisplayText(basetype), ibp, fbp, unit_Temperature);

            if (item == null || item.MassFrac == null)
            {
                return;
            }

            // The row count comes from MassFrac; CompID, MolFormula and MolType are read with the
            // same index, so they are expected to be at least as long.
            int count = item.MassFrac.Count();

            _sources = new List<MolecularData>();

            for (int i = 0; i < count; i++)
            {
                // The fraction is stored as a percentage, e.g. 0.0025 becomes 0.25. index keeps
                // the position in the assay's full list, not the position in _sources.
                MolecularData md = new MolecularData
                {
                    index = i,
                    data = item.MassFrac[i] * 100,
                    compid = item.CompID[i],
                    formula = item.MolFormula[i],
                    moltype = item.MolType[i],
                };
                // A row is dropped when any composition, class or formula condition rejects it, or
                // when its percentage is at most 0.00001. For example, a fraction of 1e-8 gives
                // 1e-6 and is dropped.
                if (this.FilterMolecular(md, caAssay) == true || md.data <= 0.00001)
                {
                    continue;
                }
                _sources.Add(md);
            }


            provider.SetComposition(_sources);

            // Swapping the provider refreshes the bound rows without replacing RawData or Table.
            this.RawData.SetProvider(provider);

            // The table and its columns are built only once, on the first successful build; later
            // builds refresh rows only through RawData.
            if (this.Table == null)
            {
                this.Table = this.BuildBindingData();
            }


            // Cleared only when a build completes, not on the early returns.
            IsDirty = false;
        }

        /// <summary>
        /// Maps localized display text to the fixed keys "Mass", "Mol" or "Vol" passed to
        /// GetMCCompInfo; any other text falls back to "Mass".
        /// </summary>
        private string GetBaseTypeByDisplayText(string displayText)
        {
            if (string.Equals(displayText, VALVARIABasicScreensResource.TextBaseTypeMass))
            {
                return "Mass";
            }

            if (string.Equals(displayText, VALVARIABasicScreensResource.TextBaseTypeMol))
            {
                return "Mol";
            }

            if (string.Equals(displayText, VALVARIABasicScreensResource.TextBaseTypeVol))
            {
                return "Vol";
            }

            return "Mass"; // default is wtpct
        }

        /// <summary>
        /// Scans every cut-range condition. A GreaterEqual operand sets ibp and a LessEqual operand
        /// sets fbp, but only when it is a double strictly between -12345 and 12345; other
        /// operators are ignored, and when several conditions match, the last one wins. cutRangeMin
        /// and cutRangeMax mirror the accepted values and are null otherwise, while ibp and fbp
        /// then keep the caller's values.
        /// </summary>
        public void GetCutRange(ref double ibp, ref double fbp)
        {
            cutRangeMin = null;
            cutRangeMax = null;

            foreach (VALVARIAItemFilterCondition con in Conditions)
            {
                if (string.Equals(con.FieldName, VALVARIAFilterName.fn_CR))
                {
                    if (con.Operator == DataColumnFilterOperator.GreaterEqual)
                    {
                        // An operand boxed as another numeric type, such as int, fails the as
                        // double? cast and is ignored.
                        double? ibp1 = con.Operand as double?;
                        if (ibp1 != null && (ibp1.HasValue == true && ibp1.Value > -12345))
                        {
                            ibp = ibp1.Value;
                            cutRangeMin = ibp1.Value;
                        }
                    }
                    else if (con.Operator == DataColumnFilterOperator.LessEqual)
                    {
                        double? fbp1 = con.Operand as double?;
                        if (fbp1 != null && (fbp1.HasValue == true && fbp1.Value < 12345))
                        {
                            fbp = fbp1.Value;
                            cutRangeMax = fbp1.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same rules as GetCutRange for composition conditions, except that nothing is returned:
        /// only compositionMin and compositionMax change, and both start as null on each call.
        /// </summary>
        public void GetComposition()
        {
            compositionMin = null;
            compositionMax = null;

            foreach (VALVARIAItemFilterCondition con in Conditions)
            {
                if (string.Equals(con.FieldName, VALVARIAFilterName.fn_cp))
                {
                    if (con.Operator == DataColumnFilterOperator.GreaterEqual)
                    {
                        double? minValue = con.Operand as double?;
                        if (minValue != null && (minValue.HasValue == true && minValue.Value > -12345))
                        {
                            compositionMin = minValue.Value;
                        }
                    }
                    else if (con.Operator == DataColumnFilterOperator.LessEqual)
                    {
                        double? maxValue = con.Operand as double?;
                        if (maxValue != null && (maxValue.HasValue == true && maxValue.Value < 12345))
                        {
                            compositionMax = maxValue.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the molecule should be excluded. The first Composition, Class or
        /// FormulaString condition that does not match ends the scan, so a row is kept only when
        /// all such conditions match. Conditions with other field names are skipped, and an empty
        /// list keeps every row. Composition is tested against the percentage value, not the raw
        /// fraction.
        /// </summary>
        public bool FilterMolecular(MolecularData md, IValvariaCalculateAssay ca)
        {
            foreach (VALVARIAItemFilterCondition con in Conditions)
            {
                if (string.Equals(con.FieldName, "Composition"))
                {
                    if (con.IsMatchCondition(md.data))
                    {
                        continue;
                    }

                    return true;
                }

                else if (string.Equals(con.FieldName, "Class"))
                {
                    if (con.IsMatchCondition(md.moltype))
                    {
                        continue;
                    }

                    return true;
                }

                else if (string.Equals(con.FieldName, "FormulaString"))
                {
                    if (con.IsMatchCondition(md.formula))
                    {
                        continue;
                    }

                    return true;
                }

            }

            return false;
        }



        /// <summary>
        /// Builds the four read-only grid columns in index order. Each binding path is the index in
        /// brackets, e.g. "[3]" for composition. Each width comes from ColumnWidthSetting when it
        /// holds that index, otherwise the predefined default width.
        /// </summary>
        public IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> newcolumns = new List<BindingDataColumn>();
            //compid

            double widthcompid = VALVARIAPreDefineValue.DataColumnWidth;

            if (this.ColumnWidthSetting != null
                && this.ColumnWidthSetting.ContainsKey(_compidindex))
            {
                widthcompid = this.ColumnWidthSetting[_compidindex];
            }

            // The component ID column cannot be hidden by the user and starts selected.
            BindingDataColumn column = new BindingDataColumn("[" + _compidindex.ToString() + "]")
            {
                Header = "Component ID",
                DefaultDataType = DataRow.StringType,
                Width = widthcompid,
                IsReadOnly = true,
                IsColumnSelected = true,
                BindingMode = BindingMode.TwoWay,
           
                NormalTemplate = this.ColumnTemplate,
                Tag = _compidindex,
                CanChangeVisibility = false
            };

            newcolumns.Add(column);

            //formula


            double widthformula = VALVARIAPreDefineValue.DataColumnWidth;

            if (this.ColumnWidthSetting != null
                && this.ColumnWidthSetting.ContainsKey(_formulaindex))
            {
               widthformula = this.ColumnWidthSetting[_formulaindex];
            }

            // Formula and structure columns turn sorting off and right-align their content.
            BindingDataColumn formulacolumn = new BindingDataColumn("[" + _formulaindex.ToString() + "]")
            {
                Header = "Formula",
                DefaultDataType = DataRow.StringType,
                Width = widthformula,
                Tag = _formulaindex,
                BindingMode = BindingMode.TwoWay,
                CanSorting = false,
                CellContentHorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                NormalTemplate = this.ColumnTemplate,
                IsReadOnly = true
            };

            newcolumns.Add(formulacolumn);

            //structure

            double widthstructure = VALVARIAPreDefineValue.DataColumnWidth;

            if (this.ColumnWidthSetting != null
                && this.ColumnWidthSetting.ContainsKey(_structureindex))
            {
                widthstructure = this.ColumnWidthSetting[_structureindex];
            }


            BindingDataColumn structurecolumn = new BindingDataColumn("[" + _structureindex.ToString() + "]")
            {
                Header = "Structure",
                DefaultDataType = DataRow.StringType,
                Width =widthstructure,
                Tag = _structureindex,
                BindingMode = BindingMode.TwoWay,
                CanSorting = false,
                CellContentHorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                NormalTemplate = this.ColumnTemplate,
                IsReadOnly = true
            };


            newcolumns.Add(structurecolumn);

            //MolType

            double widthcomposition = VALVARIAPreDefineValue.DataColumnWidth;

            if (this.ColumnWidthSetting != null
                && this.ColumnWidthSetting.ContainsKey(_compositionindex))
            {
                widthcomposition = this.ColumnWidthSetting[_compositionindex];
            }


            // Sorting is enabled explicitly here. The standard "g3" format shows three significant
            // digits, e.g. 12.3456 is shown as 12.3.
            BindingDataColumn compositioncolumn = new BindingDataColumn("[" + _compositionindex.ToString() + "]")
            {
                Header = "Mass Composition",
                DefaultDataType = DataRow.StringType,
                Width = widthcomposition,
                Tag = _compositionindex,
                BindingMode = BindingMode.TwoWay,
                CanSorting = true,
                CellContentHorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                NormalTemplate = this.ColumnTemplate,
                IsReadOnly = true,
                ValueDisplayFormat = "g3"
            };


            newcolumns.Add(compositioncolumn);



            return newcolumns;
        }


        /// <summary>
        /// Wraps the new columns in a BindingDataTable whose items come from RawData, so rows
        /// follow each later provider swap.
        /// </summary>
        public virtual DataTable BuildBindingData()
        {
            BindingDataTable result = new BindingDataTable(this.CreateBindingFields())
            {
                ItemsSource = this.RawData
            };

            return result;
        }






        /// <summary>
        /// Template for the cells, set by the "setimagecelltemplate" command. The columns copy the
        /// value when CreateBindingFields runs, which happens only when Table is first built, so
        /// the template should be set before the first successful BuildData.
        /// </summary>
        public ControlTemplate ColumnTemplate
        {
            get;
            set;
        }




        /// <summary>
        /// Carries one sheet name and its rows into ExportExcelFile.
        /// </summary>
        public class VALVARIAMolecularThreadParameter
        {
            public VALVARIAMolecularThreadParameter()
            {

            }

            public KeyValuePair<string, List<MolecularDataEx>> McClass { get; set; }

        }

        /// <summary>
        /// Dispatches commands from the parent view by exact, case-sensitive name; an empty or
        /// unknown name does nothing.
        /// </summary>
        public override void RunCommand(string commandname, object arg)
        {
            if (string.IsNullOrEmpty(commandname))
            {
                return;
            }
            switch (commandname)
            {
                case "setimagecelltemplate":
                    {
                        this.ColumnTemplate = arg as ControlTemplate;
                        break;
                    }
                case "changeimage":
                    {
                        string molid = string.Empty;


                        // A null, negative or out-of-range index sends an empty ID. The parent
                        // receives the command in every case when it exists.
                        int? selectedindex = arg as int?; // arg must be int? type by design

                        if (selectedindex == null || selectedindex.Value < 0)
                        {
                            molid = string.Empty;
                        }
                        else
                        {
                            if (_sources.Count > selectedindex.Value)
                            {
                                molid = _sources[selectedindex.Value].compid;
                            }
                            else
                            {
                                molid = string.Empty;
                            }
                        }

                        // pass parameter
                        if (Parent != null)
                        {
                            Parent.RunCommand("changeimage", molid);
                        }
                        break;
                    }

                case "changemolecularinfo":
                    {
                        string molid = string.Empty;


                        // Same index-to-ID mapping as "changeimage", forwarded under its own
                        // command name.
                        int? selectedindex = arg as int?; // arg must be int? type by design

                        if (selectedindex == null || selectedindex.Value < 0)
                        {
                            molid = string.Empty;
                        }
                        else
                        {
                            if (_sources.Count > selectedindex.Value)
                            {
                                molid = _sources[selectedindex.Value].compid;
                            }
                            else
                            {
                                molid = string.Empty;
                            }
                        }

                        // pass parameter
                        if (Parent != null)
                        {
                            Parent.RunCommand("changemolecularinfo", molid);
                        }
                        break;
                    }

                case "UpdateFilterResult":
                    {
                        UpdateFilterResult(arg);
                        break;
                    }
                case "GetResultCount":
                    {
                        GetResultCount(arg);
                        break;
                    }
                case "Export":
                    {
                        // The argument's text is used as the target file path.
                        Export(arg.ToString());
                        break;
                    }
                case "ExportByWorkbook":
                    {
                        // The argument's text is used as the target folder.
                        ExportByWorkbook(arg.ToString());
                        break;
                    }

                case "ExportByWorksheet2":
                    {
                        ExportByWorksheet2(arg.ToString());
                        break;
                    }

                case "SelectFirstCell":
                    {
                        SelectFirstCell();
                        break;
                    }

                case "HasResult":
                    {
                        // Answers through the caller's result object: true when RawData has rows.
                        // An argument of another type is ignored.
                        VALVARIACommandGeneralResult result = arg as VALVARIACommandGeneralResult;
                        if (result != null)
                        {
                            if (this.RawData.Count > 0)
                            {
                                result.Result = true;
                            }
                            else
                            {
                                result.Result = false;
                            }
                      
                        }

                        break;
                    }
                default:
                    break;
            }
        }


        public void SelectFirstCell()
        {


        }

        #region export


        /// <summary>
        /// Public entry for the single-workbook export with class sheets; it runs on a worker
        /// thread.
        /// </summary>
        public void Export(string path)
        {
            ExportByWorksheet(path);
        }
        /// <summary>
        /// export molecular information by worksheet 
        /// </summary>
        private void ExportByWorksheet(string path)
        {
            // Sets the progress maximum to _sources.Count. It then starts
            // ExportInWorkThreadBySheet on a worker thread with the path and shows the window.
            VALVARIAProgressWindowHelp.Initialize(null);
            VALVARIAProgressWindowHelp.InitializeProgressWindow(
                "Please wait while exporting MC data to the Excel file", this._sources.Count);
            VALVARIAProgressWindowHelp.StartWorkThread(this.ExportInWorkThreadBySheet, path);
            VALVARIAProgressWindowHelp.ShowProgressWindow();
        }


        /// <summary>
        /// Worker-thread entry point. It closes the progress window after the export returns, or at
        /// once when the path is null or empty.
        /// </summary>
        public void ExportInWorkThreadBySheet(object o)
        {
            string path = o as string;

            if (!string.IsNullOrEmpty(path))
            {
                this.ExportInWorkThreadBySheet(path);
            }

            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }

        /// <summary>
        /// Groups _sources by class, splits each large class into sheets of at most 1000 rows,
        /// writes each sheet, reorders the sheets and saves the file. When writing sheets fails, a
        /// message is shown and the partly written workbook is still saved. A save error is shown
        /// in a message box.
        /// </summary>
        public void ExportInWorkThreadBySheet(string path)
        {
            if (!(this._sources.Count > 0))
            {
                return;
            }
            // Reset here so the progress count restarts for each export.
            sumCount = 0;

            Dictionary<string, List<MolecularDataEx>> mcClasses = this.DivideClassByName();
            Dictionary<string, List<MolecularDataEx>> mcClassesForWorkSheet = this.DivideClassIntoSheets(mcClasses);
            // The lists stay reachable through mcClassesForWorkSheet, which reuses the list of
            // every class of up to 1000 rows.
            mcClasses = null;

            // The workbook starts with one default sheet; SortWorkSheetByName deletes it when it
            // is named "Sheet1".
            XlsFile xls = new XlsFile(1, true);

            List<VALVARIAMolecularThreadParameter> parameterlist = new List<VALVARIAMolecularThreadParameter>();

            foreach (var item in mcClassesForWorkSheet)
            {
                VALVARIAMolecularThreadParameter parameter = new VALVARIAMolecularThreadParameter();

                parameter.McClass = item;
                parameterlist.Add(parameter);


            }

            try
            {
                // Sheets are written one after another in dictionary order; their final order is
                // set afterwards by SortWorkSheetByName.
                foreach (var param in parameterlist)
                {
                    this.ExportExcelFile(param, xls);

                }

                SortWorkSheetByName(xls);
            }
            catch (Exception ex)
            {
                VALVARIAMessageService.HandleMessageWithVALVARIAStyle("Fail to generate excel file." + Environment.NewLine + ex.Message);
            }

            try
            {
                xls.Save(path);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message, VALVARIAShellResource.Shell_ProductName, System.Windows.MessageBoxButton.OK);
            }
            finally
            {
                GC.Collect();
            }


        }

        /// <summary>
        /// Adds one worksheet for a parameter's class and fills it. Rows 1 to 3 hold the filter
        /// summary, row 4 holds grey column headers, and each molecule takes one row from row 5 on,
        /// with formula, composition, boiling point and thumbnail.
        /// </summary>
        public void ExportExcelFile(object obj, XlsFile xls)
        {
            int row = 1;

            // Thumbnails are looked up as the component ID plus ".png" in an Image folder beside
            // the assembly that defines ImageSourceConverter.
            string amsPath = Assembly.GetAssembly(typeof(ImageSourceConverter)).Location;
            string temperatureUnit = Case.CurrentUnits.GetUnitValueForDimension("Temperature").Name;
            string tbHeader = "TB (" + temperatureUnit + ")";

            KeyValuePair<string, List<MolecularDataEx>> kv;
            VALVARIAMolecularThreadParameter parameter = obj as VALVARIAMolecularThreadParameter;
            kv = parameter.McClass;

            string directorypath = Directory.GetParent(amsPath).FullName + "\\Image\\";

            if (parameter.McClass.Value != null && parameter.McClass.Value.Count != 0)
            {
                MolecularDataEx value = parameter.McClass.Value.First();

                if (value != null)
                {
                    // The new sheet is appended last, made active and named after the class or
                    // split-sheet key, so every later write goes into it.
                    xls.AddSheet();
                    xls.ActiveSheet = xls.SheetCount;
                    xls.SheetName = parameter.McClass.Key;
                }

            }

            List<MolecularDataEx> sources = kv.Value;

            //create format
            TFlxFormat defaultformat = xls.GetDefaultFormat;
            // Thin borders on all four sides form the base cell format for every written cell.
            defaultformat.Borders.Top.Style = TFlxBorderStyle.Thin;
            defaultformat.Borders.Bottom.Style = TFlxBorderStyle.Thin;
            defaultformat.Borders.Left.Style = TFlxBorderStyle.Thin;
            defaultformat.Borders.Right.Style = TFlxBorderStyle.Thin;

            int format_normal = xls.AddFormat(defaultformat);

            //header

            xls.SetCellValue(1, 2, "Min", format_normal);
            // Row 1 labels columns B to D. Row 2 holds the cut-range bounds and base type, and row
            // 3 holds the composition bounds.
            xls.SetCellValue(1, 3, "Max", format_normal);
            xls.SetCellValue(1, 4, "Base Type", format_normal);

            // The base type is read again from the conditions, and the last "Base Type" condition
            // wins. Without one, or with a null operand, the mass display text is written.
            string basetype = VALVARIABasicScreensResource.TextBaseTypeMass;

            foreach (VALVARIAItemFilterCondition con in this.Conditions)
            {
                if (string.Equals(con.FieldName, "Base Type"))
                {
                    basetype = con.Operand as string ?? VALVARIABasicScreensResource.TextBaseTypeMass;
                }
            }

            string cr = VALVARIAFilterName.getEnglishString(VALVARIAFilterName.fn_CR);

            xls.SetCellValue(2, 1, cr, format_normal);
            // These are the values last stored by GetCutRange and GetComposition during BuildData,
            // not values re-read from the conditions.
            xls.SetCellValue(2, 2, this.cutRangeMin, format_normal);
            xls.SetCellValue(2, 3, this.cutRangeMax, format_normal);
            xls.SetCellValue(2, 4, basetype, format_normal);

            string cp = VALVARIAFilterName.getEnglishString(VALVARIAFilterName.fn_cp);
            xls.SetCellValue(3, 1, cp, format_normal);
            xls.SetCellValue(3, 2, this.compositionMin, format_normal);
            xls.SetCellValue(3, 3, this.compositionMax, format_normal);

            // GetFormat returns a copy of the bordered format; adding a solid grey fill to that
            // copy registers a second format for the header row.
            TFlxFormat commformat = xls.GetFormat(format_normal);
            commformat.FillPattern.Pattern = TFlxPatternStyle.Solid;
            commformat.FillPattern.FgColor = TExcelColor.FromArgb(Color.FromArgb(190, 190, 190).ToArgb());
            int format_common = xls.AddFormat(commformat);


            xls.SetCellValue(4, 1, "Formula", format_common);
            xls.SetCellValue(4, 2, "Composition", format_common);
            xls.SetCellValue(4, 3, tbHeader, format_common);
            xls.SetCellValue(4, 4, "Thumbnail Picture", format_common);

            row = 5; // this row number is start point to render data;

            foreach (MolecularDataEx md in sources)
            {
                xls.SetCellValue(row, 1, md.formula, format_normal);
                xls.SetCellValue(row, 2, md.data, format_normal);
                xls.SetCellValue(row, 3, md.Tb, format_normal);

                // Built from compid, so each row's thumbnail is tied to its component ID.
                string filepath = directorypath + md.compid + ".png";

                this.InsertImage(filepath, xls, format_normal, row, 4);

                row++;

                // Interlocked keeps the shared count consistent. The text is then, for example,
                // "(12/340)" followed directly by the component ID.
                Interlocked.Increment(ref sumCount);

                VALVARIAProgressWindowHelp.RefreshProgress(string.Format("({0}/{1})", sumCount, this._sources.Count) + md.compid, sumCount);
            }

        }

        /// <summary>
        /// Creates a MolecularDataEx for each source and sets its Tb from the assay properties
        /// whose key contains "TB", where the last such key wins. The results are grouped by
        /// ClassName. This makes one assay call per molecule.
        /// </summary>
        public Dictionary<string, List<MolecularDataEx>> DivideClassByName()
        {
            Dictionary<string, List<MolecularDataEx>> mcClasses = new Dictionary<string, List<MolecularDataEx>>();
            IValvariaCalculateAssay caAssay = UnityContainer.Resolve<IValvariaCalculateAssay>();
            var unit_Temperature = this.Case.CurrentUnits.GetUnitValueForDimension("Temperature").Name;

            foreach (MolecularData md in this._sources)
            {
                List<MolecularDataEx> mcs = new List<MolecularDataEx>();
                Dictionary<string, double> propList = caAssay.GetMCPropertyForMolecule(md.compid, unit_Temperature);

                MolecularDataEx mdEx = new MolecularDataEx(md);
                //assemble TB
                foreach (var item in propList)
                {
                    if (item.Key.Contains("TB"))
                    {
                        mdEx.Tb = item.Value;
                    }
                }

                // The first molecule of a class creates its list; later ones are appended to the
                // stored list.
                if (mcClasses.ContainsKey(md.ClassName) == false)
                {
                    mcs.Add(mdEx);
                    mcClasses.Add(md.ClassName, mcs);
                }
                else
                {
                    mcClasses.TryGetValue(md.ClassName, out mcs);
                    mcs.Add(mdEx);
                }
            }

            return mcClasses;
        }

        /// <summary>
        /// A class of 1000 rows or fewer keeps its name and list. A larger class is cut into chunks
        /// of 1000 named by appending 1, 2 and so on. For example, 2500 rows of class X become X1
        /// and X2 with 1000 rows each and X3 with 500; exactly 1000 rows stay as X.
        /// </summary>
        public Dictionary<string, List<MolecularDataEx>> DivideClassIntoSheets(Dictionary<string, List<MolecularDataEx>> mcClasses)
        {
            Dictionary<string, List<MolecularDataEx>> mcClassesForWorkSheet = new Dictionary<string, List<MolecularDataEx>>();
            foreach (var mc in mcClasses)
            {
                double count = mc.Value.Count;
                int sheetSize = 1000;
                if (count > sheetSize)
                {
                    count /= sheetSize;
                    Math.Ceiling(count);
                }
                else
                {
                    mcClassesForWorkSheet.Add(mc.Key, mc.Value);
                    continue;
                }
                int index = 1;
                List<MolecularDataEx> mols = new List<MolecularDataEx>();
                string className = null;
                foreach (MolecularDataEx md in mc.Value)
                {
                    // A full chunk is stored only when the next molecule arrives, so the remainder
                    // is added after the loop.
                    if (mols.Count == sheetSize)
                    {
                        className = mc.Key + index;
                        index++;
                        mcClassesForWorkSheet.Add(className, mols);
                        mols = new List<MolecularDataEx>();
                    }
                    mols.Add(md);
                }
                if (mols.Count > 0)
                {
                    className = mc.Key + index;
                    mcClassesForWorkSheet.Add(className, mols);
                }
            }

            return mcClassesForWorkSheet;
        }







        /// <summary>
        /// Deletes the default "Sheet1", then moves class sheets to the front in ClassTypes order.
        /// Within one class, the sheet names are taken in sorted order before being placed.
        /// </summary>
        public void SortWorkSheetByName(XlsFile xls)
        {
            List<string> workSheetNames = new List<string>();
            int sheetCount = xls.SheetCount;
            int truncateIndex = 0;

            for (int i = 1; i <= xls.SheetCount; i++)
            {
                if (xls.GetSheetName(i).Equals("Sheet1"))
                {
                    truncateIndex = i;
                }
                else
                {
                    workSheetNames.Add(xls.GetSheetName(i));
                }
            }
            // DeleteSheet takes a count and deletes starting at the active sheet, so activating
            // the default sheet first removes exactly that sheet.
            if (truncateIndex != 0)
            {
                xls.ActiveSheet = truncateIndex;
                xls.DeleteSheet(1);
            }

            List<string> orderedNames = new List<string>();
            workSheetNames.Sort();
            foreach (string name in this.ClassTypes)
            {
                foreach (string sheetName in workSheetNames)
                {
                    if (sheetName.Contains(name))
                    {
                        orderedNames.Add(sheetName);
                    }
                }
            }
            // Each name in orderedNames is moved to position 1 in turn, so the last one moved ends
            // up first. Reversing orderedNames first keeps its order. For example, A,B is reversed
            // to B,A; moving B and then A to the front gives A,B.
            orderedNames.Reverse();


            // Sheet positions change after every move, so each name is searched for again from
            // sheet 1.
            foreach (string name in orderedNames)
            {
                for (int i = 1; i <= xls.SheetCount; i++)
                {
                    if (xls.GetSheetName(i).Equals(name))
                    {

                        MoveSheetForward(xls, i, 1);

                        break;
                    }
                }
            }




        }

        /// <summary>
        /// Copies sheet copyFrom to position insertBefore, which pushes the original one place to
        /// the right, then deletes the original. Callers pass insertBefore no greater than
        /// copyFrom, so the original is then at copyFrom + 1. The copy is renamed only after the
        /// original is gone, since two sheets cannot share a name.
        /// </summary>
        private void MoveSheetForward(XlsFile xls, int copyFrom, int insertBefore)
        {
            string sheetName = xls.GetSheetName(copyFrom);
            xls.InsertAndCopySheets(copyFrom, insertBefore, 1);
            xls.ActiveSheet = copyFrom + 1;
            xls.DeleteSheet(1);
            xls.ActiveSheet = insertBefore;
            xls.SheetName = sheetName;
        }


        /// <summary>
        /// Does nothing when the PNG is missing. Otherwise it borders the cell, widens column col
        /// to 2.5 times the width of column 1 and sets the row height from that width. The image is
        /// anchored to exactly that one cell and neither moves nor resizes with it.
        /// </summary>
        public void InsertImage(string filepath, XlsFile xls, int format, int row, int col)
        {
            // the file may be removed, need add a empty cell format
            if (System.IO.File.Exists(filepath))
            {
                xls.SetCellFormat(row, col, format);
            }
            else
            {
                return;
            }

            int w1 = xls.GetColWidth(1);
            xls.SetColWidth(col, (int)(w1 * 2.5));
            xls.SetRowHeight(row, (int)(w1 * 2.5 / 2.436));

            // Image.FromFile keeps the file open until disposal, so the using block releases it
            // once AddImage returns.
            using (System.Drawing.Image img = System.Drawing.Image.FromFile(filepath))
            {
                xls.AddImage(img, new TImageProperties(new TClientAnchor(TFlxAnchorType.DontMoveAndDontResize, row, 0, col, 0, row + 1, 0, col + 1, 0), ""));
            }
        }

        #endregion
        /// <summary>
        /// A list argument replaces Conditions with a copy of it; any other argument keeps the
        /// current conditions. BuildData runs in both cases.
        /// </summary>
        public void UpdateFilterResult(object arg)
        {



            List<VALVARIAItemFilterCondition> filterConditions = arg as List<VALVARIAItemFilterCondition>;

            if (filterConditions != null)
            {
                this.Conditions = new ObservableCollection<VALVARIAItemFilterCondition>(filterConditions);
            }

            this.BuildData();

        }

        /// <summary>
        /// Answers through the caller's list, which is emptied first. It then receives
        /// _sources.Count only when a build has produced sources, so an empty list means no data
        /// yet.
        /// </summary>
        public void GetResultCount(object arg)
        {
            List<int> list = arg as List<int>;


            list.Clear();

            if (this._sources != null)
            {
                list.Add(this._sources.Count);

            }

        }




        #region export to excel by worksheet

        /// <summary>
        /// Same progress-window pattern as ExportByWorksheet, but the worker hands the writing to
        /// VALVARIAMolecularExportByWorksheetParallel.
        /// </summary>
        private void ExportByWorksheet2(string path)
        {
            VALVARIAProgressWindowHelp.Initialize(null);
            VALVARIAProgressWindowHelp.InitializeProgressWindow(
                "Please wait while exporting MC data to the Excel file", this._sources.Count);




            VALVARIAProgressWindowHelp.StartWorkThread(this.ExportByWorksheetInWorkThread, path);
            VALVARIAProgressWindowHelp.ShowProgressWindow();

        }


        /// <summary>
        /// Worker-thread entry point; it closes the progress window itself when the path is null or
        /// empty.
        /// </summary>
        public void ExportByWorksheetInWorkThread(object o)
        {
            string path = o as string;

            if (string.IsNullOrEmpty(path))
            {
                VALVARIAProgressWindowHelp.CloseProgressWindow();
                return;
            }
            this.ExportByWorksheetInWorkThread(path);
        }

        /// <summary>
        /// Converts _sources to molecule infos and fills each TB from the assay properties whose
        /// key contains "TB". The infos are then grouped by MolType. The helper is created with the
        /// path, group count and unit, then StartExcel runs, then ExportByWorksheetAction for each
        /// group, then SaveExcel.
        /// </summary>
        private void ExportByWorksheetInWorkThread(string path)
        {
            if (!(this._sources.Count > 0))
            {
                VALVARIAProgressWindowHelp.CloseProgressWindow();
                return;
            }


            List<VALVARIAMoleculeInfo> moleculeInfos = this._sources.GetMoleculeInfos();
            var temperatureUnit = this.Case.CurrentUnits.GetUnitValueForDimension("Temperature").Name;
            IValvariaCalculateAssay caAssay = UnityContainer.Resolve<IValvariaCalculateAssay>();
            foreach (var moleculeInfo in moleculeInfos)
            {
                Dictionary<string, double> propList = caAssay.GetMCPropertyForMolecule(moleculeInfo.CompId, temperatureUnit);

                foreach (var item in propList)
                {
                    if (item.Key.Contains("TB"))
                    {
                        moleculeInfo.TB = item.Value;
                    }
                }
            }

            // LINQ GroupBy keeps groups in the order their MolType first appears in _sources.
            var moleculeGroup = moleculeInfos.GroupBy(x => x.MolType).ToList();

            if (moleculeGroup.Count == 0)
            {
                return;
            }

            //worksheet's count
            int workSheetCount = moleculeGroup.Count;

            var exportHelper = new VALVARIAMolecularExportByWorksheetParallel(path, workSheetCount, temperatureUnit);

            //initialize excel file
            exportHelper.StartExcel();

            foreach (var item in moleculeGroup)
            {
                exportHelper.ExportByWorksheetAction(item);
            }
            //save excel file
            exportHelper.SaveExcel();


            VALVARIAProgressWindowHelp.RefreshProgress("Finished", moleculeInfos.Count);
            // The one-second pause keeps "Finished" visible before the window closes.
            Thread.Sleep(TimeSpan.FromSeconds(1));
            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }


        #endregion


        #region export to excel by Workbook

        /// <summary>
        /// Same progress-window pattern; here the argument is a folder rather than a file path.
        /// </summary>
        private void ExportByWorkbook(string selectedFolder)
        {
            VALVARIAProgressWindowHelp.Initialize(null);
            VALVARIAProgressWindowHelp.InitializeProgressWindow(
                "Please wait while exporting MC data to the Excel file", this._sources.Count);
            VALVARIAProgressWindowHelp.StartWorkThread(this.ExportByWorkbookInWorkThread, selectedFolder);
            VALVARIAProgressWindowHelp.ShowProgressWindow();

        }

        private void ExportByWorkbookInWorkThread(object o)
        {
            string selectedFolder = o as string;

            if (string.IsNullOrEmpty(selectedFolder))
            {
                VALVARIAProgressWindowHelp.CloseProgressWindow();
                return;
            }

            ExportByWorkbookInWorkThread(selectedFolder);
        }

        /// <summary>
        /// Prepares molecule infos and TB values the same way as the worksheet variant. It then
        /// hands each MolType group to ExportByWorkbookAction on a helper built with the folder and
        /// group count. Unlike the worksheet variant, there is no start or save call here.
        /// </summary>
        private void ExportByWorkbookInWorkThread(string selectedFolder)
        {
            if (!(this._sources.Count > 0))
            {
                VALVARIAProgressWindowHelp.CloseProgressWindow();
                return;
            }


            List<VALVARIAMoleculeInfo> moleculeInfos = this._sources.GetMoleculeInfos();
            var temperatureUnit = this.Case.CurrentUnits.GetUnitValueForDimension("Temperature").Name;
            IValvariaCalculateAssay caAssay = UnityContainer.Resolve<IValvariaCalculateAssay>();
            foreach (var moleculeInfo in moleculeInfos)
            {
                Dictionary<string, double> propList = caAssay.GetMCPropertyForMolecule(moleculeInfo.CompId, temperatureUnit);

                foreach (var item in propList)
                {
                    if (item.Key.Contains("TB"))
                    {
                        moleculeInfo.TB = item.Value;
                    }
                }
            }

            var moleculeGroup = moleculeInfos.GroupBy(x => x.MolType).ToList();

            if (moleculeGroup.Count == 0)
            {
                return;
            }

            //worksheet's count
            int workSheetCount = moleculeGroup.Count;

            var exportHelper = new VALVARIAMolecularExportByWorkbookParallel(selectedFolder, workSheetCount);


            foreach (var item in moleculeGroup)
            {
                exportHelper.ExportByWorkbookAction(item);
            }



            // Reports the molecule count as the final progress value and pauses one second before
            // closing the window.
            VALVARIAProgressWindowHelp.RefreshProgress("Finished", moleculeInfos.Count);
            Thread.Sleep(TimeSpan.FromSeconds(1));
            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }
        #endregion
    }
}
