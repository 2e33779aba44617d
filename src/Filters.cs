/*
 * Lets a Revit pick operation accept only topography surfaces and toposolids, comparing each
 * element's exact runtime type.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace WelraDex
{
    public class TopoSelectionFilter : ISelectionFilter
    {
        public bool AllowElement(Element element)
        {
            var type = element.GetType();
            return type == typeof(TopographySurface) || type == typeof(Toposolid);
        }

        public bool AllowReference(Reference refer, XYZ point)
        {
            // Rejecting every reference allows only whole elements to be picked, never faces or
            // edges.
            return false;
        }
    }
}
