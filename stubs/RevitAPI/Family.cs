// Stand-in for Autodesk Revit's RevitAPI.dll (Revit cannot run here), only the members WelraDex calls:
// families, their parameters and types, and the forms a family document records with what defines
// them (extrusions, blends, revolutions, sweeps, model curves, combinations, family instances).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    /// <summary>A family loaded into a document.</summary>
    public class Family : Element
    {
        internal Family(string name, Document sourceDocument)
        {
            Name = name;
            SourceDocument = sourceDocument;
        }

        internal Document SourceDocument { get; }
        internal List<ElementId> SymbolIds { get; } = new List<ElementId>();

        /// <summary>The family's instance parameters, with the values of the type that was current when it was loaded.</summary>
        internal List<KeyValuePair<FamilyParameter, object>> InstanceParameters { get; } = new List<KeyValuePair<FamilyParameter, object>>();

        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(SymbolIds);
    }

    /// <summary>A type of a family, that instances are placed of.</summary>
    public class FamilySymbol : ElementType
    {
        internal FamilySymbol(Family family, string name)
        {
            Family = family;
            Name = name;
        }

        public Family Family { get; }
        public bool IsActive { get; private set; }
        public void Activate() => IsActive = true;
    }

    /// <summary>A placed instance of a family symbol, with the family's instance parameters.</summary>
    public class FamilyInstance : Element
    {
        private readonly LocationPoint location;

        internal FamilyInstance(XYZ point, FamilySymbol symbol, StructuralType structuralType)
        {
            Symbol = symbol;
            Name = symbol.Name;
            StructuralType = structuralType;
            location = new LocationPoint(point);
            ChangeTypeId(symbol.Id);
            foreach (KeyValuePair<FamilyParameter, object> parameter in symbol.Family.InstanceParameters)
                OtherParameters.Add(new Parameter(parameter.Key.Definition.Name, parameter.Key.StorageType, parameter.Value, parameter.Key.Definition.SpecTypeId));
        }

        public FamilySymbol Symbol { get; }
        public StructuralType StructuralType { get; }
        public override Location Location => location;
    }

    /// <summary>A parameter of a family document.</summary>
    public class FamilyParameter
    {
        internal FamilyParameter(string name, ForgeTypeId specTypeId, bool isInstance)
        {
            Definition = new Definition(name, specTypeId);
            IsInstance = isInstance;
            StorageType = Parameter.StorageOf(specTypeId);
        }

        public Definition Definition { get; }
        public bool IsInstance { get; }
        public StorageType StorageType { get; }
    }

    /// <summary>The parameters of a family document.</summary>
    public class FamilyParameterSet : IEnumerable
    {
        private readonly List<FamilyParameter> items;

        internal FamilyParameterSet(IEnumerable<FamilyParameter> parameters)
        {
            items = parameters.ToList();
        }

        public int Size => items.Count;
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A type of a family document: the values of its parameters.</summary>
    public class FamilyType
    {
        private readonly Dictionary<FamilyParameter, object> values = new Dictionary<FamilyParameter, object>();

        internal FamilyType(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public int? AsInteger(FamilyParameter familyParameter) => GetValue(familyParameter) as int?;
        public double? AsDouble(FamilyParameter familyParameter) => GetValue(familyParameter) as double?;
        public ElementId AsElementId(FamilyParameter familyParameter) => GetValue(familyParameter) as ElementId;
        public string AsString(FamilyParameter familyParameter) => GetValue(familyParameter) as string;

        internal object GetValue(FamilyParameter familyParameter)
        {
            return values.TryGetValue(familyParameter, out object value) ? value : null;
        }

        internal void SetValue(FamilyParameter familyParameter, object value) => values[familyParameter] = value;
    }

    /// <summary>The types and parameters of a family document, and which element parameters they drive.</summary>
    public class FamilyManager
    {
        private readonly List<FamilyParameter> parameters = new List<FamilyParameter>();
        private readonly List<FamilyType> types = new List<FamilyType>();

        internal FamilyManager(Document document)
        {
        }

        public FamilyType CurrentType { get; set; }

        public FamilyParameterSet Parameters => new FamilyParameterSet(parameters);

        public IList<FamilyParameter> GetParameters() => parameters.ToList();

        /// <summary>Makes a type and makes it current.</summary>
        public FamilyType NewType(string typeName)
        {
            if (types.Any(t => t.Name == typeName))
                throw new Exceptions.ArgumentException("The type name " + typeName + " is already in use.");
            var type = new FamilyType(typeName);
            foreach (FamilyParameter parameter in parameters)
                type.SetValue(parameter, CurrentType?.GetValue(parameter) ?? Parameter.DefaultOf(parameter.StorageType));
            types.Add(type);
            return CurrentType = type;
        }

        public FamilyParameter AddParameter(string parameterName, ForgeTypeId groupTypeId, ForgeTypeId specTypeId, bool isInstance)
        {
            if (get_Parameter(parameterName) != null)
                throw new Exceptions.ArgumentException("The parameter name " + parameterName + " is already in use.");
            var parameter = new FamilyParameter(parameterName, specTypeId, isInstance);
            parameters.Add(parameter);
            foreach (FamilyType type in types)
                type.SetValue(parameter, Parameter.DefaultOf(parameter.StorageType));
            return parameter;
        }

        public FamilyParameter get_Parameter(string name) => parameters.FirstOrDefault(p => p.Definition.Name == name);

        public void Set(FamilyParameter familyParameter, int value) => SetValue(familyParameter, StorageType.Integer, value);
        public void Set(FamilyParameter familyParameter, double value) => SetValue(familyParameter, StorageType.Double, value);
        public void Set(FamilyParameter familyParameter, ElementId value) => SetValue(familyParameter, StorageType.ElementId, value);

        private void SetValue(FamilyParameter familyParameter, StorageType storageType, object value)
        {
            if (CurrentType == null)
                throw new Exceptions.InvalidOperationException("There is no current type.");
            if (familyParameter == null || familyParameter.StorageType != storageType)
                throw new Exceptions.ArgumentException("The family parameter does not hold values of storage type " + storageType + ".");
            CurrentType.SetValue(familyParameter, value);
        }

        /// <summary>Recorded only: the element parameter is not driven by the family parameter here. A null family parameter dissociates.</summary>
        public void AssociateElementParameterToFamilyParameter(Parameter elementParameter, FamilyParameter familyParameter)
        {
            if (elementParameter == null)
                throw new System.ArgumentNullException(nameof(elementParameter));
            if (familyParameter == null)
                return;

            if (familyParameter.StorageType != elementParameter.StorageType)
                throw new Exceptions.ArgumentException("The family parameter " + familyParameter.Definition.Name + " cannot drive the parameter " + elementParameter.Definition.Name + ".");
        }
    }

    /// <summary>An element that can be combined with others (forms, combinations).</summary>
    public abstract class CombinableElement : Element
    {
        internal CombinableElement()
        {
        }
    }

    /// <summary>An ordered list of combinable elements (enumerated as CombinableElement: WelraDex writes foreach (var c in ...)).</summary>
    public class CombinableElementArray : IEnumerable<CombinableElement>
    {
        private readonly List<CombinableElement> items = new List<CombinableElement>();

        public int Size => items.Count;
        public void Append(CombinableElement item) => items.Add(item);
        public CombinableElement get_Item(int index) => items[index];

        [IndexerName("ItemAt")]
        public CombinableElement this[int index] => items[index];

        public IEnumerator<CombinableElement> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>A solid or void form of a family, with a material and visibility.</summary>
    public abstract class GenericForm : CombinableElement
    {
        internal GenericForm(bool isSolid)
        {
            IsSolid = isSolid;
            AddBuiltIn(BuiltInParameter.MATERIAL_ID_PARAM, "Material", StorageType.ElementId, ElementId.InvalidElementId);
            AddBuiltIn(BuiltInParameter.IS_VISIBLE_PARAM, "Visible", StorageType.Integer, 1);
        }

        public bool IsSolid { get; }
    }

    /// <summary>A profile extruded along its sketch plane's normal from StartOffset to EndOffset.</summary>
    public class Extrusion : GenericForm
    {
        internal Extrusion(bool isSolid, Sketch sketch, double end) : base(isSolid)
        {
            Sketch = sketch;
            EndOffset = end;
        }

        public Sketch Sketch { get; }
        public double StartOffset { get; }
        public double EndOffset { get; }
    }

    /// <summary>A form blended from a bottom profile (on the sketch plane) to a top profile.</summary>
    public class Blend : GenericForm
    {
        internal Blend(bool isSolid, CurveArray topProfile, CurveArray baseProfile, SketchPlane sketchPlane) : base(isSolid)
        {
            TopProfile = new CurveArrArray();
            TopProfile.Append(topProfile);
            BottomProfile = new CurveArrArray();
            BottomProfile.Append(baseProfile);
            Plane plane = sketchPlane.GetPlane();
            TopOffset = (topProfile.get_Item(0).GetEndPoint(0) - plane.Origin).DotProduct(plane.Normal);
        }

        public CurveArrArray TopProfile { get; }
        public CurveArrArray BottomProfile { get; }
        public double TopOffset { get; }
    }

    /// <summary>A profile revolved about an axis from StartAngle to EndAngle.</summary>
    public class Revolution : GenericForm
    {
        internal Revolution(bool isSolid, Sketch sketch, ModelLine axis, double startAngle, double endAngle) : base(isSolid)
        {
            Sketch = sketch;
            Axis = axis;
            StartAngle = startAngle;
            EndAngle = endAngle;
        }

        public Sketch Sketch { get; }
        public ModelLine Axis { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }
    }

    /// <summary>A profile swept along a path of model curves.</summary>
    public class Sweep : GenericForm
    {
        internal Sweep(bool isSolid, Path3d path, Sketch profileSketch) : base(isSolid)
        {
            Path3d = path;
            ProfileSketch = profileSketch;
        }

        public Path3d Path3d { get; }

        /// <summary>The profile, in its own coordinates (Revit places it at the start of the path).</summary>
        public Sketch ProfileSketch { get; }
    }

    /// <summary>The path of a sweep.</summary>
    public class Path3d
    {
        internal Path3d(CurveArrArray loops)
        {
            AllCurveLoops = loops;
        }

        public CurveArrArray AllCurveLoops { get; }
    }

    /// <summary>A combination of forms (solids joined, voids cut).</summary>
    public class GeomCombination : CombinableElement
    {
        internal GeomCombination(CombinableElementArray members)
        {
            AllMembers = members;
        }

        public CombinableElementArray AllMembers { get; }
    }

    /// <summary>The profile of a form and the plane it is drawn on (simplified: not an element of the document).</summary>
    public class Sketch : Element
    {
        internal Sketch(Document document, CurveArrArray profile, SketchPlane sketchPlane)
        {
            Document = document;
            Profile = profile;
            SketchPlane = sketchPlane;
        }

        public CurveArrArray Profile { get; }
        public SketchPlane SketchPlane { get; }
    }

    /// <summary>A plane to draw on.</summary>
    public class SketchPlane : Element
    {
        private readonly Plane plane;

        private SketchPlane(Plane plane)
        {
            this.plane = plane;
        }

        public static SketchPlane Create(Document document, Plane plane) => document.AddElement(new SketchPlane(plane));

        public Plane GetPlane() => plane;
    }

    /// <summary>A curve drawn in the model on a sketch plane, in a line style.</summary>
    public class ModelCurve : Element
    {
        internal ModelCurve(Curve curve, SketchPlane sketchPlane, Element lineStyle)
        {
            GeometryCurve = curve;
            SketchPlane = sketchPlane;
            LineStyle = lineStyle;
            AddBuiltIn(BuiltInParameter.IS_VISIBLE_PARAM, "Visible", StorageType.Integer, 1);
        }

        public Curve GeometryCurve { get; }
        public SketchPlane SketchPlane { get; }
        public Element LineStyle { get; }
    }

    /// <summary>A straight model curve.</summary>
    public class ModelLine : ModelCurve
    {
        internal ModelLine(Line line, SketchPlane sketchPlane, Element lineStyle) : base(line, sketchPlane, lineStyle)
        {
        }
    }

    /// <summary>The profile of a sweep.</summary>
    public abstract class SweepProfile
    {
    }

    /// <summary>A sweep profile of curve loops.</summary>
    public class CurveLoopsProfile : SweepProfile
    {
        internal CurveLoopsProfile(CurveArrArray profile)
        {
            Profile = profile;
        }

        public CurveArrArray Profile { get; }
    }

    /// <summary>Where on the path a sweep's profile is placed.</summary>
    public enum ProfilePlaneLocation
    {
        Start = 0,
        End = 1
    }
}

namespace Autodesk.Revit.DB.Structure
{
    /// <summary>The structural use of a family instance.</summary>
    public enum StructuralType
    {
        NonStructural = 0,
        Beam = 1,
        Brace = 2,
        Column = 3,
        Footing = 4,
        UnknownFraming = 5
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    /// <summary>The creation methods of all documents.</summary>
    public abstract class ItemFactoryBase
    {
        internal ItemFactoryBase(DB.Document document)
        {
            Document = document;
        }

        internal DB.Document Document { get; }

        /// <summary>Throws as Revit does when the symbol is not active or not in this document.</summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType)
        {
            if (symbol.Document != Document)
                throw new Exceptions.ArgumentException("The symbol is not in this document.");
            if (!symbol.IsActive)
                throw new Exceptions.InvalidOperationException("The symbol is not active.");
            return Document.AddElement(new FamilyInstance(location, symbol, structuralType));
        }

        public ICollection<ElementId> NewFamilyInstances2(List<FamilyInstanceCreationData> dataList)
        {
            return dataList.Select(d => NewFamilyInstance(d.Location, d.Symbol, d.StructuralType).Id).ToList();
        }

        public Group NewGroup(ICollection<ElementId> elementIds) => Document.AddElement(new Group());

        /// <summary>The curve is drawn in the document's "Lines" style.</summary>
        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            Element lineStyle = Document.Elements.OfType<GraphicsStyle>().FirstOrDefault(g => g.Name == "Lines")
                                ?? Document.AddElement(new GraphicsStyle("Lines"));
            return Document.AddElement(geometryCurve is Line line
                ? new ModelLine(line, sketchPlane, lineStyle)
                : new ModelCurve(geometryCurve, sketchPlane, lineStyle));
        }
    }

    /// <summary>The creation methods of project documents.</summary>
    public class Document : ItemFactoryBase
    {
        internal Document(DB.Document document) : base(document)
        {
        }
    }

    /// <summary>The creation methods of family documents.</summary>
    public class FamilyItemFactory : ItemFactoryBase
    {
        internal FamilyItemFactory(DB.Document document) : base(document)
        {
        }

        public Extrusion NewExtrusion(bool isSolid, CurveArrArray profile, SketchPlane sketchPlane, double end)
        {
            return Document.AddElement(new Extrusion(isSolid, new Sketch(Document, profile, sketchPlane), end));
        }

        public Blend NewBlend(bool isSolid, CurveArray topProfile, CurveArray baseProfile, SketchPlane sketchPlane)
        {
            return Document.AddElement(new Blend(isSolid, topProfile, baseProfile, sketchPlane));
        }

        /// <summary>The axis is kept as a ModelLine of the revolution (not an element of the document).</summary>
        public Revolution NewRevolution(bool isSolid, CurveArrArray profile, SketchPlane sketchPlane, Line axis, double startAngle, double endAngle)
        {
            var axisLine = new ModelLine(axis, sketchPlane, null);
            return Document.AddElement(new Revolution(isSolid, new Sketch(Document, profile, sketchPlane), axisLine, startAngle, endAngle));
        }

        /// <summary>The path is the geometry of the referenced model curves.</summary>
        public Sweep NewSweep(bool isSolid, ReferenceArray path, SweepProfile profile, int profileLocationCurveIndex, ProfilePlaneLocation profilePlaneLocation)
        {
            var curves = new CurveArray();
            foreach (Reference reference in path)
            {
                if (!(reference.Element is ModelCurve modelCurve))
                    throw new Exceptions.ArgumentException("The path must reference model curves.");
                curves.Append(modelCurve.GeometryCurve);
            }

            var loops = new CurveArrArray();
            loops.Append(curves);
            return Document.AddElement(new Sweep(isSolid, new Path3d(loops), new Sketch(Document, ((CurveLoopsProfile)profile).Profile, null)));
        }
    }

    /// <summary>What NewFamilyInstances2 places.</summary>
    public class FamilyInstanceCreationData
    {
        public FamilyInstanceCreationData(XYZ location, FamilySymbol symbol, StructuralType structuralType)
        {
            Location = location;
            Symbol = symbol;
            StructuralType = structuralType;
        }

        internal XYZ Location { get; }
        internal FamilySymbol Symbol { get; }
        internal StructuralType StructuralType { get; }
    }

    /// <summary>The creation methods of the application (objects that are not elements).</summary>
    public class Application
    {
        internal Application()
        {
        }

        public ReferenceArray NewReferenceArray() => new ReferenceArray();

        public CurveLoopsProfile NewCurveLoopsProfile(CurveArrArray curves) => new CurveLoopsProfile(curves);
    }
}
