// Stand-in for Autodesk Revit's RevitAPI.dll (Revit cannot run here), only the members WelraDex calls:
// topography surfaces and their sub-regions (before Revit 2024), Toposolids and their sub-divisions
// (Revit 2024), each keeping its points, sub-elements and material.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Architecture;

namespace Autodesk.Revit.DB
{
    /// <summary>The points of topography elements, for the reference intersector and bounding boxes.</summary>
    internal static class TopoPoints
    {
        public static IList<XYZ> Of(Element element)
        {
            if (element is TopographySurface surface) return surface.GetPoints();
            if (element is Toposolid solid) return solid.SlabShapeVertexPositions();
            return null;
        }

        /// <summary>The points on the XY extent of the points (the outline of an axis-aligned set).</summary>
        public static IList<XYZ> Outer(IList<XYZ> points)
        {
            if (points.Count == 0) return new List<XYZ>();
            double minX = points.Min(p => p.X), maxX = points.Max(p => p.X), minY = points.Min(p => p.Y), maxY = points.Max(p => p.Y);
            return points.Where(p => p.X == minX || p.X == maxX || p.Y == minY || p.Y == maxY).ToList();
        }

        /// <summary>The corners of the loops at the elevation of the host's nearest point (a sub-element lies on its host).</summary>
        public static IList<XYZ> OnHost(IList<CurveLoop> loops, IList<XYZ> hostPoints)
        {
            return loops.SelectMany(loop => loop.Select(c => c.GetEndPoint(0))).Select(p =>
            {
                XYZ nearest = hostPoints.OrderBy(h => (h.X - p.X) * (h.X - p.X) + (h.Y - p.Y) * (h.Y - p.Y)).FirstOrDefault();
                return new XYZ(p.X, p.Y, nearest?.Z ?? p.Z);
            }).ToList();
        }

        /// <summary>Whether the XY extents of two point sets overlap with an area (touching edges do not).</summary>
        public static bool Overlap(IList<XYZ> a, IList<XYZ> b)
        {
            const double tol = 1e-6;
            return Math.Min(a.Max(p => p.X), b.Max(p => p.X)) - Math.Max(a.Min(p => p.X), b.Min(p => p.X)) > tol &&
                   Math.Min(a.Max(p => p.Y), b.Max(p => p.Y)) - Math.Max(a.Min(p => p.Y), b.Min(p => p.Y)) > tol;
        }

