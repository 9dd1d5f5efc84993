using Unity;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;

namespace VALVARIA.Molecular
{
    public class ValvariaPlugInRegister
    {
        /// <summary>
        /// Constant key. Anything that matches on this string breaks if it changes.
        /// </summary>
        public string PlugInRegisterKey
        {
            get { return "VALVARIAMolecularIntegrator"; }
        }
    }
}
