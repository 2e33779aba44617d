// Stand-in for Autodesk Revit's RevitAPI.dll (Revit cannot run here), only the members WelraDex calls:
// the application and its documents, the start-up events, the attributes of commands and the
// exceptions Revit throws. The public constructors of Application and ControlledApplication,
// Application.NewProjectDocument and ControlledApplication.RaiseApplicationInitialized are how a
// host (example/RevitHost) and the tests stand in for Revit starting and opening a project.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Visual;

namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>The running Revit application: its documents, tolerances and creation methods.</summary>
    public class Application
    {
        internal const double ShortCurveToleranceValue = 0.00256026455729167;

        private readonly List<Document> documents = new List<Document>();
        private int projects;
        private int families;

        /// <summary>Stand-in only (Revit makes its application itself): a running application with no document open.</summary>
        public Application()
        {
            Create = new Creation.Application();
        }

        public Creation.Application Create { get; }

        public double ShortCurveTolerance => ShortCurveToleranceValue;

        /// <summary>The open documents, in the order they were made.</summary>
        public DocumentSet Documents => new DocumentSet(documents);

        /// <summary>Raised when failures are processed: never here, as nothing in the stand-in posts failures.</summary>
        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing
        {
            add { }
            remove { }
        }

        /// <summary>
        /// A new project document (the host's and the tests' way to open one). It holds a site
        /// (latitude and longitude 0), a level, a 3D view (the active view) and its view type, and a
        /// toposolid type.
        /// </summary>
        public Document NewProjectDocument(UnitSystem unitSystem)
        {
            var document = new Document(this, false, "Project" + ++projects, unitSystem);
            document.SiteLocation = document.AddElement(new SiteLocation());
            document.AddElement(new Level("Level 1", 0));
            document.AddElement(new ViewFamilyType("3D View", ViewFamily.ThreeDimensional));
            document.ActiveView = document.AddElement(new View3D("{3D}"));
            document.AddElement(new ToposolidType("Toposolid"));
            documents.Add(document);
            return document;
        }

        /// <summary>Simplified: the template (a Revit file that is not shipped) is not read; the new family document is empty.</summary>
        public Document NewFamilyDocument(string templateFileName)
        {
            var document = new Document(this, true, "Family" + ++families, UnitSystem.Imperial);
            document.FamilyTemplatePath = templateFileName;
            documents.Add(document);
            return document;
        }

        /// <summary>The assets of the material library: a "Generic" appearance asset.</summary>
        public IList<Asset> GetAssets(AssetType assetType) => AssetLibrary.Appearance();

        internal void RemoveDocument(Document document) => documents.Remove(document);
    }

    /// <summary>The application as add-ins see it while Revit starts: its events.</summary>
    public class ControlledApplication
    {
        private readonly Application application;

        /// <summary>Stand-in only (Revit makes it itself): the start-up view of an application, for a host.</summary>
        public ControlledApplication(Application application)
        {
            this.application = application;
        }

        /// <summary>Raised once Revit has started; the sender is the Application.</summary>
        public event EventHandler<ApplicationInitializedEventArgs> ApplicationInitialized;

        /// <summary>Stand-in only: the host's hook to say the application has started (raises ApplicationInitialized with the Application as sender).</summary>
        public void RaiseApplicationInitialized()
        {
            ApplicationInitialized?.Invoke(application, new ApplicationInitializedEventArgs());
        }
    }
}

namespace Autodesk.Revit.Attributes
{
    /// <summary>How Revit handles transactions around a command.</summary>
    public enum TransactionMode
    {
        Manual = 1,
        ReadOnly = 2
    }

    /// <summary>When Revit regenerates during a command.</summary>
    public enum RegenerationOption
    {
        Manual = 1
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
            Mode = mode;
        }

        public TransactionMode Mode { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option)
        {
            Option = option;
        }

        public RegenerationOption Option { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    /// <summary>The base of the exceptions Revit throws.</summary>
    public class ApplicationException : System.ApplicationException
    {
        public ApplicationException(string message) : base(message) { }
    }

    public class ArgumentException : ApplicationException
    {
        public ArgumentException(string message) : base(message) { }
    }

    public class ArgumentsInconsistentException : ArgumentException
    {
        public ArgumentsInconsistentException(string message) : base(message) { }
    }

    public class InvalidOperationException : ApplicationException
    {
        public InvalidOperationException(string message) : base(message) { }
    }

    /// <summary>Thrown when the user cancels (a pick, a dialog).</summary>
    public class OperationCanceledException : ApplicationException
    {
        public OperationCanceledException(string message) : base(message) { }
    }
}
