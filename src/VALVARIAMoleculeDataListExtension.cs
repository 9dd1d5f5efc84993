using System.Collections.Generic;
using System.Linq;


namespace VALVARIA.Molecular
{
    /// <summary>
    /// Provide some Extension methods for the model data
    /// </summary>
    public static class VALVARIAMoleculeDataListExtension
    {
        /// <summary>
        /// Get the corresponding <see cref="VALVARIAMoleculeInfo"/> for the input <see cref="List<MolecularData>"/>. If the input list is null, will return null.
        /// </summary>
        /// <param name="molecularDataList">List of <see cref="MolecularData"/></param>
        /// <returns>List of <see cref="VALVARIAMoleculeInfo"/></returns>
        public static List<VALVARIAMoleculeInfo> GetMoleculeInfos(this List<MolecularData> molecularDataList)
        {
            // A null list gives null, while an empty list gives an empty list.
            if (molecularDataList == null)
                return null;

            var moleculeInfos = new List<VALVARIAMoleculeInfo>();
            // Iterates a copy made by ToList, so one output entry is added per input entry in the
            // same order. A null entry in the input gives a null entry in the output, because
            // GetMoleculeInfo returns null for it.
            molecularDataList.ToList().ForEach(x =>
            {
                var moleculeInfo = x.GetMoleculeInfo();
                moleculeInfos.Add(moleculeInfo);
            });

            return moleculeInfos;
        }
    }
}
