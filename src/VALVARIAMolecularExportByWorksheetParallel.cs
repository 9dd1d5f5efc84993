using FlexCel.Core;
using FlexCel.XlsAdapter;
using System.Drawing;
using System.Linq;

namespace VALVARIA.Molecular
{
    /// <summary>
    /// Exports the molecules into one workbook, a worksheet for each class.
    /// </summary>
    public class VALVARIAMolecularExportByWorksheetParallel
    {
        private readonly string _path;
        private readonly int _workSheetCount;
        private readonly string _temperatureUnit;
        private XlsFile _xls;
        /// <summary>
        /// The sheet the next class fills.
        /// </summary>
        private int _nextSheet = 1;

        public VALVARIAMolecularExportByWorksheetParallel(string path, int workSheetCount, string temperatureUnit)
        {
            _path = path;
            _workSheetCount = workSheetCount;
            _temperatureUnit = temperatureUnit;
        }

        /// <summary>
        /// Starts a workbook of one sheet for each class.
        /// </summary>
        public void StartExcel()
        {
            _xls = new XlsFile(_workSheetCount, true);
        }

        public void ExportByWorksheetAction(IGrouping<string, VALVARIAMoleculeInfo> group)
        {
            _xls.ActiveSheet = _nextSheet++;
            WriteSheet(_xls, group, "TB (" + _temperatureUnit + ")");
        }

        public void SaveExcel()
        {
            _xls.Save(_path);
        }

        /// <summary>
        /// Names the active sheet after the class, writes the header row and then a row for each
        /// molecule: its formula, composition and TB. Cells are bordered and the header is grey,
        /// as in MolecularFilterResultViewModel.ExportExcelFile.
        /// </summary>
        internal static void WriteSheet(XlsFile xls, IGrouping<string, VALVARIAMoleculeInfo> group, string tbHeader)
        {
            xls.SheetName = group.Key;

            TFlxFormat defaultformat = xls.GetDefaultFormat;
            defaultformat.Borders.Top.Style = TFlxBorderStyle.Thin;
            defaultformat.Borders.Bottom.Style = TFlxBorderStyle.Thin;
            defaultformat.Borders.Left.Style = TFlxBorderStyle.Thin;
            defaultformat.Borders.Right.Style = TFlxBorderStyle.Thin;
            int format_normal = xls.AddFormat(defaultformat);

            TFlxFormat commformat = xls.GetFormat(format_normal);
            commformat.FillPattern.Pattern = TFlxPatternStyle.Solid;
            commformat.FillPattern.FgColor = TExcelColor.FromArgb(Color.FromArgb(190, 190, 190).ToArgb());
            int format_common = xls.AddFormat(commformat);

            xls.SetCellValue(1, 1, "Formula", format_common);
            xls.SetCellValue(1, 2, "Composition", format_common);
            xls.SetCellValue(1, 3, tbHeader, format_common);

            int row = 2;
            foreach (VALVARIAMoleculeInfo moleculeInfo in group)
            {
                xls.SetCellValue(row, 1, moleculeInfo.MolFormula, format_normal);
                xls.SetCellValue(row, 2, moleculeInfo.MassFrac, format_normal);
                xls.SetCellValue(row, 3, moleculeInfo.TB, format_normal);
                row++;
            }
        }
    }
}
