/*
 * Holds one molecule of a composition as public fields and gives its class a display name.
 * MolecularDataEx copies every field of an existing MolecularData into a new object and adds Tb,
 * so a record can be extended without touching the source instance. ClassName turns the numeric
 * moltype into a label.
 */
using BelneLia.TorroRex.UI.Infrastructure;

namespace VALVARIA.Molecular
{
    public class MolecularDataEx : MolecularData
    {
        /// <summary>
        /// Copies field by field instead of keeping a reference, so later changes to the source's
        /// fields don't reach this object; a null data throws NullReferenceException at the first
        /// read.
        /// </summary>
        public MolecularDataEx(MolecularData data)
        {
            compid = data.compid;
            this.data = data.data;
            formula = data.formula;
            index = data.index;
            moltype = data.moltype;
        }
        public double Tb { get; set; }
    }

    /// <summary>
    /// The fields are public and not checked, so moltype in particular may hold any int.
    /// </summary>
    public class MolecularData
    {
        /// <summary>
        /// data
        /// </summary>
        public double data;
        /// <summary>
        /// compid
        /// </summary>
        public string compid;
        /// <summary>
        /// index
        /// </summary>
        public int index;
        /// <summary>
        /// formula
        /// </summary>
        public string formula;
        /// <summary>
        /// moltype
        /// </summary>
        public int moltype;
        /// <summary>
        /// Class Name
        /// </summary>
        public string ClassName
        {
            get
            {
                // Codes 0 to 21 each map to a fixed label, with the element group in brackets; for
                // example moltype 7 gives "Sulfur-Oxygen [S1Ox]".
                switch (moltype)
                {
                    case 0:
                        return "Paraffins [HC]";
                    case 1:
                        return "Naphthenes [HC]";
                    case 2:
                        return "Aromatics [HC]";
                    case 3:
                        return "Mercaptans [S1]";
                    case 4:
                        return "Thiophene/Sulfide [S1]";
                    case 5:
                        return "Thiophene/Sulfide [S2]";
                    case 6:
                        return "Sulfoxides [S1Ox]";
                    case 7:
                        return "Sulfur-Oxygen [S1Ox]";
                    case 8:
                        return "Neutral Nitrogen [N1]";
                    case 9:
                        return "Neutral Nitrogen [N2]";
                    case 10:
                        return "Neutral Nitrogen-Sulfur [N1S1]";
                    case 11:
                        return "Neutral Nitrogen-Oxygen [N1Ox]";
                    case 12:
                        return "Basic Nitrogen [N1]";
                    case 13:
                        return "Basic Nitrogen [N2]";
                    case 14:
                        return "Basic Nitrogen-Sulfur [N1S1]";
                    case 15:
                        return "Basic Nitrogen-Oxygen [N1Ox]";
                    case 16:
                        return "Phenols [O1]";
                    case 17:
                        return "Paraffinic acids [O2]";
                    case 18:
                        return "Aromatic acids [O2]";
                    case 19:
                        return "Olefins [HC]";
                    case 20:
                        return "Nickel porphyrins [Ni]";
                    case 21:
                        return "Vanadium porphyrins [VO]";
                    // Any other code, negative or above 21, is shown as its bare number, so 30
                    // displays as "30" instead of failing.
                    default:
                        return moltype.ToString();
                }
            }
        }
    }
}
