/*
 * Checks the molecule rules. Class codes map to class names, a MolecularData list converts to
 * VALVARIAMoleculeInfo items position for position, and filter keys have English names.
 */
using System.Collections.Generic;
using System.Linq;
using VALVARIA.Molecular;
using Xunit;

namespace VALVARIA.Molecular.Tests
{
    public class MolecularRulesTests
    {
        [Fact]
        public void ClassNameNamesKnownCodesAndShowsOthersAsTheirNumber()
        {
            Assert.Equal("Thiophene/Sulfide [S1]", new MolecularData { moltype = 4 }.ClassName);
            // A code with no name comes back as its number in text.
            Assert.Equal("25", new MolecularData { moltype = 25 }.ClassName);
        }

        [Fact]
        public void GetMoleculeInfosKeepsOrderAndNulls()
        {
            // A null list gives null, not an empty list.
            Assert.Null(((List<MolecularData>)null).GetMoleculeInfos());

            var molecules = new List<MolecularData>
            {
                new MolecularData { compid = "A", formula = "C7H16", moltype = 0, data = 1.25 },
                null,
                new MolecularData { compid = "B", formula = "C4H4S", moltype = 4, data = 0.5 }
            };
            List<VALVARIAMoleculeInfo> infos = molecules.GetMoleculeInfos();

            Assert.Equal(3, infos.Count);
            // A null molecule stays null at its own index, so positions still line up with the
            // input.
            Assert.Null(infos[1]);
            Assert.Equal(new[] { "A", "B" }, new[] { infos[0].CompId, infos[2].CompId });
            Assert.Equal("Thiophene/Sulfide [S1]", infos[2].MolType);
        }

        [Fact]
        public void GetEnglishStringKnowsTheFilterNamesAlone()
        {
            Assert.Equal("Cut Range", VALVARIAFilterName.getEnglishString(VALVARIAFilterName.fn_CR));
            Assert.Equal("Composition", VALVARIAFilterName.getEnglishString(VALVARIAFilterName.fn_cp));
            // Text that is not a filter key gives an empty string, not the text itself.
            Assert.Equal(string.Empty, VALVARIAFilterName.getEnglishString("Boiling Point"));
        }
    }
}
