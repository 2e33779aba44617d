using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using WelraDex;

namespace WelraDex.DataStructures
{
    /// <summary>
    /// A Revit 2024 Toposolid, or one of its sub-divisions, as the topography of an import.
    /// </summary>
    public class PMTopoSolid : TopoElement
    {
        /// <summary>
        /// The Toposolid this element stands for.
        /// </summary>
        public Toposolid TopoSolid
        {
            get
            {
                return Element as Toposolid;
            }
        }

        protected PMTopoSolid _parentElement = null;

        /// <summary>
        /// Wraps a Toposolid (TopoElement.Get).
        /// </summary>
        public PMTopoSolid(Element topoElement) : base(topoElement)
        {
        }

        /// <summary>
        /// The name users know this topography by.
        /// </summary>
        public override string TopoDisplayText()
        {
            return "Toposolid";
        }

        /// <summary>
        /// The name users know its sub-elements by.
        /// </summary>
        public override string SubElementDisplayText()
        {
            return "Sub-division";
        }

        /// <summary>
        /// True when the Toposolid is a sub-division of another one.
        /// </summary>
        public override bool IsSubElement()
        {
            return TopoSolid.HostTopoId != ElementId.InvalidElementId;
        }

        /// <summary>
        /// True for a sub-division, or for a Toposolid that hosts sub-divisions.
        /// </summary>
        public override bool HasSubElements()
        {
            if (IsSubElement())
                return true;

            return TopoSolid.GetSubDivisionIds().Count > 0;
        }

        /// <summary>
        /// The extent of the Toposolid in the model.
        /// </summary>
        public override BoundingBoxXYZ GetBoundingBox()
        {
            return Element.get_BoundingBox(null);
        }

        /// <summary>
        /// The host Toposolid of a sub-division; null for a Toposolid that is not one.
        /// </summary>
        public override TopoElement GetParentElement()
        {
            if (_parentElement != null)
                return _parentElement;

            if (IsSubElement())
            {
                var parent = Element.Document.GetElement(TopoSolid.HostTopoId) as Toposolid;
                _parentElement = (PMTopoSolid)TopoElement.Get(parent);
                return _parentElement;
            }

            return null;
        }

        /// <summary>
        /// Finds references on the Toposolid and, unless it is a sub-division, on its sub-divisions.
        /// </summary>
        public override ReferenceIntersector GetIntersector()
        {
            var ids = new List<ElementId>() { Element.Id };

            if (!IsSubElement())
            {
                foreach (var id in TopoSolid.GetSubDivisionIds())
                    ids.Add(id);
            }

            var doc = Element.Document;
            return new ReferenceIntersector(ids, FindReferenceTarget.All, doc.Get3dView());
        }

        /// <summary>
        /// A sub-division takes its shape from its host: terrain cannot be imported on it.
        /// Warns and cancels the import then.
        /// </summary>
        public override void ValidateTopoForTerrainImport()
        {
            if (IsSubElement())
            {
                PMMessages.ShowWarning("Cannot import terrain on a Sub-division.", System.Windows.MessageBoxButton.OK);
                throw new ImportCancelledException();
            }
        }

        /// <summary>
        /// Gives the Toposolid's top the heights of the given points: its shape is reset to the flat top,
        /// the boundary vertices that stand at a point's X and Y are moved to its height, and the other
        /// points are added as shape points at their height.
        /// </summary>
        public override void CreateTerrain(IList<XYZ> points)
        {
            var doc = Element.Document;

            using (Transaction t = new Transaction(doc, "WelraDex Terrain Import"))
            {
                t.Start();

                var editor = TopoSolid.GetSlabShapeEditor();

                // Start from the flat top, so that every offset is taken from it.
                editor.ResetSlabShape();
                doc.Regenerate();

                var vertices = editor.SlabShapeVertices.Cast<SlabShapeVertex>().ToList();
                double top = vertices[0].Position.Z;

                foreach (var pt in points)
                {
                    var vertex = vertices.FirstOrDefault(v => EqualXY(v.Position, pt)) ?? editor.AddPoint(pt);
                    editor.ModifySubElement(vertex, pt.Z - top);
                }

                t.Commit();
            }
        }

        private static bool EqualXY(XYZ point, XYZ other)
        {
            return new XYZ(point.X, point.Y, 0).IsAlmostEqualTo(new XYZ(other.X, other.Y, 0));
        }

        /// <summary>
        /// Sub-divisions take their material from their type: gives the Toposolid a type of its own
        /// whose top layer is of the material.
        /// </summary>
        public override void SetSubElementMaterial(Material material)
        {
            SetTopLayerMaterial(material.Id);
        }

        /// <summary>
        /// Gives the Toposolid a type of its own whose top layer has no material.
        /// </summary>
        public override void RemoveMaterial()
        {
            SetTopLayerMaterial(ElementId.InvalidElementId);
        }

        private void SetTopLayerMaterial(ElementId materialId)
        {
            var topoType = GF.GetUniqueToposolidType(Element.Document);

            var structure = topoType.GetCompoundStructure();
            structure.SetMaterialId(0, materialId);
            topoType.SetCompoundStructure(structure);

            Element.ChangeTypeId(topoType.Id);
        }

        /// <summary>
        /// Creates a sub-division of the Toposolid inside the loops.
        /// </summary>
        public override TopoElement CreateSubElement(IList<CurveLoop> bounds)
        {
            var subDivision = TopoSolid.CreateSubDivision(Element.Document, bounds);

            return TopoElement.Get(subDivision);
        }
    }
}
