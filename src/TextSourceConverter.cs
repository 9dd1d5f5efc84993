/*
 * Turns a grid cell into display text for the numeric value of its molecular entry. It finds the
 * entry in the same way as the image converter, then picks a format from the value's magnitude.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.UI.Infrastructure;
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace VALVARIA.Molecular
{
    public class TextSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            IDataCell dc = value as IDataCell;
            if (dc == null) return null;
            VALVARIADataRecord record = (dc.Row as BindingDataRow).DataItem as VALVARIADataRecord;

            int? collIndex = dc.Column.Tag as int?;
            if (!collIndex.HasValue) return null;

            MolecularData yieldData = record[collIndex.Value] as MolecularData;

            if (yieldData == null) return null;

            // Values smaller in magnitude than 1e-8 stay "0".
            string text = "0";
            // Scientific notation covers magnitudes above 1e6 or from 1e-8 to 1e-3; for example,
            // 2500000 gives "2.500e+006" and 0.0005 gives "5.000e-004".
            if (Math.Abs(yieldData.data) > 1e6 || (Math.Abs(yieldData.data) <= 1e-3 && Math.Abs(yieldData.data) >= 1e-8))
            {
                text = yieldData.data.ToString("e3");
            }
            else if (!(Math.Abs(yieldData.data) < 1e-8))
                text = yieldData.data.ToString("f3");
            return  text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
