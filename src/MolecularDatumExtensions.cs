/*
 * Turns molecular model data into values for the UI: a display class name chosen from the integer
 * molecule type, and a wrapper object built from a single datum. The public GetClassName reads the
 * datum's moltype and passes it to a private overload that holds the lookup, while GetMoleculeInfo
 * checks for null before wrapping.
 */
namespace VALVARIA.Molecular
{
    /// <summary>
    /// Provide some Extension methods for the model data
    /// </summary>
    public static class MolecularDatumExtensions
    {
        /// <summary>
        /// The the moleulerType name for UI
        /// </summary>
        /// <param name="molecularDatum"> The model data</param>
        /// <returns></returns>
        public static string GetClassName(this MolecularData molecularDatum)
        {
            // A null datum is not checked here, so reading moltype throws NullReferenceException,
            // whereas GetMoleculeInfo returns null for the same input.
            return GetClassName(molecularDatum.moltype);
        }

        private static string GetClassName(int moltype)
        {
            // className stays null for any moltype outside 0 to 21, so negative or unknown codes
            // give callers null rather than a label.
            string className = null;
            // For example, moltype 4 gives "Thiophene/Sulfide [S1]"; codes 4 and 5 share a class
            // label and differ only in the bracketed sulfur count.
            switch (moltype)
            {
                case 0: className = "Paraffins [HC]"; break;
                case 1: className = "Naphthenes [HC]"; break;
                case 2: className = "Aromatics [HC]"; break;
                case 3: className = "Mercaptans [S1]"; break;
                case 4: className = "Thiophene/Sulfide [S1]"; break;
                case 5: className = "Thiophene/Sulfide [S2]"; break;
                case 6: className = "Sulfoxide [SOx]"; break;
                case 7: className = "Sulfur/Oxygen [SOx]"; break;
                case 8: className = "Neutral Nitrogen [N1]"; break;
                case 9: className = "Neutral Nitrogen [N2]"; break;
                case 10: className = "Neutral Nitrogen/Sulfur [N1S1]"; break;
                case 11: className = "Neutral Nitrogen/Oxygen [N1Ox]"; break;
                case 12: className = "Basic Nitrogen [N1]"; break;
                case 13: className = "Basic Nitrogen [N2]"; break;
                case 14: className = "Basic Nitrogen/Sulfur [N1S1]"; break;
                case 15: className = "Basic Nitrogen/Oxygen [N1Ox]"; break;
                case 16: className = "Phenols [O1]"; break;
                case 17: className = "Paraffinic Acids [O2]"; break;
                case 18: className = "Aromatic Acids [O2]"; break;
                case 19: className = "Olefins [HC]"; break;
                case 20: className = "Nickel Porphyrins [Ni]"; break;
                case 21: className = "Vanadium Porphyrins [VO]"; break;
            }
            return className;
        }

        /// <summary>
        /// Return the corresponding <see cref="VALVARIAMoleculeInfo"/> for the input <see cref="MolecularData"/>. If the input is null, will return null.
        /// </summary>
        /// <param name="molecularDatum"><see cref="MolecularData"></see></param>
        /// <returns><see cref="VALVARIAMoleculeInfo"/></returns>
        public static VALVARIAMoleculeInfo GetMoleculeInfo(this MolecularData molecularDatum)
        {
            if (molecularDatum == null)
                return null;

            // Each call creates a new wrapper, so two calls on the same datum give distinct
            // objects.
            return new VALVARIAMoleculeInfo(molecularDatum);
        }
    }
}
