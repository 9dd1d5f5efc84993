/*
 * Converts a grid cell into an image of the molecular entry in that cell. It looks up the row's
 * record, uses the column's tag as an index into it, and looks for a PNG named after the entry's
 * compid in an Image folder beside the assembly. If that file exists, it is loaded as a bitmap; if
 * not, the compid text is drawn onto a blank bitmap instead.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.UI.Infrastructure;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace VALVARIA.Molecular
{
    public class ImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The folder holding this assembly is the base for image lookup, so images are found
            // relative to the deployed binaries rather than the working directory.
            DirectoryInfo directoryInfo = Directory.GetParent(Assembly.GetAssembly(typeof(VALVARIA.Molecular.ImageSourceConverter)).Location);
            if (value == null) return null;
            IDataCell dc = value as IDataCell;
            if (dc == null) return null;
            VALVARIADataRecord record = (dc.Row as BindingDataRow).DataItem as VALVARIADataRecord;
            
            // The column's Tag must be a boxed int giving the index into the record; any other tag
            // makes the cell show no image.
            int? collIndex = dc.Column.Tag as int?;
            if (!collIndex.HasValue) return null;

            MolecularData yieldData = record[collIndex.Value] as MolecularData;

            if (yieldData == null) return null;

            string imageFileName = yieldData.compid + ".png";
            // For example, compid "A12" gives <assembly folder>\Image\A12.png.
            string imageFilePath = directoryInfo.FullName + "\\Image\\" + imageFileName;
            if (!File.Exists(imageFilePath))
            {
                // Fallback when no file exists: the compid is written in 40-unit Consolas at
                // offset (40,80) on a 240x240, 96-dpi bitmap.
                DrawingVisual drawingVisual = new DrawingVisual();
                DrawingContext drawingContext = drawingVisual.RenderOpen();
                double currentDpi = VisualTreeHelper.GetDpi(drawingVisual).PixelsPerDip;
                var formattedText = new FormattedText(yieldData.compid,Thread.CurrentThread.CurrentUICulture,
            FlowDirection.LeftToRight,
            new Typeface("Consolas"),
            40,
            Brushes.Black,currentDpi);
                drawingContext.DrawText(formattedText, new Point(40, 80));
                // The drawing context must be closed before rendering, since the drawn content is
                // only committed to the visual on Close.
                drawingContext.Close();
                var bmp = new RenderTargetBitmap(240,240,96,96,PixelFormats.Default);
                bmp.Render(drawingVisual);
                return bmp;
            }
            else
            {
                BitmapImage imageSource = new BitmapImage();
                imageSource.BeginInit();
                imageSource.UriSource = new System.Uri(imageFilePath, System.UriKind.RelativeOrAbsolute);
                imageSource.EndInit();
                return imageSource;
            }           
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one-way; editing the image back into data is not supported.
            throw new NotSupportedException();
        }
    }
}
