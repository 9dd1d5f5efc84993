using FlexCel.XlsAdapter;
using System.IO;
using System.Linq;

namespace VALVARIA.Molecular
{
    /// <summary>
    /// Exports the molecules into a folder, a workbook for each class.
    /// </summary>
    public class VALVARIAMolecularExportByWorkbookParallel
    {
        private readonly string _selectedFolder;

        public VALVARIAMolecularExportByWorkbookParallel(string selectedFolder, int workSheetCount)
        {
            _selectedFolder = selectedFolder;
        }

        /// <summary>
        /// Saves the class's sheet as "&lt;class&gt;.xls" in the folder, each character a file name
        /// can't hold replaced by "_"; no temperature unit is given, so the header reads "TB".
        /// </summary>
        public void ExportByWorkbookAction(IGrouping<string, VALVARIAMoleculeInfo> group)
        {
            var xls = new XlsFile(1, true);
            VALVARIAMolecularExportByWorksheetParallel.WriteSheet(xls, group, "TB");
            string fileName = string.Join("_", group.Key.Split(Path.GetInvalidFileNameChars()));
            xls.Save(Path.Combine(_selectedFolder, fileName + ".xls"));
        }
    }
}
