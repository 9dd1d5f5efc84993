/*
 * Opens a screen that takes its view model from the screen subject and shows it in a molecular
 * information browser, with the view model's name as the header. If the subject carries no view
 * model, setup stops after the base initialization and the screen stays empty. Any exception
 * during setup is shown in a message box instead of propagating.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using Unity;
using System;
using System.Text;
using System.Windows;

namespace VALVARIA.Molecular
{
    public class VALVARIAMolecularInformationScreen : VALVARIABasicScreen
    {
        /// <summary>
        /// Same value as the entry in MolecularScreenFactoryKeys, the key under which this screen
        /// type is looked up.
        /// </summary>
        public static string FactoryKey
        {
            get { return MolecularScreenFactoryKeys.VALVARIAMolecularInformationScreen; }
        }

        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            try
            {
                base.InitializeScreen(container, screenSubjectOpaque, screenState);
                var valvariaScreenSubject = screenSubjectOpaque as VALVARIAScreenSubject;
                if (valvariaScreenSubject.ViewModel == null)
                {
                    return;
                }

                // ViewModel is assigned first, so the browser built on the next line receives the
                // same instance.
                ViewModel = valvariaScreenSubject.ViewModel;
                Content = new VALVARIAMolecularInformationBrowser { ViewModel = ViewModel };
                Header = valvariaScreenSubject.ViewModel.Name;
                VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);
                Focusable = false;
            }
            catch (Exception ex)
            {
                // The text holds the message, a newline and the stack trace. When there is an
                // inner exception, it adds a newline, then that exception's message and stack
                // trace.
                var message = new StringBuilder();
                message.Append(ex.Message);
                message.Append(Environment.NewLine);
                message.Append(ex.StackTrace);
                if (ex.InnerException != null)
                {
                    message.Append(Environment.NewLine);
                    message.Append(ex.InnerException.Message);
                    message.Append(ex.InnerException.StackTrace);
                }

                MessageBox.Show(message.ToString());
            }
        }

        /// <summary>
        /// A plain property, not a dependency property, so changing it does not update the browser
        /// that was already created.
        /// </summary>
        public IValvariaViewModel ViewModel { get; set; }
    }
}
