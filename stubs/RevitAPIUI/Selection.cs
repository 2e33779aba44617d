// Stand-in for Autodesk Revit's RevitAPIUI.dll (Revit cannot run here), only what WelraDex calls:
// the user's pick in the model. Nobody clicks here, so the pick is the first element the filter allows.
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    /// <summary>
    /// What the user may pick.
    /// </summary>
    public enum ObjectType
    {
        Nothing = 0,
        Element = 1,
        PointOnElement = 2,
        Edge = 3,
        Face = 4,
        LinkedElement = 5,
        Subelement = 6
    }

    /// <summary>
    /// Decides which elements and references the user may pick.
    /// </summary>
    public interface ISelectionFilter
    {
        /// <summary>
        /// Whether the element may be picked.
        /// </summary>
        bool AllowElement(Element elem);

        /// <summary>
        /// Whether the reference (a face, edge or point of an element) may be picked.
        /// </summary>
        bool AllowReference(Reference reference, XYZ position);
    }

    /// <summary>
    /// The selection of a document open in the UI.
    /// </summary>
    public class Selection
    {
        private readonly Document document;

        internal Selection(Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// Stands in for the user's pick: the first element of the document that the filter allows.
        /// Throws OperationCanceledException, as Revit does when the user cancels, when there is none.
        /// </summary>
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
        {
            Element picked = new FilteredElementCollector(document).WhereElementIsNotElementType()
                                                                 .FirstOrDefault(selectionFilter.AllowElement);
            if (picked == null)
                throw new Autodesk.Revit.Exceptions.OperationCanceledException("Nothing that may be picked: " + statusPrompt);
            return new Reference(picked);
        }
    }
}
