namespace VALVARIA.Molecular
{
    /// <summary>
    /// The view model type flags. Used to reside cached view model.
    /// </summary>
    public class MolecularViewModelType
    {
        /// <summary>
        /// IT is string "VALVARIAMolecularInformationViewModel"
        /// </summary>
        public const string VALVARIAMolecularInformationViewModel = "VALVARIAMolecularInformationViewModel";

        /// <summary>
        /// IT is string "MolecularFilterViewModel"
        /// </summary>
        public const string MolecularFilterViewModel = "MolecularFilterViewModel";

        /// <summary>
        /// IT is string "MolecularFilterResultViewModel"
        /// </summary>
        public const string MolecularFilterResultViewModel = "MolecularFilterResultViewModel";
    }
}
