/*
 * Builds a roof solid in the family document for one building outline, choosing a subclass from
 * the building's roof shape tag. MakeRoof runs a fixed sequence: fit check, solid creation, cut,
 * then material. Every step except material assignment is virtual. The base class extrudes the
 * outline straight up by the roof height, giving a flat-topped block, and is used for unrecognised
 * shapes.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace WelraDex
{
    class GenerateRoof
    {
        protected ImportData importData;
        protected BuildingWayData way;
        protected double baseHeight;
        protected double peakHeight;
        protected Plane basePlane;
        protected List<XYZ> basePoints;
        protected CombinableElement solidRoof;

        /// <summary>
        /// create the chosen type of roof depending on the roof shape in building metadata
        /// </summary>
        public static GenerateRoof Create(ImportData importData, double height, double roofHeight, IList<XYZ> basePoints, BuildingWayData way)
        {
            // Several tags share a generator: gambrel and half-hipped become gabled, and mansard
            // becomes hipped. A null or unrecognised tag falls through to the base extrusion.
            switch (way.data.RoofShape)
            {
                case "skillion":
                    return new SkillionRoof(importData, height, roofHeight, basePoints, way);
                case "gabled":
                case "gambrel":
                case "half-hipped":
                    return new GabledRoof(importData, height, roofHeight, basePoints, way);
                case "onion":
                    return new OnionRoof(importData, height, roofHeight, basePoints, way);
                case "pyramidal":
                    return new PyramidalRoof(importData, height, roofHeight, basePoints, way);
                case "dome":
                    return new DomeRoof(importData, height, roofHeight, basePoints, way);
                case "hipped":
                case "mansard":
                    return new HippedRoof(importData, height, roofHeight, basePoints, way);
                case "round":
                    return new RoundRoof(importData, height, roofHeight, basePoints, way);
                case "flat":
                    return new FlatRoof(importData, height, roofHeight, basePoints, way);
                default:
                    return new GenerateRoof(importData, height, roofHeight, basePoints, way);
            }
        }

        public GenerateRoof(ImportData importData, double baseHeight, double roofHeight, IList<XYZ> basePoints, BuildingWayData way)
        {
            this.importData = importData;
            this.way = way;
            this.baseHeight = baseHeight;
            this.peakHeight = baseHeight + roofHeight;
            this.basePlane = Plane.CreateByNormalAndOrigin(new XYZ(0, 0, 1), new XYZ(0, 0, baseHeight));
            var _basePoints = new List<XYZ>();
            // Points are copied with Z set to the eaves height, so subclasses work in one
            // horizontal plane whatever the input elevations.
            foreach (var pt in basePoints) _basePoints.Add(new XYZ(pt.X, pt.Y, baseHeight));
            this.basePoints = _basePoints;
        }

        public CombinableElement MakeRoof()
        {
            // When the check fails, no solid is built and the method returns null, so callers must
            // handle a missing roof.
            if (DoesRoofFitOnBuilding()) 
            { 
                InitializeRoof();
                CutRoof();
                ApplyMaterial(); 
            }

            return solidRoof;
        }

        protected virtual bool DoesRoofFitOnBuilding() { return true; }

        public virtual void CutRoof() { }

        protected virtual void InitializeRoof()
        {
            CurveArray profile = new CurveArray();
            // Adds Count - 1 segments and never joins the last point to the first, so the profile
            // is closed only when the outline repeats its first point at the end.
            for (int i = 0; i < basePoints.Count - 1; i++)
                profile.Append(Line.CreateBound(basePoints[i], basePoints[i + 1]));

            CurveArrArray profiles = new CurveArrArray();
            profiles.Append(profile);

            solidRoof = FM.GetFamilyDocument().FamilyCreate.NewExtrusion(true, profiles, SketchPlane.Create(FM.GetFamilyDocument(), basePlane), (peakHeight - baseHeight));
        }

        protected void ApplyMaterial()
        {
            Color roofColor = (way.data.RoofColor);
            Material mat = null;
            if (roofColor != null)
            {
                // Two uppercase hex digits per channel. Example: red 255, green 128, blue 0 gives
                // FF8000, so equal colours produce the same material name.
                string hex = roofColor.Red.ToString("X2") + roofColor.Green.ToString("X2") + roofColor.Blue.ToString("X2");
                mat = GF.CreateMaterial(FM.GetFamilyDocument(), "PM Building Roof Material " + hex, roofColor);
            }
            else
                mat = way.material;
            // With no roof colour and no way material, the element keeps its default material.
            if (mat != null)
                solidRoof.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM).Set(mat.Id);
        }
    }
}
