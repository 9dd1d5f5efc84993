/*
 * Drives the molecular browser screen. It owns three child view models, routes command names from
 * the view to the child of the matching Type, shows the picture of the selected molecule and
 * exports the filter result. Initialize must run after Unity has set UnityContainer, since the
 * children are only created and attached there, and without them every routed command is silently
 * dropped. Most paths go through the result child: UpdateFilterResult, GetResultCount and
 * CanExecuteExportCommand query it and copy its answers into ResultCount, FilterHeader and the
 * export command's enabled state.
 */
using Microsoft.Practices.Composite.Events;
using Unity;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;
using System.ComponentModel;
using System;
using System.Windows.Input;
using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VALVARIA.Molecular
{
    public class VALVARIAMolecularBrowserViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {

        /// <summary>
        /// Result count
        /// </summary>
        int _resultCount;
        /// <summary>
        /// Image Source
        /// </summary>
        ImageSource _selectedImage;
        /// <summary>
        /// Holds Assay
        /// </summary>
        IValvariaAssay _assay;

        /// <summary>
        /// Filter header
        /// </summary>
        string _filterHeader = VALVARIABasicScreensResource.TextFilter;

        /// <summary>
        /// Creates an instance of VALVARIAMolecularBrowserViewModel class.
        /// </summary>
        public VALVARIAMolecularBrowserViewModel()
        {
            // Commands are made in the constructor so ExportCommand exists before any view binds
            // to it.
            InitializeCommands();
        }
        /// <summary>
        /// EventAggregator
        /// </summary>
        IEventAggregator _eventAggregator;
        /// <summary>
        /// EventAggregator property
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator
        {
            get
            {
                return this._eventAggregator;
            }
            set
            {
                // Assigning the same aggregator again does nothing; otherwise registration moves
                // from the old instance to the new one, and assigning null only unregisters.
                if (this._eventAggregator != value)
                {
                    if (this._eventAggregator != null)
                    {
                        this.UnregisterEvents(this._eventAggregator);
                    }

                    this._eventAggregator = value;

                    if (this._eventAggregator != null)
                    {
                        this.RegisterEvents(this._eventAggregator);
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

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }


        public int ResultCount
        {
            get
            {
                return _resultCount;
            }
            set
            {
                _resultCount = value;
                // PropertyChanged for ResultCount is raised before FilterHeader is rebuilt, so a
                // listener on ResultCount still sees the old header.
                OnPropertyChanged("ResultCount");
                // The header carries the count: for example, 12 gives TextFilter + " (12 " +
                // TextItems + ")".
                FilterHeader = VALVARIABasicScreensResource.TextFilter + " (" + _resultCount.ToString() + " " + VALVARIABasicScreensResource.TextItems + ")";
            }
        }
        public string FilterHeader
        {
            get
            {
                return _filterHeader;
            }
            set
            {
                _filterHeader = value;
                OnPropertyChanged("FilterHeader");
            }
        }

        public void Initialize()
        {
            // Create View Model Class
            var infoViewModel = new VALVARIAMolecularInformationViewModel();
            var filterViewModel = new MolecularFilterViewModel();
            var filterResultViewModel = new MolecularFilterResultViewModel();


            // BuildUp fills each child's Unity dependencies before the child is attached; if
            // UnityContainer is null, no child is added and the Children list stays as it was.
            if (this.UnityContainer != null)
            {

                // Let Unity container resolve viewmodel for a view
                UnityContainer.BuildUp<VALVARIAMolecularInformationViewModel>(infoViewModel);
                // Mark viewmodel child
                this.Children.Add(infoViewModel);
                // Make viewmodel's parent as current viewmodel
                infoViewModel.Parent = this;

                UnityContainer.BuildUp<MolecularFilterViewModel>(filterViewModel);
                // Mark viewmodel child
                this.Children.Add(filterViewModel);
                // Make viewmodel's parent as current viewmodel
                filterViewModel.Parent = this;

                UnityContainer.BuildUp<MolecularFilterResultViewModel>(filterResultViewModel);
                // Mark viewmodel child
                this.Children.Add(filterResultViewModel);
                // Make viewmodel's parent as current viewmodel
                filterResultViewModel.Parent = this;
            }

        }

        /// <summary>
        /// Runs given command.
        /// </summary>
        /// <param name="commandName">
        /// Name of command to run.
        /// </param>
        /// <param name="arg">
        /// Command argument for running a command.
        /// </param>
        public override void RunCommand(string commandname, object arg)
        {
            // Null or empty names return early, and names not listed below are ignored without
            // error.
            if (string.IsNullOrEmpty(commandname))
            {
                return;
            }
            switch (commandname)
            {
                case "changeimage":
                    {

                        // From the result grid, arg is the molecule's index, so the picture name
                        // is its digits; for example, 5 looks for Image\5.png. A null arg throws
                        // here.
                        ChangeImage(arg.ToString());
                        break;
                    }

                case "changemolecularinfo":
                    {
                        ChangeMolecularInfo(arg);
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
                case "SelectFirstCell":
                    {
                        SelectFirstCell();
                        break;
                    }
                // Re-queries CanExecuteExportCommand so export buttons follow the result; the cast
                // expects the DelegateCommand<object> made in InitializeCommands.
                case "UpdateCommandState":
                    {
                        (ExportCommand as Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>).RaiseCanExecuteChanged();
                        break;
                    }
            }
        }
    
        public void SelectFirstCell()
        {
            // Children are matched by their Type string; the first match wins, and no match does
            // nothing.
            var child = Children.FirstOrDefault(v => string.Equals(v.Type, MolecularViewModelType.MolecularFilterResultViewModel));
            if (child != null)
            {
                child.RunCommand("SelectFirstCell", null);
            }
        }

        public void UpdateFilterResult(object arg)
        {
            var child = Children.FirstOrDefault(v => string.Equals(v.Type, MolecularViewModelType.MolecularFilterResultViewModel));
            if (child != null)
            {
                // The result child handles the update before its count is read, so the count
                // reflects arg.
                child.RunCommand("UpdateFilterResult", arg);

                // The child writes its count into this one-element list; the default 0 stays if it
                // doesn't, and the Count check covers a child that empties the list.
                List<int> argObject = new List<int>() { 0 };
                child.RunCommand("GetResultCount", argObject);
                if (argObject.Count > 0)
                {
                    this.ResultCount = argObject[0];
                }
                (ExportCommand as Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>).RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Refreshes ResultCount alone from the result child, without updating the result or the
        /// export command's state.
        /// </summary>
        public void GetResultCount(object arg)
        {
            var child = Children.FirstOrDefault(v => string.Equals(v.Type, MolecularViewModelType.MolecularFilterResultViewModel));

            if (child != null)
            {
                List<int> argObject = new List<int>() { 0 };
                child.RunCommand("GetResultCount", argObject);
                if (argObject.Count > 0)
                {
                    this.ResultCount = argObject[0];
                }
            }
        }

        public void ChangeMolecularInfo(object arg)
        {
            var child = Children.FirstOrDefault(v => string.Equals( v.Type, MolecularViewModelType.VALVARIAMolecularInformationViewModel));
            if(child != null)
            {
                // arg is passed on unchanged; from the result grid it is the molecule's index.
                child.RunCommand("changemolecularinfo", arg);
            }
        }

        public void ChangeImage(string picturename)
        {
            // The picture is looked for in an Image folder next to the assembly that defines
            // ImageSourceConverter, as Image\<name>.png.
            var picturefilepath = System.IO.Directory.GetParent(System.Reflection.Assembly.GetAssembly(typeof(ImageSourceConverter)).Location).FullName + "\\Image\\" + picturename + ".png";

            // With no file, the name itself is drawn in size-40 Consolas at (40, 80) onto a 240 by
            // 240 bitmap at 96 dpi, so a missing file still shows the name.
            if (!System.IO.File.Exists(picturefilepath))
            {
                var drawingvisual = new DrawingVisual();
                var drawingcontext = drawingvisual.RenderOpen();
                // PixelsPerDip keeps the text size right on high-DPI displays.
                var dpi = VisualTreeHelper.GetDpi(drawingvisual);
                var pixelsPerDip = dpi.PixelsPerDip;

                var formattedText = new FormattedText(
                    picturename,
                    System.Threading.Thread.CurrentThread.CurrentUICulture,
                    System.Windows.FlowDirection.LeftToRight,
                    new Typeface("Consolas"),
                    40,
                    Brushes.Black,
                    pixelsPerDip);

                drawingcontext.DrawText(formattedText, new System.Windows.Point(40, 80));
                // The context must be closed before Render, since the drawing commands are only
                // stored in the visual on Close.
                drawingcontext.Close();

                var bmp = new RenderTargetBitmap(240, 240, 96, 96, PixelFormats.Default);
                bmp.Render(drawingvisual);

                SelectedImage = bmp;
                GC.Collect();
            }
            else
            {
                BitmapImage finaldrawingimage = new BitmapImage();
                finaldrawingimage.BeginInit();
                finaldrawingimage.UriSource = new System.Uri(picturefilepath, UriKind.RelativeOrAbsolute);
                // UriSource has to be set between BeginInit and EndInit for the image to take it.
                finaldrawingimage.EndInit();

                SelectedImage = finaldrawingimage;
            }
        }

        /// <summary>
        /// Every set raises PropertyChanged, also when the same image instance is set again.
        /// </summary>
        public ImageSource SelectedImage
        {
            get
            {
                return _selectedImage;
            }
            set
            {
                _selectedImage = value;
                OnPropertyChanged("SelectedImage");
            }
        }

        public IValvariaAssay Assay
        {
            get
            {
                return _assay;
            }

            set
            {
                // Assay changes are announced so that bindings to it refresh; SetDataObject sets
                // it through here.
                _assay = value;
                OnPropertyChanged("Assay");
            }
        }

        public override void SetDataObject(object data)
        {
            // Any object that is not an IValvariaAssay sets Assay to null.
            Assay = data as IValvariaAssay;
        }

        /// <summary>
        /// Returns the same object SetDataObject stored, or null after a non-assay object was
        /// given.
        /// </summary>
        public override object GetDataObject()
        {
            return Assay;
        }

        #region ExportCommand
        /// <summary>
        /// Gets or sets the export command. This command exports the filter result.
        /// </summary>
        /// <value>
        /// The export command.
        /// </value>
        public ICommand ExportCommand
        {
            get;
            set;
        }


        private void ExecuteExportCommand(object args)
        {
            this.Export();
        }

        #endregion ExportCommand

        private void Export()
        {
            // Only the single-file path is taken here: the user picks one .xls or .xlsx file and
            // the result child writes it.
            ExportByWorksheet();
        }

        private void ExportByWorkbook()
        {
            // Lets the user pick a folder; cancelling or closing the dialog ends here, and a
            // missing result child also makes the choice a no-op.
            System.Windows.Forms.FolderBrowserDialog folderbrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (folderbrowserDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            var child = Children.FirstOrDefault(v => string.Equals(v.Type, MolecularViewModelType.MolecularFilterResultViewModel));
            if (child == null)
                return;

            // The result child gets the folder path under the command name ExportByWorkbook.
            child.RunCommand("ExportByWorkbook", folderbrowserDialog.SelectedPath);
        }
        private void ExportByWorksheet()
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            // Offers .xls and .xlsx, and the child receives whatever file name the dialog returns.
            dlg.Filter = "Excel Files(*.xls)|*.xls|Excel Files(*.xlsx)|*.xlsx";
            dlg.AddExtension = true;
            dlg.DefaultExt = "xls";

            // ShowDialog returns a nullable bool, and false skips the export, so only a confirmed
            // file name reaches the child.
            if (dlg.ShowDialog().Value)
            {
                var child = Children.FirstOrDefault(v => string.Equals(v.Type, MolecularViewModelType.MolecularFilterResultViewModel));

                if(child != null)
                {
                    child.RunCommand("Export", dlg.FileName);
                }
            }
        }

        private void ExportByWorksheet2()
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Excel Files(*.xls)|*.xls|Excel Files(*.xlsx)|*.xlsx";
            dlg.AddExtension = true;
            dlg.DefaultExt = "xls";

            if (dlg.ShowDialog().Value)
            {
                var child = Children.FirstOrDefault(v => string.Equals(v.Type, MolecularViewModelType.MolecularFilterResultViewModel));

                if (child != null)
                {
                    // Same dialog as ExportByWorksheet, but the child is asked with the command
                    // name ExportByWorksheet2.
                    child.RunCommand("ExportByWorksheet2", dlg.FileName);
                }
            }
        }

        private bool CanExecuteExportCommand(object args)
        {

            var child = this.Children.FirstOrDefault(v => string.Equals(v.Type, MolecularViewModelType.MolecularFilterResultViewModel));

            if (child != null)
            {
                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                // The child puts its answer in result.Result; anything that isn't a bool, and a
                // missing child, leave export disabled.
                child.RunCommand("HasResult", result);

                bool? hasresult = result.Result as bool?;
                if (hasresult != null)
                {
                    return hasresult.Value;
                }

            }
            return false;
        }

        public override ICommand GetCommand(string commandname)
        {
            // Only the exact, case-sensitive name Export returns a command; every other name gets
            // null.
            if (string.Equals(commandname, "Export"))
            {
                return ExportCommand;
            }

            return null;
        }

        private void InitializeCommands()
        {
            // Execute runs the export and CanExecute asks the result child for a result;
            // RunCommand and UpdateFilterResult cast this back to DelegateCommand<object> to
            // re-raise CanExecuteChanged.
            this.ExportCommand = new Microsoft.Practices.Composite.Presentation.Commands.DelegateCommand<object>(this.ExecuteExportCommand, this.CanExecuteExportCommand);
        }

    }
}
