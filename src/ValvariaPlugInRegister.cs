using Unity;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;

namespace VALVARIA.Molecular
{
    public class ValvariaPlugInRegister : IValvariaPlugInRegister
    {
        /// <summary>
        /// Constant key. Anything that matches on this string breaks if it changes.
        /// </summary>
        public string PlugInRegisterKey
        {
            get { return "VALVARIAMolecularIntegrator"; }
        }

        /// <summary>
        /// Registers the screen, and under the same key a factory for its view model: resolved from
        /// the container, so that Unity fills its dependencies, and initialized with its children.
        /// </summary>
        public void Register(IUnityContainer container)
        {
            container.RegisterType<VALVARIABasicScreen, VALVARIAMolecularInformationScreen>(VALVARIAMolecularInformationScreen.FactoryKey);
            container.RegisterFactory<IValvariaViewModel>(VALVARIAMolecularInformationScreen.FactoryKey, c =>
            {
                var viewModel = c.Resolve<VALVARIAMolecularBrowserViewModel>();
                viewModel.Initialize();
                return viewModel;
            });
        }
    }
}
