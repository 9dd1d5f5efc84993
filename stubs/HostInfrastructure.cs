// Stand-in for the host program's infrastructure library (BelneLia.TorroRex.Infrastructure): the
// assay, document, case, unit and property services the plug-in reaches through the container,
// and the plug-in interface the host loads plug-ins by. Plain versions of the document, units and
// properties are here for the example host; the in-memory assay is in MemoryAssay.cs.
using System.Collections.Generic;
using System.Linq;
using Unity;

namespace BelneLia.TorroRex.Infrastructure
{
    public interface IValvariaPlugInRegister
    {
        string PlugInRegisterKey { get; }

        void Register(IUnityContainer container);
    }

    public interface IValvariaAssay
    {
        /// <summary>
        /// The molecules whose boiling point, in the given temperature unit, lies within
        /// [ibp, fbp], with their fractions on the given basis ("Mass", "Vol" or "Mol").
        /// </summary>
        IValvariaAssayMCCompInfo GetMCCompInfo(string basis, double ibp, double fbp, string temperatureUnit);
    }

    /// <summary>
    /// Index-aligned arrays, one entry a molecule.
    /// </summary>
    public interface IValvariaAssayMCCompInfo
    {
        double[] MassFrac { get; }
        string[] CompID { get; }
        string[] MolFormula { get; }
        int[] MolType { get; }
    }

    public interface IValvariaCalculateAssay
    {
        /// <summary>
        /// The molecule's properties by name; temperatures in the given unit.
        /// </summary>
        Dictionary<string, double> GetMCPropertyForMolecule(string compid, string temperatureUnit);
    }

    public interface IValvariaDocument
    {
        IValvariaCase GetCurrentCase();
    }

    public interface IValvariaCase
    {
        IValvariaUnitSet CurrentUnits { get; }
    }

    public interface IValvariaUnitSet
    {
        IValvariaUnitValue GetUnitValueForDimension(string dimensionName);
    }

    public interface IValvariaUnitValue
    {
        string Name { get; }

        double ConvertSIToThis(double siValue);
    }

    public interface IValvariaUnitDimension
    {
        string Name { get; }

        IValvariaUnitValue FindValue(string unitName);
    }

    public interface IValvariaUnitTable
    {
        IValvariaUnitDimension FindDimension(string dimensionName);
    }

    public interface IValvariaProperty
    {
        IValvariaUnitDimension Units { get; }
    }

    public interface IValvariaPropertyList
    {
        IValvariaProperty Find(string propertyName);
    }

    /// <summary>
    /// A unit as a linear map from SI: value = si * Scale + Offset.
    /// </summary>
    public class ValvariaUnitValue : IValvariaUnitValue
    {
        private readonly double _scale;
        private readonly double _offset;

        public ValvariaUnitValue(string name, double scale, double offset)
        {
            Name = name;
            _scale = scale;
            _offset = offset;
        }

        public string Name { get; }

        public double ConvertSIToThis(double siValue)
        {
            return siValue * _scale + _offset;
        }
    }

    /// <summary>
    /// A dimension and its units; Temperature knows K (SI), C and F.
    /// </summary>
    public class ValvariaUnitDimension : IValvariaUnitDimension, IValvariaProperty
    {
        public static readonly ValvariaUnitDimension Temperature = new ValvariaUnitDimension("Temperature",
            new ValvariaUnitValue("K", 1, 0),
            new ValvariaUnitValue("C", 1, -273.15),
            new ValvariaUnitValue("F", 1.8, -459.67));

        private readonly ValvariaUnitValue[] _values;

        public ValvariaUnitDimension(string name, params ValvariaUnitValue[] values)
        {
            Name = name;
            _values = values;
        }

        public string Name { get; }

        /// <summary>
        /// A property of this dimension has it as its units.
        /// </summary>
        public IValvariaUnitDimension Units
        {
            get { return this; }
        }

        public IValvariaUnitValue FindValue(string unitName)
        {
            return _values.FirstOrDefault(v => v.Name == unitName);
        }
    }

    /// <summary>
    /// The unit table and property list of the example host: both know Temperature alone.
    /// </summary>
    public class ValvariaUnitTable : IValvariaUnitTable, IValvariaPropertyList
    {
        public IValvariaUnitDimension FindDimension(string dimensionName)
        {
            return dimensionName == ValvariaUnitDimension.Temperature.Name ? ValvariaUnitDimension.Temperature : null;
        }

        public IValvariaProperty Find(string propertyName)
        {
            return propertyName == "Temperature" ? ValvariaUnitDimension.Temperature : null;
        }
    }

    /// <summary>
    /// A document with one case, whose units show temperatures in the given unit.
    /// </summary>
    public class ValvariaDocument : IValvariaDocument, IValvariaCase, IValvariaUnitSet
    {
        private readonly IValvariaUnitValue _temperatureUnit;

        public ValvariaDocument(string temperatureUnit)
        {
            _temperatureUnit = ValvariaUnitDimension.Temperature.FindValue(temperatureUnit);
        }

        public IValvariaCase GetCurrentCase()
        {
            return this;
        }

        public IValvariaUnitSet CurrentUnits
        {
            get { return this; }
        }

        public IValvariaUnitValue GetUnitValueForDimension(string dimensionName)
        {
            return dimensionName == ValvariaUnitDimension.Temperature.Name ? _temperatureUnit : null;
        }
    }
}
