// Stand-in for Autodesk Revit's RevitAPIUI.dll (Revit cannot run here), only what WelraDex calls:
// the contracts of external commands and applications, and the data Revit hands a command.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// What a command or an application tells Revit when it ends.
    /// </summary>
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1
    }

    /// <summary>
    /// A command that Revit runs when its push button is pressed.
    /// </summary>
    public interface IExternalCommand
    {
        /// <summary>
        /// Runs the command; on failure, message is what Revit shows the user.
        /// </summary>
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    /// <summary>
    /// An add-in application that Revit starts (from its .addin manifest) and shuts down with itself.
    /// </summary>
    public interface IExternalApplication
    {
        /// <summary>
        /// Called once when Revit starts: the place to build the ribbon.
        /// </summary>
        Result OnStartup(UIControlledApplication application);

        /// <summary>
        /// Called once when Revit closes.
        /// </summary>
        Result OnShutdown(UIControlledApplication application);
    }

    /// <summary>
    /// What Revit hands a command: the application, with its active document.
    /// </summary>
    public class ExternalCommandData
    {
        /// <summary>
        /// Stand-in only (Revit builds it itself): the data a host hands a command over this application.
        /// </summary>
        public ExternalCommandData(UIApplication application)
        {
            Application = application;
        }

        /// <summary>
        /// The running application and its active document.
        /// </summary>
        public UIApplication Application { get; }
    }
}
