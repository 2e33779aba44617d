// Stand-in for Autodesk Revit's RevitAPIUI.dll (Revit cannot run here), only what WelraDex calls:
// the running application, its active document in the UI, and the views open on it. There is no
// screen here: views are neither drawn nor zoomed.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// The running Revit session as the UI sees it.
    /// </summary>
    public class UIApplication
    {
        /// <summary>
        /// The UI of an application.
        /// </summary>
        public UIApplication(Application application)
        {
            Application = application;
        }

        /// <summary>
        /// The application (documents, creation, tolerances).
        /// </summary>
        public Application Application { get; }

        /// <summary>
        /// The document the user works in: here the project document made last in the application, or null when there is none.
        /// </summary>
        public UIDocument ActiveUIDocument
        {
            get
            {
                Document active = Application.Documents.Cast<Document>().LastOrDefault(d => !d.IsFamilyDocument);
                return active == null ? null : new UIDocument(active);
            }
        }

        /// <summary>
        /// The handle of Revit's main window: none here.
        /// </summary>
        public IntPtr MainWindowHandle => IntPtr.Zero;
    }

    /// <summary>
    /// A document open in the UI.
    /// </summary>
    public class UIDocument
    {
        /// <summary>
        /// The UI of a document.
        /// </summary>
        public UIDocument(Document document)
        {
            Document = document;
        }

        /// <summary>
        /// The document.
        /// </summary>
        public Document Document { get; }

        /// <summary>
        /// The document's selection, where the user picks elements.
        /// </summary>
        public global::Autodesk.Revit.UI.Selection.Selection Selection => new global::Autodesk.Revit.UI.Selection.Selection(Document);

        /// <summary>
        /// The view shown; setting it makes it the document's active view.
        /// </summary>
        public View ActiveView
        {
            get { return Document.ActiveView; }
            set { Document.ActiveView = value; }
        }

        /// <summary>
        /// The views open on the document: here the active one.
        /// </summary>
        public IList<UIView> GetOpenUIViews()
        {
            var views = new List<UIView>();
            if (Document.ActiveView != null) views.Add(new UIView(Document.ActiveView.Id));
            return views;
        }

        /// <summary>
        /// Redraws the active view: nothing to draw here.
        /// </summary>
        public void RefreshActiveView()
        {
        }
    }

    /// <summary>
    /// A view open in the UI.
    /// </summary>
    public class UIView
    {
        internal UIView(ElementId viewId)
        {
            ViewId = viewId;
        }

        /// <summary>
        /// The id of the view shown.
        /// </summary>
        public ElementId ViewId { get; }

        /// <summary>
        /// Zooms the view to show all it holds: nothing to zoom here.
        /// </summary>
        public void ZoomToFit()
        {
        }
    }
}
