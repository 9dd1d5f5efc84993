// Stand-in for the host program's assay: a plain in-memory assay of the molecules in a CSV file
// (MolecularAssay.csv beside this file), for the example host.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace BelneLia.TorroRex.Infrastructure
{
    public class MemoryAssay : IValvariaAssay, IValvariaCalculateAssay
    {
        private class Molecule
        {
            public string CompId;
            public string Formula;
            public int MolType;
            public double BoilingPointK;
            public Dictionary<string, double> Fractions;
            public Dictionary<string, double> Properties;
        }

        private class CompInfo : IValvariaAssayMCCompInfo
        {
            public double[] MassFrac { get; set; }
            public string[] CompID { get; set; }
            public string[] MolFormula { get; set; }
            public int[] MolType { get; set; }
        }

        private readonly List<Molecule> _molecules = new List<Molecule>();

        /// <summary>
        /// Reads a CSV whose header is CompID,Formula,Class,TB(K),Mass,Vol,Mol and then the
        /// property names; one molecule a line.
        /// </summary>
        public MemoryAssay(string csvPath)
        {
            string[] lines = File.ReadAllLines(csvPath);
            string[] header = lines[0].Split(',');
            foreach (string line in lines.Skip(1).Where(l => l.Trim().Length > 0))
            {
                string[] cells = line.Split(',');
                double[] numbers = cells.Skip(3).Select(c => double.Parse(c, CultureInfo.InvariantCulture)).ToArray();
                var molecule = new Molecule
                {
                    CompId = cells[0],
                    Formula = cells[1],
                    MolType = int.Parse(cells[2], CultureInfo.InvariantCulture),
                    BoilingPointK = numbers[0],
                    Fractions = new Dictionary<string, double> { { "Mass", numbers[1] }, { "Vol", numbers[2] }, { "Mol", numbers[3] } },
                    Properties = new Dictionary<string, double>()
                };
                for (int i = 7; i < cells.Length; i++)
                {
                    molecule.Properties[header[i]] = numbers[i - 3];
                }
                _molecules.Add(molecule);
            }
        }

        public IValvariaAssayMCCompInfo GetMCCompInfo(string basis, double ibp, double fbp, string temperatureUnit)
        {
            IValvariaUnitValue unit = ValvariaUnitDimension.Temperature.FindValue(temperatureUnit);
            List<Molecule> inRange = _molecules.Where(m =>
            {
                double tb = unit.ConvertSIToThis(m.BoilingPointK);
                return tb >= ibp && tb <= fbp;
            }).ToList();
            return new CompInfo
            {
                MassFrac = inRange.Select(m => m.Fractions[basis]).ToArray(),
                CompID = inRange.Select(m => m.CompId).ToArray(),
                MolFormula = inRange.Select(m => m.Formula).ToArray(),
                MolType = inRange.Select(m => m.MolType).ToArray()
            };
        }

        /// <summary>
        /// The molecule's properties and its boiling point as "TB" in the given unit; none for an
        /// unknown molecule.
        /// </summary>
        public Dictionary<string, double> GetMCPropertyForMolecule(string compid, string temperatureUnit)
        {
            var properties = new Dictionary<string, double>();
            Molecule molecule = _molecules.FirstOrDefault(m => m.CompId == compid);
            if (molecule != null)
            {
                properties["TB"] = ValvariaUnitDimension.Temperature.FindValue(temperatureUnit).ConvertSIToThis(molecule.BoilingPointK);
                foreach (var property in molecule.Properties)
                {
                    properties[property.Key] = property.Value;
                }
            }
            return properties;
        }
    }
}
