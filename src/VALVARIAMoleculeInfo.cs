namespace VALVARIA.Molecular
{
    /// <summary>
    /// The UI model for Molecule data
    /// </summary>
    public class VALVARIAMoleculeInfo
    {
        /// <summary>
        /// Every property reads through this reference, so the values always reflect the current
        /// state of the wrapped record.
        /// </summary>
        private MolecularData _molecularDatum;
        /// <summary>
        /// Constructor of <see cref="VALVARIAMoleculeInfo"/>
        /// </summary>
        /// <param name="molecularDatum"><see cref="MolecularData"/></param>
        public VALVARIAMoleculeInfo(MolecularData molecularDatum)
        {
            _molecularDatum = molecularDatum;
        }

        /// <summary>
        /// Get the CompId
        /// </summary>
        public string CompId
        {
            // Each getter returns null when the record is null instead of throwing, so a row built
            // from a null record shows empty cells.
            get { return this._molecularDatum == null ? null : _molecularDatum.compid; }
        }
        /// <summary>
        /// Get Moledular formula
        /// </summary>
        public string MolFormula
        {
            get { return this._molecularDatum == null ? null : _molecularDatum.formula; }
        }
        /// <summary>
        /// Get Molecular type
        /// </summary>
        public string MolType
        {
            // This reads the record's ClassName member directly and does not call the GetClassName
            // extension.
            get { return this._molecularDatum == null ? null : _molecularDatum.ClassName; }
        }
        /// <summary>
        /// Get the value
        /// </summary>
        public double? MassFrac
        {
            // The cast to double? is needed so that both branches of the conditional have a common
            // nullable type.
            get { return this._molecularDatum == null ? null : (double?)_molecularDatum.data; }
        }

        /// <summary>
        /// TB values
        /// </summary>
        public double TB { get; set; }
    }
}
