// Stands in for the host program: it does the host's part for the Molecular Information screen
// and no more, over the in-memory assay of the stand-in. WPF runs it on Windows only.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;
using Unity;
using VALVARIA.Molecular;

namespace MolecularHost
{
    public static class Program
    {
        /// <summary>
        /// WPF needs its UI to run on a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            var application = new Application();
            var container = new UnityContainer();
            // The CSV is looked for next to the executable; if it is missing, the assay's
            // File.ReadAllLines throws before any window opens.
            var assay = new MemoryAssay(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MolecularAssay.csv"));
            var units = new ValvariaUnitTable();
            container.RegisterInstance<IEventAggregator>(new EventAggregator());
            container.RegisterInstance<IValvariaDocument>(new ValvariaDocument("C"));
            container.RegisterInstance<IValvariaUnitTable>(units);
            // The same unit table object answers for both interfaces, so both resolve to one
            // instance.
            container.RegisterInstance<IValvariaPropertyList>(units);
            container.RegisterInstance<IValvariaCalculateAssay>(assay);

            IValvariaPlugInRegister plugIn = new ValvariaPlugInRegister();
            // The plug-in registers into the container only after the host's instances are in it;
            // the view model and screen are resolved by FactoryKey only after this call.
            plugIn.Register(container);

            var viewModel = container.Resolve<IValvariaViewModel>(VALVARIAMolecularInformationScreen.FactoryKey);
            viewModel.Name = "Molecular Information";
            // The view model takes the assay as its data before the screen is given the view
            // model.
            viewModel.SetDataObject(assay);
            var screen = container.Resolve<VALVARIABasicScreen>(VALVARIAMolecularInformationScreen.FactoryKey);
            screen.InitializeScreen(container, new VALVARIAScreenSubject { ViewModel = viewModel }, new ScreenState());

            // The button binds the view model's "Export" command; docking it at the top leaves the
            // rest of the DockPanel to the screen, its last child.
            var export = new Button { Content = "Export", Command = viewModel.GetCommand("Export") };
            var panel = new DockPanel();
            DockPanel.SetDock(export, Dock.Top);
            panel.Children.Add(export);
            panel.Children.Add(screen);
            // Run blocks until the window closes.
            application.Run(new Window { Title = viewModel.Name, Content = panel, Width = 1200, Height = 800 });
        }
    }
}
