using System;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace WelraDex
{
    /// <summary>
    /// The add-in Revit starts (named in WelraDex.addin): builds the WelraDex ribbon tab and keeps the running application.
    /// </summary>
    public class App : IExternalApplication
    {
        /// <summary>
        /// The name of the ribbon tab holding every WelraDex command.
        /// </summary>
        public const string TAB_NAME = "WelraDex";

        /// <summary>
        /// The running Revit application, set once Revit has started.
        /// </summary>
        public static UIApplication UIApplication { get; private set; }

        /// <summary>
        /// The units of the active document.
        /// </summary>
        public static Units Units => UIApplication.ActiveUIDocument.Document.GetUnits();

        /// <summary>
        /// Revit's main window as a WPF window, or null when there is none.
        /// </summary>
        public static Window GetRevitWindow()
        {
            IntPtr handle = UIApplication.MainWindowHandle;
            if (handle == IntPtr.Zero) return null;
            return HwndSource.FromHwnd(handle)?.RootVisual as Window;
        }

        /// <summary>
        /// Makes the WelraDex tab: a panel for each import kind with its Import and Settings buttons, and an Account panel.
        /// </summary>
        public Result OnStartup(UIControlledApplication application)
        {
            application.ControlledApplication.ApplicationInitialized += OnApplicationInitialized;

            application.CreateRibbonTab(TAB_NAME);
            AddImportPanel(application, "Buildings", typeof(ImportBuildings), typeof(BuildingsSettings));
            AddImportPanel(application, "Imagery", typeof(ImportImagery), typeof(ImagerySettings));
            AddImportPanel(application, "Paths", typeof(ImportPaths), typeof(PathsSettings));
            AddImportPanel(application, "Rails", typeof(ImportRails), typeof(RailsSettings));
            AddImportPanel(application, "Roads", typeof(ImportRoads), typeof(RoadsSettings));
            AddImportPanel(application, "Terrain", typeof(ImportTerrain), typeof(TerrainSettings));
            AddImportPanel(application, "Trees", typeof(ImportTrees), typeof(TreesSettings));
            AddImportPanel(application, "Water", typeof(ImportWater), typeof(WaterSettings));
            AddImportPanel(application, "SmartSite", typeof(ImportSmartSite), typeof(SmartSiteSettings));

            RibbonPanel account = application.CreateRibbonPanel(TAB_NAME, "Account");
            AddButton(account, "Buy Credits", typeof(BuyMoreCredits));
            AddButton(account, "License", typeof(LicenseManager));

            return Result.Succeeded;
        }

        /// <summary>
        /// Nothing to release.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        private static void OnApplicationInitialized(object sender, ApplicationInitializedEventArgs e)
        {
            UIApplication = new UIApplication(sender as Application);
        }

        private static void AddImportPanel(UIControlledApplication application, string name, Type import, Type settings)
        {
            RibbonPanel panel = application.CreateRibbonPanel(TAB_NAME, name);
            AddButton(panel, "Import", import);
            AddButton(panel, "Settings", settings);
        }

        private static void AddButton(RibbonPanel panel, string text, Type command)
        {
            string assembly = Assembly.GetExecutingAssembly().Location;
            panel.AddItem(new PushButtonData(command.Name, text, assembly, command.FullName));
        }
    }
}
