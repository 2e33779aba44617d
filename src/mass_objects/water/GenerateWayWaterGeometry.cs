/*
 * Builds water geometry inside a family document. Ordinary ways are trimmed to the import bounds,
 * projected onto topography and drawn through the base way generator. Coastlines are gathered
 * together, trimmed into faces and holes, and extruded as one combined shape. Every extrusion
 * shares one water material that is bound to the SetMaterial family parameter.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace WelraDex
{
    /// <summary>
    /// Creation of water area or line
    /// </summary>
    class GenerateWayWaterGeometry : GenerateWayGeometry
    {
        protected override bool TopoIntersectFromBottomToTop { get { return false; } }

        public GenerateWayWaterGeometry(ImportData importData) : base(importData)
        {
            SetFamilyManagerForParams();
        }

        public override bool IsDrawnAlongPath(Way way)
        {
            // The cast requires every way passed here to be WaterWayData.
            return ((WaterWayData)way).data.IsPath;
        }

        override protected void ShowProgressBar()
        {
            ProgressHelper.ShowProgress("Drawing Water",
                    "{0} of {1} water generated.",
                    importData.NumWays, ProgressBar.Preference.Main);
        }

        public void DrawCoastlineWays()
        {
            List<Way> coastlines = new List<Way>();
            // foreach casts each value to WaterWayData, so every way in the import must be one.
            foreach (WaterWayData way in importData.ways.Values)
                if (way.data.IsCoastline)
                {
                    coastlines.Add(way);
                }
            // With no coastlines, nothing is trimmed or drawn.
            if (coastlines.Count == 0)
                return;
            var trimmedCoast = new GenerateTrimmedAreas(importData).GetTrimmedCoast(coastlines);

            // The first coastline's data supplies the height for the whole coast.
            WaterWayData firstCoastline = (WaterWayData)coastlines[0];
            GenerateFacesAndHoles(trimmedCoast.Key, trimmedCoast.Value, firstCoastline.data);
        }

        protected void GenerateFacesAndHoles(IList<CurveArray> faces, IList<CurveArray> holes, WaterData data)
        {
            CombinableElementArray cea = new CombinableElementArray();
            CombinableElement ce;
            // Faces and holes share one horizontal plane through the origin and one height taken
            // from data.
            Plane plane = Plane.CreateByNormalAndOrigin(new XYZ(0,0,1), XYZ.Zero);
            try
            {
                foreach (CurveArray ca in faces)
                {
                    CurveArrArray caa = new CurveArrArray();
                    caa.Append(ca);
                    ce = CreateSolidExtrusion(caa, plane, data.Height, true);
                    
                    Parameter param = ce.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
                    FM.GetFamilyDocument(false).FamilyManager.AssociateElementParameterToFamilyParameter(param, SetMaterial);
                    cea.Append(ce);
                }
                foreach (CurveArray ca in holes)
                {
                    CurveArrArray caa = new CurveArrArray();
                    caa.Append(ca);
                    // Holes pass solid as false; this is the only difference from the face loop.
                    ce = CreateSolidExtrusion(caa, plane, data.Height, false);
                    
                    Parameter param = ce.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
                    FM.GetFamilyDocument(false).FamilyManager.AssociateElementParameterToFamilyParameter(param, SetMaterial);
                    cea.Append(ce);
                }
                // Combining needs at least two elements. For example, one face and two holes give
                // a size of 3 and are combined, while a lone face is left as it is.
                if (cea.Size > 1)
                {
                    FM.GetFamilyDocument(false).CombineElements(cea);
                }
            }
            catch (System.Exception ex) {
                // Errors are logged and swallowed, so elements created before the failure stay in
                // the family document.
                Logger.Log(ex, Logger.Type.DEBUG);
            }
        }
        
        override protected CombinableElementArray OnDrawCombinableElement(Way way, IList<XYZ> points
            , bool solid = true)
        {
            var cea = new CombinableElementArray();
            // The outline comes from GetPoints2D rather than from points. Clipping it to the
            // import bounds can split it into several pieces, and each piece is lifted onto the
            // topography before the base draws it.
            IList<IList<XYZ>> trimmedPts = Geom.TrimAreaToBBox(importData.bounds, GetPoints2D(way));
            foreach (List<XYZ> points2D in trimmedPts)
            {
                foreach (CombinableElement ce in base.OnDrawCombinableElement(way, GetWayPointsOnTopo(points2D), solid))
                    cea.Append(ce);
            }
            return cea;
        }

        protected override double[] Get2DWayDimensions(Way way)
        {
            // Height goes in slot 0 and width in slot 1.
            double[] heightWidth = new double[2];
            heightWidth[0] = ((WaterWayData)way).data.Height;
            heightWidth[1] = ((WaterWayData)way).data.Width;
            return heightWidth;
        }

        protected override void InitalizeParams(Document familyDocument)
        {
            // The base parameters are set up first, then SetMaterial receives the id of the water
            // material.
            base.InitalizeParams(familyDocument);
            FamilyManager fm = familyDocument.FamilyManager;
            
            // PMMaterial
            fm.Set(SetMaterial, GetMaterial(null, familyDocument).Id);
        }

        protected override Material GetMaterial(Way way, Document familyDocument)
        {
            // The way is not consulted, so every water element gets the same material.
            return GF.CreateMaterial(familyDocument, "PM Water Material", new Color(0, 70, 100));
        }
    }
}
