using Microsoft.Practices.Unity;
using AspenTech.AspenFeedstockAssayManager.UI.Infrastructure;
using AspenTech.AspenFeedstockAssayManager.Infrastructure;
using AspenTech.AspenFeedstockAssayManager.Localization;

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
