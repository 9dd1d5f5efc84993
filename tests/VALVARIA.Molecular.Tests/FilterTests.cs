/*
 * Fills a MolecularFilterViewModel's raw data with rows of filter key, lower bound, upper bound
 * and unit. It checks that GetConditions turns each non-null bound into a condition on the
 * filter's English name, and that after Clear it yields no conditions.
 */
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.GridControls.Filter;
using BelneLia.TorroRex.UI.Infrastructure;
using VALVARIA.Molecular;
using Xunit;

namespace VALVARIA.Molecular.Tests
{
    public class FilterTests
    {
        [Fact]
        public void BoundsBecomeTheConditionsTheResultReadsUntilCleared()
        {
            var filter = new MolecularFilterViewModel();
            // Composition has no lower bound, so it should give only its LessEqual condition.
            var rows = new[]
            {
                new object[] { VALVARIAFilterName.fn_CR, 100.0, 300.0, "C" },
                new object[] { VALVARIAFilterName.fn_cp, null, 2.5, "%" }
            };
            foreach (object[] row in rows)
            {
                // The filter key is carried in the tag as well as in the first column.
                var record = new VALVARIADataRecord { Tag = new VALVARIADataTag { CustomizedObject = row[0] } };
                record.DataColumns.AddRange(row);
                filter.RawData.DataRecords.Add(record);
            }

            var conditions = new List<VALVARIAItemFilterCondition>();
            filter.RunCommand("GetConditions", conditions);

            var expected = new[]
            {
                ("Cut Range", DataColumnFilterOperator.GreaterEqual, (object)100.0),
                ("Cut Range", DataColumnFilterOperator.LessEqual, (object)300.0),
                ("Composition", DataColumnFilterOperator.LessEqual, (object)2.5)
            };
            // Conditions follow the row order, with the lower bound before the upper; the unit
            // column never appears in them.
            Assert.Equal(expected, conditions.Select(c => (c.FieldName, c.Operator, c.Operand)));

            filter.RunCommand("Clear", null);
            conditions.Clear();
            filter.RunCommand("GetConditions", conditions);
            Assert.Empty(conditions);
        }
    }
}
