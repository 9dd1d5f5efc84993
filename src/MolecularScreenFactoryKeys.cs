namespace VALVARIA.Molecular
{
    /// <summary>
    /// Provide screen names registered to shell frame.
    /// </summary>
    public static class MolecularScreenFactoryKeys
    {
        /// <summary>
        /// Molecular information part's screen name.
        /// </summary>
        public static string VALVARIAMolecularInformationScreen = "VALVARIAMolecularInformationScreen";
    }
}
