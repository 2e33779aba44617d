/*
 * Wraps a Revit TopographySurface, which may be a main surface or a site subregion, behind the
 * TopoElement API. Whether it is a subregion drives most behaviour: a subregion reports its host
 * as parent, a main surface adds its hosted subregions to ray intersection, and terrain import is
 * refused for a subregion or for a host of subregions. CreateTerrain merges new points inside a
 * TopographyEditScope wrapping a Transaction, and ReOrderPts then removes old points absent from
 * the new set and moves matching points to their new elevation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.DirectContext3D;
using WelraDex;

namespace WelraDex.DataStructures
{
    public class PMTopoSurface : TopoElement
    {
        /// <summary>
        /// Builds the surface from the given points, assigns materialId to it and wraps the result
        /// directly rather than through TopoElement.Get.
        /// </summary>
        public static PMTopoSurface Create(Document doc, IList<XYZ> points, ElementId materialId)
        {
            var ts = TopographySurface.Create(doc, points);
            ts.MaterialId = materialId;

            return new PMTopoSurface(ts);
        }


        public TopographySurface TopoSurface
        {
            get
            {
                // Null when the wrapped Element is not a TopographySurface.
                return Element as TopographySurface;
            }
        }

        /// <summary>
        /// Caches the parent wrapper once GetParentElement has resolved it; stays null for a main
        /// surface, so that case is re-checked on every call.
        /// </summary>
        protected PMTopoSurface _parentElement = null;

        public PMTopoSurface(Element topoElement) : base(topoElement) 
        {
        }

        public override string TopoDisplayText()
        {
            return "Topography Surface";
        }

        public override string SubElementDisplayText()
        {
            return "Subregion";
        }

        public override bool IsSubElement()
        {
            return TopoSurface.IsSiteSubRegion;
        }

        /// <summary>
        /// A subregion also counts as having subelements, so this is true for any subregion and for
        /// a main surface hosting at least one subregion.
        /// </summary>
        public override bool HasSubElements()
        {
            if (IsSubElement())
                return true;

            return TopoSurface.GetHostedSubRegionIds().Count > 0;
        }

        public override BoundingBoxXYZ GetBoundingBox()
        {
            // Min starts at double.MaxValue and Max at double.MinValue so the first boundary point
            // sets both; with no boundary points these extremes are returned unchanged. Example:
            // points (0,0,5) and (10,4,2) give Min (0,0,2) and Max (10,4,5).
            var bb = new BoundingBoxXYZ();
            bb.Min = new XYZ(double.MaxValue, double.MaxValue, double.MaxValue);
            bb.Max = new XYZ(double.MinValue, double.MinValue, double.MinValue);

            foreach (var pt in TopoSurface.GetBoundaryPoints())
            {
                bb.Min = new XYZ(Math.Min(bb.Min.X, pt.X),
                              Math.Min(bb.Min.Y, pt.Y),
                              Math.Min(bb.Min.Z, pt.Z));
                bb.Max = new XYZ(Math.Max(bb.Max.X, pt.X),
                                 Math.Max(bb.Max.Y, pt.Y),
                                 Math.Max(bb.Max.Z, pt.Z));
            }

            return bb;
        }

        public override TopoElement GetParentElement()
        {
            if (_parentElement != null)
                return _parentElement;

            if (IsSubElement())
            {
                // Looks up the host through the subregion's HostId and wraps it with
                // TopoElement.Get, then caches it.
                var parent = Element.Document.GetElement(TopoSurface.AsSiteSubRegion().HostId) as TopographySurface;
                _parentElement = (PMTopoSurface)TopoElement.Get(parent);
                return _parentElement;
            }

            return null;
        }

        public override ReferenceIntersector GetIntersector()
        {
            var ids = new List<ElementId>() { Element.Id };

            var ts = TopoSurface;
            // A main surface also adds every hosted subregion, so rays report hits on those
            // elements as well as on the surface itself.
            if (!IsSubElement())
            {
                foreach (var id in ts.GetHostedSubRegionIds())
                    ids.Add(id);
            }


            var doc = Element.Document;
            return new ReferenceIntersector(ids, FindReferenceTarget.All, doc.Get3dView());
        }

        public override void ValidateTopoForTerrainImport()
        {
            var ts = TopoSurface;
            // Each failing check warns the user and throws ImportCancelledException, so the import
            // continues only on a main surface with no subregions.
            if (IsSubElement())
            {
                PMMessages.ShowWarning("Cannot import terrain on a Subregion.", System.Windows.MessageBoxButton.OK);
                throw new ImportCancelledException();
            }

            if (ts.GetHostedSubRegionIds().Count > 0)
            {
                PMMessages.ShowWarning("Cannot import terrain on a Toposurface that contains Subregions.", System.Windows.MessageBoxButton.OK);
                throw new ImportCancelledException();
            }
        }


        public override void CreateTerrain(IList<XYZ> points)
        {
            var doc = Element.Document;
            var ts = TopoSurface;

            using (var editscope = new TopographyEditScope(doc, "WelraDex Terrain Import"))
            {
                // The edit scope is started on the surface before the inner transaction edits its
                // points, and the transaction is committed before the scope is committed.
                editscope.Start(ts.Id);

                using (Transaction t = new Transaction(doc, "WelraDex Terrain Import"))
                {
                    t.Start();

                    // Get the existing points and add the new points to the surface.
                    var existingPts = ts.GetPoints();
                    ts.AddPoints(points);

                    // The existing points were read before AddPoints, so ReOrderPts can still tell
                    // the old points from the new ones.
                    ReOrderPts(points, ts, existingPts);

                    t.Commit();
                }

                editscope.Commit(new TopoPointsFailureProcessor());
            }
        }

        /// <summary>
        /// Deletes each old point whose X and Y match no new point, then moves each remaining old
        /// point that shares X and Y with a new point to that new point's Z. Example: old (0,0,1)
        /// and (5,0,1), new (0,0,3) and (9,9,2): (5,0,1) is deleted and the point at (0,0) is
        /// raised to elevation 3.
        /// </summary>
        private void ReOrderPts(IList<XYZ> points, TopographySurface ts, IList<XYZ> existingPts)
        {
            // Get the unique points based on X and Y
            var uniqueOldPoints = existingPts.Where(pt => NotEqualXY(pt, points)).ToList();

            // Remove the points so the original points are at the end of the list.
            if (uniqueOldPoints.Count != 0)
                ts.DeletePoints(uniqueOldPoints);

            // These are the old points that share X and Y with some new point, so they are the
            // only ones whose elevation can change.
            var originalPoints = existingPts.Where(pt => NotEqualXY(pt, uniqueOldPoints)).ToList();

            foreach (var pt in points)
            {
                foreach (var origPt in originalPoints)
                {
                    if (pt.X == origPt.X && pt.Y == origPt.Y)
                    {
                        if (pt.Z != origPt.Z)
                            ts.ChangePointElevation(origPt, pt.Z);
                        // Only the first matching old point is adjusted for each new point.
                        break;
                    }
                }
            }
        }

        public override void SetSubElementMaterial(Material material)
        {
            TopoSurface.MaterialId = material.Id;
        }

        public override void RemoveMaterial()
        {
            // Clears the material by assigning InvalidElementId.
            TopoSurface.MaterialId = ElementId.InvalidElementId;
        }


        /// <summary>
        /// Returns Continue for every failure without inspecting or resolving any of them.
        /// </summary>
        public class TopoPointsFailureProcessor : IFailuresPreprocessor
        {
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                return FailureProcessingResult.Continue;
            }
        }


        public override TopoElement CreateSubElement(IList<CurveLoop> bounds)
        {
            // Creates a subregion hosted on this surface's Id from the boundary loops and wraps
            // the subregion's own TopographySurface.
            var sr = SiteSubRegion.Create(Element.Document, bounds, Id);

            return TopoElement.Get(sr.TopographySurface);
        }
    }
}
