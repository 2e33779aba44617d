// Stand-in for Autodesk Revit's RevitAPI.dll (Revit cannot run here), only the members WelraDex calls:
// elements and their parameters, materials, the site, views and the reference intersector.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    /// <summary>Built-in parameters (only those WelraDex reads; the numbers are the stand-in's).</summary>
    public enum BuiltInParameter
    {
        INVALID = -1,
        MATERIAL_ID_PARAM = -1001001,
        IS_VISIBLE_PARAM = -1001002,
        MODEL_GRAPHICS_STYLE = -1001003,
        VIEW_DISCIPLINE = -1001004
    }

    /// <summary>How a parameter keeps its value.</summary>
    public enum StorageType
    {
        None = 0,
        Integer = 1,
        Double = 2,
        String = 3,
        ElementId = 4
    }

    /// <summary>The name (and kind) of a parameter.</summary>
    public class Definition
    {
        internal Definition(string name, ForgeTypeId specTypeId)
        {
            Name = name;
            SpecTypeId = specTypeId;
        }

        public string Name { get; }

        internal ForgeTypeId SpecTypeId { get; }
    }

    /// <summary>A parameter of an element, holding one value of its storage type.</summary>
    public class Parameter
    {
        private object value;

        internal Parameter(string name, StorageType storageType, object value, ForgeTypeId specTypeId = null)
        {
            Definition = new Definition(name, specTypeId);
            StorageType = storageType;
            this.value = value;
        }

        internal static StorageType StorageOf(ForgeTypeId specTypeId)
        {
            if (specTypeId == SpecTypeId.Boolean.YesNo) return StorageType.Integer;
            if (specTypeId == SpecTypeId.Reference.Material) return StorageType.ElementId;
            return StorageType.Double;
        }

        internal static object DefaultOf(StorageType storageType)
        {
            switch (storageType)
            {
                case StorageType.Integer: return 0;
                case StorageType.Double: return 0.0;
                case StorageType.ElementId: return ElementId.InvalidElementId;
                default: return null;
            }
        }

        public Definition Definition { get; }
        public StorageType StorageType { get; }

        public bool Set(int value) => SetValue(StorageType.Integer, value);
        public bool Set(double value) => SetValue(StorageType.Double, value);
        public bool Set(ElementId value) => SetValue(StorageType.ElementId, value);
        public bool Set(string value) => SetValue(StorageType.String, value);

        public int AsInteger() => value is int i ? i : 0;
        public double AsDouble() => value is double d ? d : 0;
        public ElementId AsElementId() => value as ElementId ?? ElementId.InvalidElementId;
        public string AsString() => value as string;

        private bool SetValue(StorageType storageType, object newValue)
        {
            if (storageType != StorageType)
                throw new Exceptions.InvalidOperationException("The storage type of the parameter " + Definition.Name + " is " + StorageType + ", not " + storageType + ".");
            value = newValue;
            return true;
        }
    }

    /// <summary>An element of a document.</summary>
    public class Element
    {
        private readonly Dictionary<BuiltInParameter, Parameter> builtIn = new Dictionary<BuiltInParameter, Parameter>();
        private readonly Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();
        private ElementId typeId = ElementId.InvalidElementId;

        internal Element()
        {
        }

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public Document Document { get; internal set; }
        public string Name { get; set; } = "";
        public virtual Location Location => null;

        /// <summary>The element this one is hosted by and deleted with (sub-regions, sub-divisions).</summary>
        internal virtual ElementId HostElementId => null;

        /// <summary>Parameters of this element that are not built-in (a family instance's family parameters).</summary>
        internal List<Parameter> OtherParameters { get; } = new List<Parameter>();

        internal Parameter AddBuiltIn(BuiltInParameter parameter, string name, StorageType storageType, object value)
        {
            return builtIn[parameter] = new Parameter(name, storageType, value);
        }

        /// <summary>Null when the element has no such parameter.</summary>
        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            return builtIn.TryGetValue(parameterId, out Parameter parameter) ? parameter : null;
        }

        public IList<Parameter> GetParameters(string name)
        {
            return builtIn.Values.Concat(OtherParameters).Where(p => p.Definition.Name == name).ToList();
        }

        public ElementId GetTypeId() => typeId;

        public ElementId ChangeTypeId(ElementId typeId)
        {
            this.typeId = typeId;
            return Id;
        }

        /// <summary>Simplified: the extent of a topography element's points, null for other elements.</summary>
        public BoundingBoxXYZ get_BoundingBox(View view) => TopoPoints.Box(TopoPoints.Of(this));

        /// <summary>The entity of the schema kept on the element; an invalid Entity when none.</summary>
        public Entity GetEntity(Schema schema)
        {
            return entities.TryGetValue(schema.GUID, out Entity entity) ? entity.Copy() : new Entity();
        }

        public void SetEntity(Entity entity)
        {
            entities[entity.Schema.GUID] = entity.Copy();
        }
    }

    /// <summary>A type of elements.</summary>
    public class ElementType : Element
    {
        internal ElementType()
        {
        }

        /// <summary>A copy of this type, named name, in the same document.</summary>
        public virtual ElementType Duplicate(string name)
        {
            if (new FilteredElementCollector(Document).OfClass(GetType()).Any(e => e.Name == name))
                throw new Exceptions.ArgumentException("The name " + name + " is already in use.");
            ElementType copy = CreateCopy();
            copy.Name = name;
            return Document.AddElement(copy);
        }

        internal virtual ElementType CreateCopy()
        {
            throw new NotSupportedException("The stand-in duplicates toposolid types only.");
        }
    }

    /// <summary>Where an element is.</summary>
    public abstract class Location
    {
    }

    /// <summary>A location at a point.</summary>
    public class LocationPoint : Location
    {
        internal LocationPoint(XYZ point)
        {
            Point = point;
        }

        public XYZ Point { get; }
    }

    /// <summary>An RGB color.</summary>
    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    /// <summary>A category of elements (here: the line style of model curves).</summary>
    public class Category
    {
        internal Category(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public Color LineColor { get; set; } = new Color(0, 0, 0);
    }

    /// <summary>A line style.</summary>
    public class GraphicsStyle : Element
    {
        internal GraphicsStyle(string name)
        {
            Name = name;
            GraphicsStyleCategory = new Category(name);
        }

        public Category GraphicsStyleCategory { get; }
    }

    /// <summary>A material.</summary>
    public class Material : Element
    {
        private Material(string name)
        {
            Name = name;
        }

        /// <summary>Throws ArgumentException when the name is already a material's.</summary>
        public static ElementId Create(Document document, string name)
        {
            if (!IsNameUnique(document, name))
                throw new Exceptions.ArgumentException("The given name is already in use as a material element name.");
            return document.AddElement(new Material(name)).Id;
        }

        public static bool IsNameUnique(Document document, string name)
        {
            return !new FilteredElementCollector(document).OfClass(typeof(Material)).Any(m => m.Name == name);
        }

        public Color Color { get; set; } = new Color(127, 127, 127);
        public bool UseRenderAppearanceForShading { get; set; }
        public ElementId AppearanceAssetId { get; set; } = ElementId.InvalidElementId;
    }

    /// <summary>The site of a project: latitude and longitude in radians.</summary>
    public class SiteLocation : ElementType
    {
        internal SiteLocation()
        {
            Name = "Internal";
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>A level.</summary>
    public class Level : Element
    {
        internal Level(string name, double elevation)
        {
            Name = name;
            Elevation = elevation;
        }

        public double Elevation { get; }
    }

    /// <summary>A group of elements.</summary>
    public class Group : Element
    {
        internal Group()
        {
            Name = "Group";
        }
    }

    /// <summary>A view.</summary>
    public class View : Element
    {
        internal View()
        {
        }

        public bool IsTemplate { get; internal set; }
    }

    /// <summary>The families of view types.</summary>
    public enum ViewFamily
    {
        Invalid = 101,
        ThreeDimensional = 102
    }

    /// <summary>A type of views.</summary>
    public class ViewFamilyType : ElementType
    {
        internal ViewFamilyType(string name, ViewFamily viewFamily)
        {
            Name = name;
            ViewFamily = viewFamily;
        }

        public ViewFamily ViewFamily { get; }
    }

    /// <summary>Where a 3D view looks from.</summary>
    public class ViewOrientation3D
    {
        public ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection)
        {
            EyePosition = eyePosition;
            UpDirection = upDirection;
            ForwardDirection = forwardDirection;
        }

        public XYZ EyePosition { get; }
        public XYZ UpDirection { get; }
        public XYZ ForwardDirection { get; }
    }

    /// <summary>A 3D view (nothing is drawn here).</summary>
    public class View3D : View
    {
        private ViewOrientation3D orientation = new ViewOrientation3D(XYZ.Zero, new XYZ(-1, 1, 2).Normalize(), new XYZ(-1, 1, -1).Normalize());

        internal View3D(string name)
        {
            Name = name;
            AddBuiltIn(BuiltInParameter.MODEL_GRAPHICS_STYLE, "Visual Style", StorageType.Integer, 1);
            AddBuiltIn(BuiltInParameter.VIEW_DISCIPLINE, "Discipline", StorageType.Integer, 1);
        }

        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType type) || type.ViewFamily != ViewFamily.ThreeDimensional)
                throw new Exceptions.ArgumentException("viewFamilyTypeId is not a 3D view type.");
            return document.AddElement(new View3D("3D View " + document.Elements.OfType<View3D>().Count()));
        }

        public bool IsLocked { get; internal set; }
        public bool IsSectionBoxActive { get; internal set; }
        public bool CropBoxActive { get; set; }
        public ViewOrientation3D GetOrientation() => orientation;
        public void SetOrientation(ViewOrientation3D newViewOrientation3D) => orientation = newViewOrientation3D;
    }

    /// <summary>What a ReferenceIntersector finds.</summary>
    public enum FindReferenceTarget
    {
        Element = 0,
        Mesh = 1,
        Edge = 2,
        Curve = 3,
        Face = 4,
        All = 5
    }

    /// <summary>A hit of a ReferenceIntersector: how far along the ray.</summary>
    public class ReferenceWithContext
    {
        internal ReferenceWithContext(double proximity)
        {
            Proximity = proximity;
        }

        public double Proximity { get; }
    }

    /// <summary>
    /// Casts rays at the target elements. Simplified, in the plainest way: only topography
    /// (TopographySurface, Toposolid) is hit, and only by a vertical ray. The ray hits an element when
    /// its XY lies within the XY extent of the element's points, at the elevation of the element's
    /// point nearest in XY (a sub-region or sub-division lies on its host: within its own extent, at
    /// the elevation of the host's nearest point). Proximity is the distance from the origin along the ray.
    /// </summary>
    public class ReferenceIntersector
    {
        private readonly ICollection<ElementId> targets;
        private readonly View3D view;

        public ReferenceIntersector(ICollection<ElementId> elementIds, FindReferenceTarget targetType, View3D view3d)
        {
            if (view3d == null)
                throw new ArgumentNullException("view3d");
            targets = elementIds.ToList();
            view = view3d;
        }

        public IList<ReferenceWithContext> Find(XYZ origin, XYZ direction)
        {
            var results = new List<ReferenceWithContext>();
            XYZ dir = direction.Normalize();
            if (Math.Abs(dir.Z) < 1 - 1e-9)
                return results;
            foreach (ElementId id in targets)
            {
                Element element = view.Document.GetElement(id);
                IList<XYZ> extent = TopoPoints.Of(element);
                if (extent == null || extent.Count == 0)
                    continue;
                if (origin.X < extent.Min(p => p.X) || origin.X > extent.Max(p => p.X) ||
                    origin.Y < extent.Min(p => p.Y) || origin.Y > extent.Max(p => p.Y))
                    continue;
                Element surface = element.HostElementId != null ? view.Document.GetElement(element.HostElementId) : element;
                XYZ nearest = TopoPoints.Of(surface).OrderBy(p => (p.X - origin.X) * (p.X - origin.X) + (p.Y - origin.Y) * (p.Y - origin.Y)).First();
                double proximity = (nearest.Z - origin.Z) / dir.Z;
                if (proximity >= 0)
                    results.Add(new ReferenceWithContext(proximity));
            }

            return results;
        }
    }
}
