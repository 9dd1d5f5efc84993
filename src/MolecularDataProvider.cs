using BelneLia.TorroRex.UI.Infrastructure;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Collections.ObjectModel;
using BelneLia.TorroRex.Utility;
using System;

namespace VALVARIA.Molecular
{
    /// <summary>
    /// Provider date for molecular screens
    /// </summary>
    public class MolecularDataProvider : IRecordsProvider<VALVARIADataRecord>
    {
        /// <summary>
        /// Store data
        /// </summary>
        List<MolecularData> RawData;
        /// <summary>
        /// Holds Conditions
        /// </summary>
        ObservableCollection<VALVARIAItemFilterCondition> _conditions = new ObservableCollection<VALVARIAItemFilterCondition>();
        /// <summary>
        /// Gets and sets Conditions
        /// </summary>
        public ObservableCollection<VALVARIAItemFilterCondition> Conditions
        {
            get
            {
                return _conditions;
            }
            set
            {
                _conditions = value;
            }
        }
        /// <summary>
        /// Returns the number of available records with the current filter criteria
        /// </summary>
        /// <returns>The number of records</returns>
        public int Count()
        {
            if (RawData == null)
            {
                return 0;
            }
            int rawcount = RawData.Count();

            int rem = 0;
            if(rawcount % 4 > 0)
            {
                rem = 1;
            }

            return (rawcount / 4) + rem;
        }

        /// <summary>
        /// Retrieves a range of records
        /// </summary>
        /// <param name="startIndex">The starting index within the data set.</param>
        /// <param name="count">The number of records to retrieve.</param>
        /// <returns>A list of records.</returns>
        public IList<VALVARIADataRecord> GetRange(int startIndex, int count)
        {
            Trace.WriteLine("" + startIndex + System.Environment.NewLine);

            var records = new List<VALVARIADataRecord>();
            // startIndex and count are in rows. A negative row or one past the end stops the loop,
            // so fewer records than count may come back.
            var rowCount = Count();
            for (var index = 0; index < count; index++)
            {
                var currentIndex = startIndex + index;
                if (currentIndex >= rowCount || currentIndex < 0)
                {
                    break;
                }
                // Offset of the row's first molecule; row 2 starts at molecule 8.
                int firstMoleculeIndex = currentIndex * 4;

                var record = new VALVARIADataRecord();
                // The tag carries the molecule offset of the row's first cell, not the row number.
                record.Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.Record, CustomizedObject = firstMoleculeIndex };
                for (int moleculeIndex = firstMoleculeIndex; moleculeIndex < firstMoleculeIndex + 4; moleculeIndex++)
                {
                    // The last row is padded with null cells so every row always has exactly four
                    // columns.
                    if (RawData.Count <= moleculeIndex)
                    {
                        record.DataColumns.Add(null);
                    }
                    else
                    {
                        record.DataColumns.Add(RawData[moleculeIndex]);
                    }
                }
                records.Add(record);
            }
            return records;
        }

        /// <summary>
        /// Keeps the given list itself; Count and GetRange read whatever it holds at call time.
        /// </summary>
        public void SetComposition(List<MolecularData> data)
        {
            RawData = data;
        }
    }
}
