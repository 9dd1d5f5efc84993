// Stand-in for FlexCel (FlexCel.Core, FlexCel.XlsAdapter), which is not served here: a workbook
// kept in memory, with only the members the plug-in calls, saved for real through NPOI as .xls
// (HSSF) or .xlsx (XSSF). Rows, columns and sheets count from 1.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using FlexCel.Core;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace FlexCel.Core
{
    public enum TFlxBorderStyle
    {
        None,
        Thin
    }

    public enum TFlxPatternStyle
    {
        None,
        Solid
    }

    public enum TFlxAnchorType
    {
        DontMoveAndDontResize
    }

    public struct TExcelColor
    {
        public int Argb;

        public static TExcelColor FromArgb(int argb)
        {
            return new TExcelColor { Argb = argb };
        }
    }

    public struct TFlxOneBorder
    {
        public TFlxBorderStyle Style;
    }

    public struct TFlxBorders
    {
        public TFlxOneBorder Top;
        public TFlxOneBorder Bottom;
        public TFlxOneBorder Left;
        public TFlxOneBorder Right;
    }

    public struct TFlxFillPattern
    {
        public TFlxPatternStyle Pattern;
        public TExcelColor FgColor;
    }

    /// <summary>
    /// This TFlxFormat carries only borders and fill, which Save turns into cell styles. FlexCel's
    /// format also carries font, number format, alignment and more.
    /// </summary>
    public class TFlxFormat
    {
        public TFlxBorders Borders;
        public TFlxFillPattern FillPattern;

        internal TFlxFormat Copy()
        {
            return (TFlxFormat)MemberwiseClone();
        }
    }

    public class TClientAnchor
    {
        /// <summary>
        /// The anchor type is ignored here, and Save gives every image DontMoveAndResize, unlike
        /// FlexCel, whose anchor keeps the type passed in.
        /// </summary>
        public TClientAnchor(TFlxAnchorType anchorType, int row1, int dy1, int col1, int dx1, int row2, int dy2, int col2, int dx2)
        {
            Row1 = row1;
            Dy1 = dy1;
            Col1 = col1;
            Dx1 = dx1;
            Row2 = row2;
            Dy2 = dy2;
            Col2 = col2;
            Dx2 = dx2;
        }

        public int Row1 { get; }
        public int Dy1 { get; }
        public int Col1 { get; }
        public int Dx1 { get; }
        public int Row2 { get; }
        public int Dy2 { get; }
        public int Col2 { get; }
        public int Dx2 { get; }
    }

    public class TImageProperties
    {
        /// <summary>
        /// The file name is ignored here, unlike FlexCel, whose image properties keep it.
        /// </summary>
        public TImageProperties(TClientAnchor anchor, string fileName)
        {
            Anchor = anchor;
        }

        public TClientAnchor Anchor { get; }
    }
}

namespace FlexCel.XlsAdapter
{
    public class XlsFile
    {
        private const int DefaultColWidth = 2560;

        private class Sheet
        {
            public string Name;
            public Dictionary<(int Row, int Col), (object Value, int Format)> Cells = new Dictionary<(int, int), (object, int)>();
            public Dictionary<int, int> ColWidths = new Dictionary<int, int>();
            public Dictionary<int, int> RowHeights = new Dictionary<int, int>();
            public List<(byte[] Png, TClientAnchor Anchor)> Images = new List<(byte[], TClientAnchor)>();

            public Sheet Copy(string name)
            {
                return new Sheet
                {
                    Name = name,
                    Cells = new Dictionary<(int, int), (object, int)>(Cells),
                    ColWidths = new Dictionary<int, int>(ColWidths),
                    RowHeights = new Dictionary<int, int>(RowHeights),
                    Images = new List<(byte[], TClientAnchor)>(Images)
                };
            }
        }

        private readonly List<Sheet> _sheets = new List<Sheet>();
        private readonly List<TFlxFormat> _formats = new List<TFlxFormat> { new TFlxFormat() };

        /// <summary>
        /// A new workbook of sheetCount sheets named Sheet1, Sheet2 and so on.
        /// </summary>
        public XlsFile(int sheetCount, bool overwriteFiles)
        {
            for (int i = 0; i < sheetCount; i++)
            {
                AddSheet();
            }
            ActiveSheet = 1;
        }

        public int SheetCount
        {
            get { return _sheets.Count; }
        }

        public int ActiveSheet { get; set; }

        public string SheetName
        {
            get { return _sheets[ActiveSheet - 1].Name; }
            set { _sheets[ActiveSheet - 1].Name = value; }
        }

        private Sheet Active
        {
            get { return _sheets[ActiveSheet - 1]; }
        }

        public string GetSheetName(int sheetIndex)
        {
            return _sheets[sheetIndex - 1].Name;
        }

        public void AddSheet()
        {
            _sheets.Add(new Sheet { Name = "Sheet" + (_sheets.Count + 1) });
        }

        /// <summary>
        /// Removes sheetCount sheets from the active one on.
        /// </summary>
        public void DeleteSheet(int sheetCount)
        {
            _sheets.RemoveRange(ActiveSheet - 1, sheetCount);
            ActiveSheet = Math.Max(1, Math.Min(ActiveSheet, _sheets.Count));
        }

        /// <summary>
        /// Inserts sheetCount copies of sheet copyFrom before sheet insertBefore, each named after
        /// the original with its copy number.
        /// </summary>
        public void InsertAndCopySheets(int copyFrom, int insertBefore, int sheetCount)
        {
            Sheet source = _sheets[copyFrom - 1];
            for (int i = sheetCount; i > 0; i--)
            {
                _sheets.Insert(insertBefore - 1, source.Copy(source.Name + " (" + (i + 1) + ")"));
            }
        }

