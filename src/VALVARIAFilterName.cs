using BelneLia.TorroRex.Localization;

namespace VALVARIA.Molecular
{
    /// <summary>
    /// Provide some constants for FilterName
    /// </summary>
    public class VALVARIAFilterName
    {
        /// <summary>
        /// Include the Molecular types. The UI value is "Composition"
        /// </summary>
        public static string fn_cp = VALVARIABasicScreensResource.TextComposition;
        /// <summary>
        /// Include the "Cut Range" value. The UI value is "Cut Range"
        /// </summary>
        public static string fn_CR = VALVARIABasicScreensResource.TextCutRange;
        /// <summary>
        /// Include the value can be used to filter by "Carbon Number".
        /// </summary>
        public const string fn_CN = "Carbon Number";
        /// <summary>
        /// Include the value can be used to filter by "Boiling Point".
        /// </summary>
        public const string fn_BP = "Boiling Point";
        /// <summary>
        /// Include the value can be used to filter by "Base Type"
        /// </summary>
        public const string fn_BT = "Base Type";

        /// <summary>
        /// Get the FilterName string value in English. the input values include the value show in <see cref="MolecularFilterResultViewExt"/> "Column-Display" combobox.
        /// </summary>
        /// <param name="displayName">Input</param>
        /// <returns>Output</returns>
        public static string getEnglishString(string displayName)
        {
            // Matches only the exact text of the current localized resource, using ordinal
            // comparison. A name shown under a different culture or with different case will not
            // match.
            if (System.String.Equals(VALVARIABasicScreensResource.TextCutRange, displayName))
            {
                return "Cut Range";
            }
            if (System.String.Equals(VALVARIABasicScreensResource.TextComposition, displayName))
            {
                return "Composition";
            }
            // Any unrecognized name, including null, gives an empty string and not null.
            return string.Empty;
        }
    }
}
