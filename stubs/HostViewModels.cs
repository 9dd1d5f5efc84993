// Stand-in for the host program's UI infrastructure library (BelneLia.TorroRex.UI.Infrastructure,
// .Localization, .Utility): the view model base, records and filter conditions, the progress and
// message helpers, and the texts. Nothing here draws; the controls are in HostControls.cs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Filter;
using BelneLia.TorroRex.Infrastructure;
using Unity;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    public interface IValvariaViewModel
    {
        string Type { get; }

        string Name { get; set; }

        IValvariaViewModel Parent { get; set; }

        IList<IValvariaViewModel> Children { get; }

        void BuildData();

        void RunCommand(string commandname, object arg);

        void SetDataObject(object data);

        object GetDataObject();

        ICommand GetCommand(string commandname);
    }

    public class VALVARIABasicViewModel : IValvariaViewModel
    {
        protected IUnityContainer _container;

        public string Type { get; protected set; }

        public string Name { get; set; }

        public IValvariaViewModel Parent { get; set; }

        public IList<IValvariaViewModel> Children { get; } = new List<IValvariaViewModel>();

        public bool IsDirty { get; set; }

        /// <summary>
        /// Saved column widths by column index; null when none were saved.
        /// </summary>
        public Dictionary<int, double> ColumnWidthSetting { get; set; }

        [Dependency]
        public IUnityContainer UnityContainer
        {
            get { return _container; }
            set { _container = value; }
        }

        public virtual void BuildData()
        {
        }

        public virtual void ClearData()
        {
        }

        public virtual void RunCommand(string commandname, object arg)
        {
        }

        public virtual void SetDataObject(object data)
        {
        }

        public virtual object GetDataObject()
        {
            return null;
        }

        public virtual ICommand GetCommand(string commandname)
        {
            return null;
        }
    }

    public enum VALVARIADataColumnType
    {
        Record,
        Temperature
    }

    public class VALVARIADataTag
    {
        public VALVARIADataColumnType DataType { get; set; }

        public IValvariaProperty Property { get; set; }

        public object CustomizedObject { get; set; }
    }

    /// <summary>
    /// One row of values; a write through the indexer is reported by PropertyChanged.
    /// </summary>
    public class VALVARIADataRecord : INotifyPropertyChanged
    {
        public static readonly Type StringType = typeof(string);
        public static readonly Type DoubleType = typeof(double);

        public List<object> DataColumns { get; } = new List<object>();

        public object Tag { get; set; }

        public object this[int index]
        {
            get { return DataColumns[index]; }
            set
            {
                DataColumns[index] = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// The records of a table; a change to any record it holds is raised as its own PropertyChanged.
    /// </summary>
    public class VALVARIADataCollection : INotifyPropertyChanged
    {
        public VALVARIADataCollection()
        {
            DataRecords.CollectionChanged += DataRecords_CollectionChanged;
        }

        public ObservableCollection<VALVARIADataRecord> DataRecords { get; } = new ObservableCollection<VALVARIADataRecord>();

        public event PropertyChangedEventHandler PropertyChanged;

        public void Clear()
        {
            DataRecords.Clear();
        }

        private void DataRecords_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (VALVARIADataRecord record in e.NewItems)
                {
                    record.PropertyChanged += (s, args) => PropertyChanged?.Invoke(this, args);
                }
            }
        }
    }

    public class VALVARIAItemFilterCondition
    {
        public string FieldName { get; set; }

        public DataColumnFilterOperator Operator { get; set; }

        public object Operand { get; set; }

        public Type DataType { get; set; }

        /// <summary>
        /// Equal compares for equality; GreaterEqual and LessEqual compare numerically.
        /// </summary>
        public bool IsMatchCondition(object value)
        {
            switch (Operator)
            {
                case DataColumnFilterOperator.GreaterEqual:
                    return Convert.ToDouble(value) >= Convert.ToDouble(Operand);
                case DataColumnFilterOperator.LessEqual:
                    return Convert.ToDouble(value) <= Convert.ToDouble(Operand);
                default:
                    return Equals(value, Operand);
            }
        }
    }

    public class VALVARIACommandGeneralResult
    {
        public object Result { get; set; }
    }

    public static class VALVARIAPreDefineValue
    {
        public const double DataColumnWidth = 100;

        /// <summary>
        /// The value an assay gives for a property it has no value of.
        /// </summary>
        public const double FEMPTY = -32767;
    }

    /// <summary>
    /// Which molecular properties the information table shows, and how.
    /// </summary>
    public class VALVARIAMcPropertyDisplayController
    {
        public bool CanDisplay(string propertyName)
        {
            return !string.IsNullOrEmpty(propertyName);
        }

        public string GetMask(string propertyName)
        {
            return "g6";
        }
    }

    /// <summary>
    /// Plain: shows no window. The work runs on a worker thread, ShowProgressWindow waits for it,
    /// and the progress is reported through Trace.
    /// </summary>
    public static class VALVARIAProgressWindowHelp
    {
        private static Thread _workThread;

        public static void Initialize(object owner)
        {
        }

        public static void InitializeProgressWindow(string title, int maximum)
        {
            Trace.WriteLine(title + " (" + maximum + ")");
        }

        public static void StartWorkThread(Action<object> work, object argument)
        {
            _workThread = new Thread(() => work(argument));
            _workThread.Start();
        }

        public static void ShowProgressWindow()
        {
            _workThread.Join();
        }

        public static void RefreshProgress(string text, int value)
        {
            Trace.WriteLine(text + " " + value);
        }

        public static void CloseProgressWindow()
        {
            Trace.WriteLine("Progress closed");
        }
    }

    public static class VALVARIAMessageService
    {
        public static void HandleMessageWithVALVARIAStyle(string message)
        {
            MessageBox.Show(message);
        }
    }
}

namespace BelneLia.TorroRex.Localization
{
    public static class VALVARIABasicScreensResource
    {
        public static string TextComposition => "Composition";
        public static string TextCutRange => "Cut Range";
        public static string TextClassAll => "All Classes";
        public static string TextBaseTypeMass => "Mass Basis";
        public static string TextBaseTypeVol => "Volume Basis";
        public static string TextBaseTypeMol => "Mole Basis";
        public static string ColumnHeaderMin => "Min";
        public static string ColumnHeaderMax => "Max";
        public static string ColumnHeaderUnit => "Unit";
        public static string ColumnHeaderValue => "Value";
        public static string TextPropertyColumn => "Property";
        public static string TextFilter => "Filter";
        public static string TextItems => "items";
    }

    public static class VALVARIAShellResource
    {
        public static string Shell_ProductName => "Molecular Information";
    }
}

namespace BelneLia.TorroRex.Utility
{
    public static class VALVARIAUtility
    {
        /// <summary>
        /// The stand-in grid draws every cell alike, so there is no style to set.
        /// </summary>
        public static void SetUserModifiableFontStyle(IDataCell cell)
        {
        }
    }
}