        public TFlxFormat GetDefaultFormat
        {
            get { return _formats[0].Copy(); }
        }

        /// <summary>
        /// Stores a copy of the format and returns its index.
        /// </summary>
        public int AddFormat(TFlxFormat format)
        {
            _formats.Add(format.Copy());
            return _formats.Count - 1;
        }

        public TFlxFormat GetFormat(int formatIndex)
        {
            return _formats[formatIndex].Copy();
        }

        /// <summary>
        /// The value is a string, a number or null (an empty cell with the format).
        /// </summary>
        public void SetCellValue(int row, int col, object value, int formatIndex)
        {
            Active.Cells[(row, col)] = (value, formatIndex);
        }

        public void SetCellFormat(int row, int col, int formatIndex)
        {
            Active.Cells.TryGetValue((row, col), out var cell);
            Active.Cells[(row, col)] = (cell.Value, formatIndex);
        }

        /// <summary>
        /// In 1/256 of a character, as Excel keeps it.
        /// </summary>
        public int GetColWidth(int col)
        {
            return Active.ColWidths.TryGetValue(col, out int width) ? width : DefaultColWidth;
        }

        public void SetColWidth(int col, int width)
        {
            Active.ColWidths[col] = width;
        }

        /// <summary>
        /// In 1/20 of a point.
        /// </summary>
        public void SetRowHeight(int row, int height)
        {
            Active.RowHeights[row] = height;
        }

        public void AddImage(Image image, TImageProperties properties)
        {
            using (var stream = new MemoryStream())
            {
                image.Save(stream, ImageFormat.Png);
                Active.Images.Add((stream.ToArray(), properties.Anchor));
            }
        }

        /// <summary>
        /// Writes .xlsx for that extension and .xls for any other. A sheet name is written as
        /// Excel allows it; the workbook keeps the name it was given.
        /// </summary>
        public void Save(string fileName)
        {
            IWorkbook workbook = string.Equals(Path.GetExtension(fileName), ".xlsx", StringComparison.OrdinalIgnoreCase)
                ? (IWorkbook)new XSSFWorkbook()
                : new HSSFWorkbook();
            List<ICellStyle> styles = _formats.Select(f => CreateStyle(workbook, f)).ToList();
            foreach (Sheet sheet in _sheets)
            {
                ISheet target = workbook.CreateSheet(WorkbookUtil.CreateSafeSheetName(sheet.Name));
                foreach (var cell in sheet.Cells)
                {
                    ICell targetCell = GetRow(target, cell.Key.Row).CreateCell(cell.Key.Col - 1);
                    targetCell.CellStyle = styles[cell.Value.Format];
                    if (cell.Value.Value is string text)
                    {
                        targetCell.SetCellValue(text);
                    }
                    else if (cell.Value.Value != null)
                    {
                        // Any value that is not a string is converted to a number, so true becomes
                        // 1. FlexCel writes a boolean as a boolean cell.
                        targetCell.SetCellValue(Convert.ToDouble(cell.Value.Value));
                    }
                }
                foreach (var width in sheet.ColWidths)
                {
                    target.SetColumnWidth(width.Key - 1, width.Value);
                }
                foreach (var height in sheet.RowHeights)
                {
                    GetRow(target, height.Key).Height = (short)height.Value;
                }
                foreach (var image in sheet.Images)
                {
                    IClientAnchor anchor = workbook.GetCreationHelper().CreateClientAnchor();
                    anchor.Row1 = image.Anchor.Row1 - 1;
                    anchor.Dy1 = image.Anchor.Dy1;
                    anchor.Col1 = image.Anchor.Col1 - 1;
                    anchor.Dx1 = image.Anchor.Dx1;
                    anchor.Row2 = image.Anchor.Row2 - 1;
                    anchor.Dy2 = image.Anchor.Dy2;
                    anchor.Col2 = image.Anchor.Col2 - 1;
                    anchor.Dx2 = image.Anchor.Dx2;
                    anchor.AnchorType = AnchorType.DontMoveAndResize;
                    target.CreateDrawingPatriarch().CreatePicture(anchor, workbook.AddPicture(image.Png, PictureType.PNG));
                }
            }
            // File.Create always overwrites an existing file, whatever overwriteFiles was given.
            // FlexCel refuses to overwrite when that flag is false.
            using (FileStream stream = File.Create(fileName))
            {
                workbook.Write(stream);
            }
        }

        private static IRow GetRow(ISheet sheet, int row)
        {
            return sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1);
        }

        private static ICellStyle CreateStyle(IWorkbook workbook, TFlxFormat format)
        {
            ICellStyle style = workbook.CreateCellStyle();
            style.BorderTop = BorderStyleOf(format.Borders.Top);
            style.BorderBottom = BorderStyleOf(format.Borders.Bottom);
            style.BorderLeft = BorderStyleOf(format.Borders.Left);
            style.BorderRight = BorderStyleOf(format.Borders.Right);
            if (format.FillPattern.Pattern == TFlxPatternStyle.Solid)
            {
                Color color = Color.FromArgb(format.FillPattern.FgColor.Argb);
                style.FillPattern = FillPattern.SolidForeground;
                if (style is XSSFCellStyle xssfStyle)
                {
                    xssfStyle.SetFillForegroundColor(new XSSFColor(new[] { color.R, color.G, color.B }));
                }
                else
                {
                    style.FillForegroundColor = ((HSSFWorkbook)workbook).GetCustomPalette().FindSimilarColor(color.R, color.G, color.B).Indexed;
                }
            }
            return style;
        }

        private static BorderStyle BorderStyleOf(TFlxOneBorder border)
        {
            return border.Style == TFlxBorderStyle.Thin ? BorderStyle.Thin : BorderStyle.None;
        }
    }
}
