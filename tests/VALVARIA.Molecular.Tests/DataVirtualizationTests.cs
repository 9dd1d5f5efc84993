/*
 * Checks the paged molecule result. MolecularDataProvider packs four molecules into each row
 * record, and NotifyCollection pages over those rows. The collection raises one Reset when its
 * provider is swapped or it is cleared. Its cached count and pages stay stale until then.
 * Molecules builds the sample data that the export tests use as well.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BelneLia.TorroRex.UI.Infrastructure;
using VALVARIA.Molecular;
using Xunit;

namespace VALVARIA.Molecular.Tests
{
    public class DataVirtualizationTests
    {
        /// <summary>
        /// Molecule i has compid "Mi", formula CiH(2i+2), moltype 4 when i is odd and 0 when even,
        /// and data i + 0.5. For example, i = 3 gives C3H8, type 4, 3.5.
        /// </summary>
        internal static List<MolecularData> Molecules(int count)
        {
            return Enumerable.Range(0, count)
                .Select(i => new MolecularData { index = i, compid = "M" + i, formula = "C" + i + "H" + (2 * i + 2), moltype = i % 2 * 4, data = i + 0.5 })
                .ToList();
        }

        [Fact]
        public void ResultPagesFourMoleculesARowAndFollowsTheProvider()
        {
            var provider = new MolecularDataProvider();
            provider.SetComposition(Molecules(9));
            var rawData = new NotifyCollection<VALVARIADataRecord>(provider);

            // Nine molecules at four a row make three rows. The rows' tags hold the index of each
            // row's first molecule, and the last row holds only M8 followed by three nulls.
            Assert.Equal(3, rawData.Count);
            IList<VALVARIADataRecord> rows = provider.GetRange(0, 3);
            Assert.Equal(new object[] { 0, 4, 8 }, rows.Select(r => ((VALVARIADataTag)r.Tag).CustomizedObject));
            Assert.All(rows, r => Assert.Equal(4, r.DataColumns.Count));
            VALVARIADataRecord third = rawData[2];
            Assert.Equal("M8", ((MolecularData)third[0]).compid);
            Assert.Equal(new object[] { null, null, null }, third.DataColumns.Skip(1));

            var actions = new List<NotifyCollectionChangedAction>();
            rawData.CollectionChanged += (s, e) => actions.Add(e.Action);
            var other = new MolecularDataProvider();
            other.SetComposition(Molecules(4));
            rawData.SetProvider(other);

            // Swapping the provider raises exactly one Reset, and the four molecules of the new
            // provider fit one row.
            Assert.Equal(NotifyCollectionChangedAction.Reset, Assert.Single(actions));
            Assert.Single(rawData);
        }

        [Fact]
        public void RangesPastTheEdgesAreShortAndClearReadsTheProviderAgain()
        {
            List<MolecularData> molecules = Molecules(9);
            var provider = new MolecularDataProvider();
            provider.SetComposition(molecules);

            // A range past the end comes back short, a negative start gives nothing, and a
            // provider without a composition counts zero.
            Assert.Single(provider.GetRange(2, 5));
            Assert.Empty(provider.GetRange(-1, 2));
            Assert.Equal(0, new MolecularDataProvider().Count());

            var rawData = new NotifyCollection<VALVARIADataRecord>(provider);
            Assert.Equal(3, rawData.Count);
            Assert.Equal("M0", ((MolecularData)rawData[0][0]).compid);
            // Growing the list the provider holds leaves the cached count of 3 and the cached
            // first page unchanged until Clear.
            molecules.InsertRange(0, Molecules(4).Select(m => new MolecularData { compid = "N" + m.index }));
            Assert.Equal(3, rawData.Count);
            Assert.Equal("M0", ((MolecularData)rawData[0][0]).compid);

            var resets = 0;
            rawData.CollectionChanged += (s, e) => resets += e.Action == NotifyCollectionChangedAction.Reset ? 1 : 0;
            rawData.Clear();

            Assert.Equal(1, resets);
            Assert.Equal(4, rawData.Count);
            // After Clear, 13 molecules make four rows, and the inserted N0 now comes first.
            Assert.Equal("N0", ((MolecularData)rawData[0][0]).compid);
        }
    }
}
