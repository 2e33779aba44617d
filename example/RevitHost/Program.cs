using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

namespace RevitHost
{
    /// <summary>
    /// Does Revit's part for WelraDex on the Revit stand-ins (stubs/), and no more: reads the add-in manifest,
    /// starts the application it names, prints the ribbon it made and, given a command class, runs that command.
    ///
    /// Usage: mono RevitHost.exe [path/to/WelraDex.addin] [command class, e.g. WelraDex.ImportBuildings]
    /// The manifest is the WelraDex.addin beside RevitHost.exe (the build copies it there with WelraDex.dll),
    /// unless an argument ending in .addin names another. As in Revit, the manifest's Assembly is read
    /// relative to the manifest's folder.
    /// </summary>
    internal static class Program
    {
        // The example site: Zurich, in radians as Revit keeps it.
        private const double SiteLatitude = 47.3769 * Math.PI / 180;
        private const double SiteLongitude = 8.5417 * Math.PI / 180;

        // Half the side of the square toposurface, in meters.
        private const double TopoHalfSide = 100;

        private static int Main(string[] args)
        {
            string manifest = args.FirstOrDefault(a => a.EndsWith(".addin", StringComparison.OrdinalIgnoreCase))
                              ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WelraDex.addin");
            string commandClass = args.FirstOrDefault(a => !a.EndsWith(".addin", StringComparison.OrdinalIgnoreCase));

            // Revit reads the manifest and loads the application it names.
            XElement addIn = XDocument.Load(manifest).Root.Elements("AddIn")
                                      .First(e => (string)e.Attribute("Type") == "Application");
            string assemblyPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(manifest)), (string)addIn.Element("Assembly"));
            string fullClassName = (string)addIn.Element("FullClassName");
            Assembly assembly = Assembly.LoadFrom(assemblyPath);
            var externalApplication = (IExternalApplication)Activator.CreateInstance(assembly.GetType(fullClassName, true));

            // Revit starts, hands the application its startup handle, and says when it is ready.
            var application = new Application();
            var controlledApplication = new ControlledApplication(application);
            var uiControlledApplication = new UIControlledApplication(controlledApplication);
            Result startup = externalApplication.OnStartup(uiControlledApplication);
            Console.WriteLine($"{(string)addIn.Element("Name")}: {fullClassName} from {assemblyPath}, OnStartup {startup}");
            controlledApplication.RaiseApplicationInitialized();

            // The ribbon it made: tab / panel / button text -> command class.
            var buttons = new List<PushButton>();
            foreach (string tab in uiControlledApplication.RibbonTabNames)
            {
                foreach (RibbonPanel panel in uiControlledApplication.GetRibbonPanels(tab))
                {
                    foreach (PushButton button in panel.GetItems().OfType<PushButton>())
                    {
                        Console.WriteLine($"{tab} / {panel.Name} / {button.ItemText} -> {button.ClassName}");
                        buttons.Add(button);
                    }
                }
            }
            Console.WriteLine($"{buttons.Count} push buttons");

            int exitCode = 0;
            if (commandClass != null)
            {
                PushButton pressed = buttons.FirstOrDefault(b => b.ClassName == commandClass);
                if (pressed == null)
                {
                    Console.WriteLine($"No push button runs {commandClass}.");
                    exitCode = 1;
                }
                else
                {
                    Press(pressed, application);
                }
            }

            // Revit closes.
            Console.WriteLine($"OnShutdown {externalApplication.OnShutdown(uiControlledApplication)}");
            return exitCode;
        }

        /// <summary>
        /// Runs the button's command as Revit does, on a project document with a site and a square toposurface,
        /// and prints its Result and message, or the exception Revit would report.
        /// </summary>
        private static void Press(PushButton button, Application application)
        {
            Document document = application.NewProjectDocument(UnitSystem.Metric);
            using (var transaction = new Transaction(document, "Site"))
            {
                transaction.Start();
                document.SiteLocation.Latitude = SiteLatitude;
                document.SiteLocation.Longitude = SiteLongitude;
                double half = UnitUtils.ConvertToInternalUnits(TopoHalfSide, UnitTypeId.Meters);
                TopographySurface.Create(document, new List<XYZ>
                {
                    new XYZ(-half, -half, 0), new XYZ(half, -half, 0), new XYZ(half, half, 0), new XYZ(-half, half, 0)
                });
                transaction.Commit();
            }

            var data = new ExternalCommandData(new UIApplication(application));
            Console.WriteLine($"{button.ClassName}: Execute on \"{data.Application.ActiveUIDocument.Document.Title}\"");
            try
            {
                var command = (IExternalCommand)Activator.CreateInstance(Assembly.LoadFrom(button.AssemblyName).GetType(button.ClassName, true));
                string message = "";
                Result result = command.Execute(data, ref message, new ElementSet());
                Console.WriteLine($"Result {result}" + (string.IsNullOrEmpty(message) ? "" : $": {message}"));
            }
            catch (Exception e)
            {
                Console.WriteLine("Revit reports an exception:");
                for (Exception inner = e; inner != null; inner = inner.InnerException)
                {
                    Console.WriteLine($"  {inner.GetType().FullName}: {inner.Message}");
                }
            }
        }
    }
}