        public static BoundingBoxXYZ Box(IList<XYZ> points)
        {
            if (points == null || points.Count == 0) return null;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
            };
        }
    }

    /// <summary>The layers of a host type, each with a material.</summary>
    public class CompoundStructure
    {
        private readonly List<ElementId> materials;

        internal CompoundStructure(IEnumerable<ElementId> materials)
        {
            this.materials = materials.ToList();
        }

        public ElementId GetMaterialId(int layerIdx) => materials[layerIdx];
        public void SetMaterialId(int layerIdx, ElementId materialId) => materials[layerIdx] = materialId;
        internal CompoundStructure Copy() => new CompoundStructure(materials);
    }

    /// <summary>A type of host elements (walls, floors, toposolids), with its layers.</summary>
    public class HostObjAttributes : ElementType
    {
        private CompoundStructure structure = new CompoundStructure(new[] { ElementId.InvalidElementId });

        internal HostObjAttributes()
        {
        }

        public CompoundStructure GetCompoundStructure() => structure.Copy();
        public void SetCompoundStructure(CompoundStructure structure) => this.structure = structure.Copy();

        internal override ElementType CreateCopy()
        {
            var copy = (HostObjAttributes)MemberwiseClone();
            copy.structure = structure.Copy();
            return copy;
        }
    }

    /// <summary>A type of toposolids: the material of its top layer is the toposolid's.</summary>
    public class ToposolidType : HostObjAttributes
    {
        internal ToposolidType(string name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// A Revit 2024 toposolid: its top is shaped by vertices above its flat top (the elevation of its
    /// level), or a sub-division of another toposolid, lying on it.
    /// </summary>
    public class Toposolid : Element
    {
        private readonly IList<XYZ> outline;
        private readonly double flatTop;
        internal readonly List<SlabShapeVertex> Vertices;

        private Toposolid(IList<XYZ> points, double flatTop, ElementId hostTopoId)
        {
            outline = TopoPoints.Outer(points).Select(p => new XYZ(p.X, p.Y, flatTop)).ToList();
            this.flatTop = flatTop;
            HostTopoId = hostTopoId;
            Vertices = points.Select(p => new SlabShapeVertex(p)).ToList();
        }

        /// <summary>A toposolid whose top passes through the points.</summary>
        public static Toposolid Create(Document document, IList<XYZ> points, ElementId topoTypeId, ElementId levelId)
        {
            if (!(document.GetElement(topoTypeId) is ToposolidType))
                throw new Exceptions.ArgumentException("topoTypeId is not a toposolid type.");
            double top = (document.GetElement(levelId) as Level)?.Elevation ?? 0;
            var solid = new Toposolid(points, top, ElementId.InvalidElementId);
            solid.ChangeTypeId(topoTypeId);
            return document.AddElement(solid);
        }

        /// <summary>The sub-division inside the loops, of this toposolid's type, lying on it.</summary>
        public Toposolid CreateSubDivision(Document document, IList<CurveLoop> curveLoops)
        {
            var subDivision = new Toposolid(TopoPoints.OnHost(curveLoops, SlabShapeVertexPositions()), flatTop, Id);
            subDivision.ChangeTypeId(GetTypeId());
            return document.AddElement(subDivision);
        }

        public ElementId HostTopoId { get; }

        internal override ElementId HostElementId => HostTopoId == ElementId.InvalidElementId ? null : HostTopoId;

        public IList<ElementId> GetSubDivisionIds()
        {
            return Document.Elements.OfType<Toposolid>().Where(t => t.HostTopoId == Id).Select(t => t.Id).ToList();
        }

        public SlabShapeEditor GetSlabShapeEditor() => new SlabShapeEditor(this);

        internal IList<XYZ> SlabShapeVertexPositions() => Vertices.Select(v => v.Position).ToList();

        internal void Reset()
        {
            Vertices.Clear();
            Vertices.AddRange(outline.Select(p => new SlabShapeVertex(p)));
        }

        internal double FlatTop => flatTop;
    }

    /// <summary>A vertex of the shaped top of a toposolid.</summary>
    public class SlabShapeVertex
    {
        internal SlabShapeVertex(XYZ position)
        {
            Position = position;
        }

        public XYZ Position { get; internal set; }
    }

    /// <summary>The vertices of a shaped top.</summary>
    public class SlabShapeVertexArray : IEnumerable
    {
        private readonly List<SlabShapeVertex> items;

        internal SlabShapeVertexArray(IEnumerable<SlabShapeVertex> vertices)
        {
            items = vertices.ToList();
        }

        public int Size => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>Edits the shaped top of a toposolid.</summary>
    public class SlabShapeEditor
    {
        private readonly Toposolid solid;

        internal SlabShapeEditor(Toposolid solid)
        {
            this.solid = solid;
        }

        public SlabShapeVertexArray SlabShapeVertices => new SlabShapeVertexArray(solid.Vertices);

        /// <summary>The top is flat again: only the outline's vertices stay, at the flat top.</summary>
        public void ResetSlabShape() => solid.Reset();

        /// <summary>A new vertex at the location's X and Y, on the flat top.</summary>
        public SlabShapeVertex AddPoint(XYZ location)
        {
            var vertex = new SlabShapeVertex(new XYZ(location.X, location.Y, solid.FlatTop));
            solid.Vertices.Add(vertex);
            return vertex;
        }

        /// <summary>Moves the vertex to the flat top plus the offset.</summary>
        public void ModifySubElement(SlabShapeVertex vertex, double offset)
        {
            vertex.Position = new XYZ(vertex.Position.X, vertex.Position.Y, solid.FlatTop + offset);
        }
    }
}

// PMTopoSurface.cs imports Autodesk.Revit.DB.DirectContext3D and uses none of it; C# needs the namespace
// to hold a type, so it holds this one real type name, which nothing calls.
namespace Autodesk.Revit.DB.DirectContext3D
{
    /// <summary>Revit's drawing context for DirectContext3D servers; here only so that the namespace exists.</summary>
    public static class DrawContext
    {
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    /// <summary>A topography surface of points, or a sub-region of one (IsSiteSubRegion).</summary>
    public class TopographySurface : Element
    {
        private readonly List<XYZ> points;
        private readonly ElementId subRegionHostId;

        internal TopographySurface(IEnumerable<XYZ> points, ElementId subRegionHostId)
        {
            this.points = points.ToList();
            this.subRegionHostId = subRegionHostId;
            AddBuiltIn(BuiltInParameter.MATERIAL_ID_PARAM, "Material", StorageType.ElementId, ElementId.InvalidElementId);
        }

        public static TopographySurface Create(Document document, IList<XYZ> points)
        {
            if (points.Count < 3)
                throw new Exceptions.ArgumentException("A topography surface needs at least three points.");
            return document.AddElement(new TopographySurface(points, null));
        }

        internal override ElementId HostElementId => subRegionHostId;

        public ElementId MaterialId
        {
            get { return get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM).AsElementId(); }
            set { get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM).Set(value); }
        }

        public bool IsSiteSubRegion => subRegionHostId != null;

        public SiteSubRegion AsSiteSubRegion() => IsSiteSubRegion ? new SiteSubRegion(this) : null;

        public IList<ElementId> GetHostedSubRegionIds()
        {
            return Document.Elements.OfType<TopographySurface>().Where(t => Id.Equals(t.subRegionHostId)).Select(t => t.Id).ToList();
        }

        public IList<XYZ> GetPoints() => points.ToList();

        /// <summary>Simplified: the points on the XY extent of the points (the outline of an axis-aligned set).</summary>
        public IList<XYZ> GetBoundaryPoints() => TopoPoints.Outer(points);

        /// <summary>A point at the X and Y of an existing point is not added: the existing one stays.</summary>
        public void AddPoints(IList<XYZ> points)
        {
            foreach (XYZ point in points)
                if (!this.points.Any(p => p.X == point.X && p.Y == point.Y))
                    this.points.Add(point);
        }

        public void DeletePoints(IList<XYZ> points)
        {
            foreach (XYZ point in points)
                this.points.Remove(Find(point));
        }

        public void ChangePointElevation(XYZ point, double elevation)
        {
            int index = points.IndexOf(Find(point));
            points[index] = new XYZ(point.X, point.Y, elevation);
        }

        private XYZ Find(XYZ point)
        {
            XYZ found = points.FirstOrDefault(p => p.IsAlmostEqualTo(point));
            if (found == null)
                throw new Exceptions.ArgumentException("The point " + point + " is not a point of the surface.");
            return found;
        }
    }

    /// <summary>A sub-region of a topography surface: a surface that lies on its host inside curve loops.</summary>
    public class SiteSubRegion : IDisposable
    {
        internal SiteSubRegion(TopographySurface surface)
        {
            TopographySurface = surface;
        }

        /// <summary>
        /// Throws InvalidOperationException, as Revit does, when the loops overlap a sub-region already on
        /// the host (compared by XY extent: the loops are rectangles in practice; touching edges are fine).
        /// </summary>
        public static SiteSubRegion Create(Document document, IList<CurveLoop> curveLoops, ElementId hostTopoSurfaceId)
        {
            if (!(document.GetElement(hostTopoSurfaceId) is TopographySurface host) || host.IsSiteSubRegion)
                throw new Exceptions.ArgumentException("hostTopoSurfaceId is not a topography surface.");
            IList<XYZ> corners = TopoPoints.OnHost(curveLoops, host.GetPoints());
            foreach (ElementId id in host.GetHostedSubRegionIds())
                if (TopoPoints.Overlap(corners, ((TopographySurface)document.GetElement(id)).GetPoints()))
                    throw new Exceptions.InvalidOperationException("The given curve loops intersect with curve loops of existing Subregions hosted on the same Topography surface.");
            return new SiteSubRegion(document.AddElement(new TopographySurface(corners, hostTopoSurfaceId)));
        }

        public ElementId HostId => TopographySurface.HostElementId;
        public TopographySurface TopographySurface { get; }

        public void Dispose()
        {
        }
    }

    /// <summary>The edit of a topography surface's points (simplified: its changes apply at once and are not undone).</summary>
    public class TopographyEditScope : IDisposable
    {
        private readonly Document document;

        public TopographyEditScope(Document document, string transactionName)
        {
            this.document = document;
        }

        public bool IsActive { get; private set; }

        public ElementId Start(ElementId topoSurfaceId)
        {
            if (!(document.GetElement(topoSurfaceId) is TopographySurface))
                throw new Exceptions.ArgumentException("topoSurfaceId is not a topography surface.");
            IsActive = true;
            return topoSurfaceId;
        }

        /// <summary>Nothing in the stand-in posts failures, so the preprocessor is not called.</summary>
        public TransactionStatus Commit(IFailuresPreprocessor failuresPreprocessor)
        {
            if (!IsActive)
                throw new Exceptions.InvalidOperationException("The edit scope is not active.");
            IsActive = false;
            return TransactionStatus.Committed;
        }

        public void Dispose()
        {
            IsActive = false;
        }
    }
}
