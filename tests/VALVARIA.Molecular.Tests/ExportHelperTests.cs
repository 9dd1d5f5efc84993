/*
 * Exports the sample molecules, grouped by class, to real Excel files in a temporary folder and
 * reads them back with NPOI to check sheets, headers and rows. One test writes one workbook with a
 * sheet per class and the call order StartExcel, one action per group, SaveExcel. The other writes
 * one .xls file per class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using VALVARIA.Molecular;
using Xunit;

namespace VALVARIA.Molecular.Tests
{
    public class ExportHelperTests : IDisposable
    {
        /// <summary>
        /// A folder named by a new GUID is made for each instance. xUnit builds an instance per
        /// test and calls Dispose after it, so tests never see each other's files.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Groups as the result view model makes them: paraffins M0, M2, M4 and thiophenes M1, M3.
        /// </summary>
        private static List<IGrouping<string, VALVARIAMoleculeInfo>> Groups()
        {
            List<VALVARIAMoleculeInfo> moleculeInfos = DataVirtualizationTests.Molecules(5).GetMoleculeInfos();
            // TB is 100 plus the mass fraction, so M4 with 4.5 gets 104.5, the value checked
            // below.
            moleculeInfos.ForEach(m => m.TB = 100 + m.MassFrac.Value);
            // GroupBy keeps the order in which keys first appear, so paraffins (from M0) come
            // before thiophenes (from M1).
            return moleculeInfos.GroupBy(x => x.MolType).ToList();
        }

        private static IWorkbook Open(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                return WorkbookFactory.Create(stream);
            }
        }

        private static object[] Row(ISheet sheet, int row)
        {
            return sheet.GetRow(row).Cells.Select(c => c.CellType == CellType.String ? (object)c.StringCellValue : c.NumericCellValue).ToArray();
        }

        [Fact]
        public void ByWorksheetWritesASheetForEachClass()
        {
            string path = Path.Combine(_folder, "molecules.xlsx");
            List<IGrouping<string, VALVARIAMoleculeInfo>> groups = Groups();

            var exportHelper = new VALVARIAMolecularExportByWorksheetParallel(path, groups.Count, "C");
            exportHelper.StartExcel();
            groups.ForEach(exportHelper.ExportByWorksheetAction);
            exportHelper.SaveExcel();

            IWorkbook workbook = Open(path);
            // Names are compared after CreateSafeSheetName because Excel forbids characters such
            // as '/' in a sheet name.
            Assert.Equal(groups.Select(g => WorkbookUtil.CreateSafeSheetName(g.Key)),
                Enumerable.Range(0, workbook.NumberOfSheets).Select(workbook.GetSheetName));
            ISheet paraffins = workbook.GetSheetAt(0);
            Assert.Equal(new object[] { "Formula", "Composition", "TB (C)" }, Row(paraffins, 0));
            // The header gets the unit given to the constructor. Row 3 is the third paraffin, M4,
            // and LastRowNum 3 means the header plus three rows.
            Assert.Equal(new object[] { "C4H10", 4.5, 104.5 }, Row(paraffins, 3));
            Assert.Equal(3, paraffins.LastRowNum);
            ISheet thiophenes = workbook.GetSheetAt(1);
            Assert.Equal(new object[] { "C3H8", 3.5, 103.5 }, Row(thiophenes, 2));
        }

        [Fact]
        public void ByWorkbookSavesAFileForEachClass()
        {
            var exportHelper = new VALVARIAMolecularExportByWorkbookParallel(_folder, 2);
            Groups().ForEach(exportHelper.ExportByWorkbookAction);

            // The '/' of the class name becomes '_' in the file name, and each file gets the .xls
            // extension.
            Assert.Equal(new[] { "Paraffins [HC].xls", "Thiophene_Sulfide [S1].xls" },
                Directory.GetFiles(_folder).Select(Path.GetFileName).OrderBy(f => f));
            ISheet thiophenes = Open(Path.Combine(_folder, "Thiophene_Sulfide [S1].xls")).GetSheetAt(0);
            // No unit is passed to this helper, and the TB header carries none.
            Assert.Equal(new object[] { "Formula", "Composition", "TB" }, Row(thiophenes, 0));
            Assert.Equal(new object[] { "C1H4", 1.5, 101.5 }, Row(thiophenes, 1));
            // LastRowNum 2 means the header plus M1 and M3.
            Assert.Equal(2, thiophenes.LastRowNum);
        }
    }
}
