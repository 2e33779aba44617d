using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using WelraDex;
using WelraDex.Efalg5GeometrischeAlgo;
using Xunit;

namespace WelraDex.Tests
{
    /// <summary>
    /// The rules the feature drawing rests on: building heights, road widths, relation way merging,
    /// trimming to the site box, minimal bounding boxes and the roof shapes.
    /// </summary>
    public class DrawingRulesTests
    {
        private const double Tol = 1e-6;

        private static double Meters(double m) => m.ToInternalUnits(UnitTypeId.Meters);

        private static Dictionary<string, object> Tags(params string[] keyValues)
        {
            var tags = new Dictionary<string, object>();
            for (int i = 0; i < keyValues.Length; i += 2)
                tags[keyValues[i]] = keyValues[i + 1];
            return tags;
        }

        private static List<XYZ> Starts(CurveArray loop) => loop.Cast<Curve>().Select(c => c.GetEndPoint(0)).ToList();

        private static void AssertPoints(IList<XYZ> expected, IList<XYZ> actual)
        {
            Assert.Equal(expected.Count, actual.Count);
            for (int i = 0; i < expected.Count; i++)
                Assert.True(expected[i].IsAlmostEqualTo(actual[i], Tol), $"point {i}: expected {expected[i]}, got {actual[i]}");
        }

        [Fact]
        public void BuildingData_HeightsFollowLevelsHeightMinHeightAndRoof()
        {
            var settings = Properties.Buildings.Default;
            double level = settings.LevelHeight;
            bool rand = settings.randHeight, disRoof = settings.disRoof, show3d = settings.buildings3d;
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                settings.randHeight = false;
                settings.disRoof = false;
                settings.buildings3d = true;

                Assert.Equal(settings.DefaultHeight, new BuildingData(Tags()).Height, 6);

                var levels = new BuildingData(Tags("building:levels", "4"));
                Assert.Equal(4 * level, levels.Height, 6);
                Assert.Equal(0, levels.MinHeight, 6);

                // levels below ground do not count as levels
                Assert.Equal(4 * level, new BuildingData(Tags("building:levels", "4", "building:levels:underground", "1")).Height, 6);

                // a height tag wins over levels
                Assert.Equal(Meters(15), new BuildingData(Tags("building:levels", "4", "height", "15")).Height, 6);

                var raised = new BuildingData(Tags("height", "15", "min_height", "5"));
                Assert.Equal(Meters(5), raised.MinHeight, 6);
                Assert.Equal(Meters(10), raised.Height, 6);

                var minLevel = new BuildingData(Tags("building:levels", "5", "building:min_level", "2"));
                Assert.Equal(2 * level, minLevel.MinHeight, 6);
                Assert.Equal(3 * level, minLevel.Height, 6);

                // a min_level that is no number counts as none; tag values are read with a dot decimal in any culture
                Assert.Equal(0, new BuildingData(Tags("building:levels", "5", "building:min_level", "two")).MinHeight, 6);
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                var decimals = new BuildingData(Tags("building:levels", "4.5", "building:min_level", "1.5"));
                Assert.Equal(1.5 * level, decimals.MinHeight, 6);
                Assert.Equal(3 * level, decimals.Height, 6);
                CultureInfo.CurrentCulture = culture;

                // a roof on pillars: only its top 3.6576 m stand
                var canopy = new BuildingData(Tags("building", "roof", "height", "6"));
                Assert.Equal(Meters(6 - 3.6576), canopy.MinHeight, 6);
                Assert.Equal(Meters(3.6576), canopy.Height, 6);

                // the roof height is taken off the walls, all of them when the roof is the taller
                var roofed = new BuildingData(Tags("height", "10", "roof:height", "3", "roof:shape", "gabled"));
                Assert.True(roofed.Roof);
                Assert.Equal("gabled", roofed.RoofShape);
                Assert.Equal(Meters(3), roofed.RoofHeight, 6);
                Assert.Equal(Meters(7), roofed.Height, 6);
                Assert.Equal(0, new BuildingData(Tags("height", "2", "roof:height", "3")).Height, 6);
                Assert.False(new BuildingData(Tags("height", "10", "roof:shape", "gabled")).Roof);

                settings.disRoof = true;
                Assert.Equal(Meters(10), new BuildingData(Tags("height", "10", "roof:height", "3")).Height, 6);

                settings.buildings3d = false;
                var flat = new BuildingData(Tags("height", "10", "roof:height", "3"));
                Assert.Equal(Meters(0.28), flat.MinHeight, 6);
                Assert.Equal(Meters(0.5), flat.Height, 6);
                Assert.False(flat.Roof);
            }
            finally
            {
                settings.randHeight = rand;
                settings.disRoof = disRoof;
                settings.buildings3d = show3d;
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void RoadData_WidthFollowsWidthLanesOnewayAndType()
        {
            var roads = Properties.Roads.Default;

            var tagged = new RoadData(Tags("highway", "residential", "width", "7.5", "lanes", "4"));
            Assert.Equal(Meters(7.5), tagged.Width, 6);
            Assert.Equal(Meters(0.28), tagged.Height, 6);
            Assert.Equal(3 * roads.LaneWidth, new RoadData(Tags("highway", "residential", "lanes", "3")).Width, 6);
            Assert.Equal(2 * roads.LaneWidth, new RoadData(Tags("highway", "residential", "lanes", "2", "oneway", "yes")).Width, 6);
            Assert.Equal(roads.Residential / 2, new RoadData(Tags("highway", "residential", "oneway", "yes")).Width, 6);
            Assert.Equal(roads.Residential, new RoadData(Tags("highway", "residential", "oneway", "no")).Width, 6);
            // a width that is no length falls back to the type
            Assert.Equal(roads.Service, new RoadData(Tags("highway", "service", "width", "narrow")).Width, 6);

            var byType = new Dictionary<string, double>
            {
                { "motorway", roads.Freeway }, { "trunk", roads.Highway }, { "primary", roads.Highway },
                { "secondary", roads.Highway }, { "tertiary", roads.Highway }, { "residential", roads.Residential },
                { "service", roads.Service }, { "track", roads.Unclassified }
            };
            foreach (var type in byType)
                Assert.Equal(type.Value, new RoadData(Tags("highway", type.Key)).Width, 6);
        }

        /// <summary>
        /// A multipolygon whose outer ring is split into three open ways A = [1, 2], B and C. Merging from A:
        /// B = [2, 3] joins EndStart and C = [3, 4, 1] StartEnd; B = [3, 2] joins EndEnd and C = [1, 4, 3] StartStart.
        /// The merged ring is drawn as one closed outline.
        /// </summary>
        [Theory]
        [InlineData(new long[] { 2, 3 }, new long[] { 3, 4, 1 })]
        [InlineData(new long[] { 3, 2 }, new long[] { 1, 4, 3 })]
        public void Relation_OpenOuterWaysAreMergedIntoOneClosedOutline(long[] b, long[] c)
        {
            DataProvider provider = DataProvider.Create(ImportType.Buildings, "OSM");
            ImportData data = TestSite.Create(provider);
            var corners = new[] { new XYZ(0, 0, 0), new XYZ(100, 0, 0), new XYZ(100, 100, 0), new XYZ(0, 100, 0) };
            var elements = corners.Select((p, i) =>
            {
                double[] ll = data.siteConverter.LatLngFromPoint(p);
                return "{'type':'node','id':" + (i + 1) + ",'lat':" + ll[0].ToString("R", CultureInfo.InvariantCulture) +
                       ",'lon':" + ll[1].ToString("R", CultureInfo.InvariantCulture) + "}";
            }).ToList();
            elements.Add("{'type':'way','id':11,'nodes':[1,2]}");
            elements.Add("{'type':'way','id':12,'nodes':[" + string.Join(",", b) + "]}");
            elements.Add("{'type':'way','id':13,'nodes':[" + string.Join(",", c) + "]}");
            elements.Add("{'type':'relation','id':20,'members':[{'type':'way','ref':11,'role':'outer'},{'type':'way','ref':12,'role':'outer'}," +
                         "{'type':'way','ref':13,'role':'outer'}],'tags':{'type':'multipolygon','building':'yes'}}");
            TestSite.Parse(provider, "{'elements':[" + string.Join(",", elements) + "]}");

            Extrusion outline = Assert.Single(TestSite.Elements<Extrusion>(TestSite.Draw(data)));
            List<Curve> loop = outline.Sketch.Profile.get_Item(0).Cast<Curve>().ToList();
            Assert.Equal(4, loop.Count);
            for (int i = 0; i < loop.Count; i++)
            {
                Assert.True(loop[i].GetEndPoint(1).IsAlmostEqualTo(loop[(i + 1) % 4].GetEndPoint(0), Tol));
                Assert.Equal(100, loop[i].Length, 6);
            }
            foreach (XYZ corner in corners)
                Assert.Contains(loop, l => l.GetEndPoint(0).IsAlmostEqualTo(corner, Tol));
        }

        [Fact]
        public void Geom_TrimsPathsAndAreasToTheSiteBox()
        {
            // the site box as ImportData keeps it: SW, NW, NE, SE
            var box = new List<XYZ> { new XYZ(-10, -10, 0), new XYZ(-10, 10, 0), new XYZ(10, 10, 0), new XYZ(10, -10, 0) };

            // a path leaving the box and coming back is cut into two at the box edge
            IList<IList<XYZ>> paths = Geom.TrimPathsToBBox(box, new List<XYZ>
                { new XYZ(-5, 0, 0), new XYZ(15, 0, 0), new XYZ(15, 5, 0), new XYZ(5, 5, 0), new XYZ(5, 8, 0) });
            Assert.Equal(2, paths.Count);
            AssertPoints(new[] { new XYZ(-5, 0, 0), new XYZ(10, 0, 0) }, paths[0]);
            AssertPoints(new[] { new XYZ(10, 5, 0), new XYZ(5, 5, 0), new XYZ(5, 8, 0) }, paths[1]);

            // a path coming in from outside starts at the edge
            AssertPoints(new[] { new XYZ(-10, 2, 0), new XYZ(0, 2, 0) },
                Assert.Single(Geom.TrimPathsToBBox(box, new List<XYZ> { new XYZ(-20, 2, 0), new XYZ(0, 2, 0) })));

            // an area inside is kept as it is
            var inside = new List<XYZ> { new XYZ(-5, -5, 0), new XYZ(5, -5, 0), new XYZ(5, 5, 0), new XYZ(-5, -5, 0) };
            Assert.Same(inside, Assert.Single(Geom.TrimAreaToBBox(box, inside)));

            // an area over the east edge is cut along it
            IList<XYZ> east = Assert.Single(Geom.TrimAreaToBBox(box, new List<XYZ>
                { new XYZ(5, -5, 0), new XYZ(15, -5, 0), new XYZ(15, 5, 0), new XYZ(5, 5, 0), new XYZ(5, -5, 0) }));
            AssertPoints(new[] { new XYZ(5, -5, 0), new XYZ(10, -5, 0), new XYZ(10, 5, 0), new XYZ(5, 5, 0), new XYZ(5, -5, 0) }, east);

            // an area over the north-east corner is closed along both edges through the corner
            IList<XYZ> corner = Assert.Single(Geom.TrimAreaToBBox(box, new List<XYZ>
                { new XYZ(5, 5, 0), new XYZ(15, 5, 0), new XYZ(15, 15, 0), new XYZ(5, 15, 0), new XYZ(5, 5, 0) }));
            AssertPoints(new[] { new XYZ(5, 5, 0), new XYZ(10, 5, 0), new XYZ(10, 10, 0), new XYZ(5, 10, 0), new XYZ(5, 5, 0) }, corner);

            // an open area (a relation's member way) from outside to inside is closed along the edge it crosses back over
            IList<XYZ> open = Assert.Single(Geom.TrimAreaToBBox(box, new List<XYZ>
                { new XYZ(15, -5, 0), new XYZ(15, 5, 0), new XYZ(5, 5, 0), new XYZ(5, -5, 0) }));
            AssertPoints(new[] { new XYZ(10, 5, 0), new XYZ(5, 5, 0), new XYZ(5, -5, 0), new XYZ(10, -5, 0), new XYZ(10, 5, 0) }, open);
        }

        [Fact]
        public void FamilyManager_PutsTheObjectPastTheMaximumInANewDocument_AndAbortClosesThem()
        {
            var app = new Autodesk.Revit.ApplicationServices.Application();
            Document project = app.NewProjectDocument(UnitSystem.Imperial);
            FM.Initialize(app, 1);
            try
            {
                // a family document that holds no object is closed on commit
                FM.GetFamilyDocument();
                FM.Commit();
                Assert.Equal(new[] { project }, app.Documents.Cast<Document>());

                // the third object is past a maximum of 1: it starts a new document, which is kept
                Document first = FM.GetFamilyDocument(true);
                FM.GetFamilyDocument(true);
                Document second = FM.GetFamilyDocument(true);
                Assert.NotSame(first, second);
                FM.Commit();
                Assert.Equal(new[] { project, first, second }, app.Documents.Cast<Document>());

                // an aborted import leaves no family document open
                FM.Abort();
                Assert.Equal(new[] { project }, app.Documents.Cast<Document>());
            }
            finally
            {
                FM.Abort();
            }
        }

        [Fact]
        public void MinimalBoundingBox_FindsTheRotatedRectangleAndAlignsWithADirection()
        {
            // a 20 x 8 rectangle turned by -30 degrees with its corners cut off (so that most hull edges are not its sides), and points inside
            var u = new Vector2d(Math.Cos(Math.PI / 6), -Math.Sin(Math.PI / 6));
            var v = u.Perpendicular(false);
            Vector2d At(double a, double b) => new Vector2d(3 + a * u.X + b * v.X, 4 + a * u.Y + b * v.Y);
            var corners = new[] { At(10, 4), At(-10, 4), At(-10, -4), At(10, -4) };
            var points = new[] { 1, -1 }.SelectMany(a => new[] { 1, -1 }.SelectMany(b => new[] { At(10 * a, 3 * b), At(9 * a, 4 * b) }))
                .Concat(new[] { At(0, 0), At(5, -2), At(-8, 3) }).ToArray();

            Polygon2d minimal = MinimalBoundingBox.Calculate(points);
            Assert.Equal(4, minimal.Points.Length);
            foreach (Vector2d c in corners)
                Assert.Contains(minimal.Points, p => p.Distance(c) < Tol);
            Assert.Equal(Math.Sqrt(20 * 20 + 8 * 8), minimal.DiagonalLength(), 6);

            // aligned with the rectangle's own direction: the same rectangle, Points[0] - Points[1] along the direction
            Polygon2d along = MinimalBoundingBox.Calculate(points, v);
            Vector2d p0 = along.Points[0], p1 = along.Points[1], p2 = along.Points[2];
            Assert.Equal(DirectionType.Same, v.AlignedDirection(new Vector2d(p0.X - p1.X, p0.Y - p1.Y)));
            Assert.Equal(8, p0.Distance(p1), 6);
            Assert.Equal(20, p1.Distance(p2), 6);
            foreach (Vector2d c in corners)
                Assert.Contains(along.Points, p => p.Distance(c) < Tol);

            // aligned with the axes: the axis-aligned box of the points, front-left corner first
            Vector2d[] axes = MinimalBoundingBox.Calculate(points, new Vector2d(1, 0)).Points;
            Assert.Equal(points.Max(c => c.X), axes[0].X, 6);
            Assert.Equal(points.Max(c => c.Y), axes[0].Y, 6);
            Assert.Equal(points.Min(c => c.X), axes[2].X, 6);
            Assert.Equal(points.Min(c => c.Y), axes[2].Y, 6);
        }

        /// <summary>Points along a curve (arcs sampled).</summary>
        private static IEnumerable<XYZ> Sample(Curve curve)
        {
            if (!(curve is Arc arc))
                return new[] { curve.GetEndPoint(0), curve.GetEndPoint(1) };
            double Angle(XYZ p) => Math.Atan2((p - arc.Center).DotProduct(arc.YDirection), (p - arc.Center).DotProduct(arc.XDirection));
            double a0 = Angle(arc.GetEndPoint(0)), a1 = Angle(arc.GetEndPoint(1));
            if (a1 <= a0) a1 += 2 * Math.PI;
            return Enumerable.Range(0, 65).Select(i => a0 + (a1 - a0) * i / 64)
                .Select(a => arc.Center + arc.XDirection * (arc.Radius * Math.Cos(a)) + arc.YDirection * (arc.Radius * Math.Sin(a)));
        }

        private static IEnumerable<XYZ> Sample(CurveArrArray profile) => profile.Cast<CurveArray>().SelectMany(l => l.Cast<Curve>()).SelectMany(Sample);

        /// <summary>The points that bound a form: an extrusion's profile at both ends, a blend's two profiles.</summary>
        private static List<XYZ> Bounds(GenericForm form)
        {
            switch (form)
            {
                case Extrusion e:
                    XYZ n = e.Sketch.SketchPlane.GetPlane().Normal;
                    return Sample(e.Sketch.Profile).SelectMany(p => new[] { p, p + n * e.EndOffset }).ToList();
                case Blend b:
                    return Sample(b.BottomProfile).Concat(Sample(b.TopProfile)).ToList();
                default:
                    return Sample(((Revolution)form).Sketch.Profile).ToList();
            }
        }

        /// <summary>
        /// Every roof shape on a 20 x 10 ft footprint with walls 12 ft high and a roof 4 ft high: its form, standing
        /// on the wall top; extrusions and blends reach the peak (depth: how far an extrusion runs, 0 for others).
        /// </summary>
        [Theory]
        [InlineData(null, "Extrusion", 4.0)]
        [InlineData("flat", "Extrusion", 4.0)]
        [InlineData("skillion", "Extrusion", 4.0)]
        [InlineData("gabled", "Extrusion", 20.0)]
        [InlineData("gambrel", "Extrusion", 20.0)]
        [InlineData("half-hipped", "Extrusion", 20.0)]
        [InlineData("round", "Extrusion", 20.0)]
        [InlineData("hipped", "Blend", 0.0)]
        [InlineData("mansard", "Blend", 0.0)]
        [InlineData("pyramidal", "Blend", 0.0)]
        [InlineData("dome", "Revolution", 0.0)]
        [InlineData("onion", "Revolution", 0.0)]
        public void GenerateRoof_EachShapeDrawsItsFormOnTheWallTop(string shape, string form, double depth)
        {
            const double top = 12, roofHeight = 4;
            ImportData data = TestSite.Create(DataProvider.Create(ImportType.Buildings, "OSM"));
            var way = new BuildingWayData(new Dictionary<string, object>
            {
                { "id", 1 }, { "nodes", new object[] { 1, 2, 3, 4, 1 } },
                { "tags", shape == null ? Tags("building", "yes") : Tags("building", "yes", "roof:shape", shape) }
            });
            var footprint = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(20, 0, 0), new XYZ(20, 10, 0), new XYZ(0, 10, 0), new XYZ(0, 0, 0) };

            FM.Initialize(data.uiApp.Application);
            try
            {
                CombinableElement roof = GenerateRoof.Create(data, top, roofHeight, footprint, way).MakeRoof();
                Document doc = FM.GetFamilyDocument();
                List<GenericForm> forms = new FilteredElementCollector(doc).OfClass(typeof(GenericForm)).Cast<GenericForm>().ToList();

                GenericForm solid = Assert.Single(forms, f => f.IsSolid);
                Assert.Same(roof, solid);
                Assert.Equal(form, solid.GetType().Name);
                List<XYZ> bounds = Bounds(solid);

                if (solid is Revolution revolution)
                {
                    // revolved about the footprint's centre on the wall top (their size follows the footprint, not the roof height)
                    var centre = new XYZ(10, 5, top);
                    Line axis = (Line)revolution.Axis.GeometryCurve;
                    Assert.True(revolution.Sketch.SketchPlane.GetPlane().Origin.IsAlmostEqualTo(centre, Tol));
                    Assert.Equal(0, (centre - axis.Origin).CrossProduct(axis.Direction).GetLength(), 6);

                    // its profile is one closed loop
                    List<Curve> loop = revolution.Sketch.Profile.get_Item(0).Cast<Curve>().ToList();
                    for (int i = 0; i < loop.Count; i++)
                        Assert.True(loop[i].GetEndPoint(1).IsAlmostEqualTo(loop[(i + 1) % loop.Count].GetEndPoint(0), Tol), "open after curve " + i);
                }
                else
                {
                    Assert.Equal(top, bounds.Min(p => p.Z), 6);
                    Assert.Equal(top + roofHeight, bounds.Max(p => p.Z), 6);
                    Assert.Equal(0, bounds.Min(p => p.X), 6);
                    Assert.Equal(20, bounds.Max(p => p.X), 6);
                    Assert.Equal(0, bounds.Min(p => p.Y), 6);
                    Assert.Equal(10, bounds.Max(p => p.Y), 6);
                }
                if (solid is Extrusion extrusion)
                    Assert.Equal(depth, extrusion.EndOffset, 6);

                // a pyramid's top corners lie on the side of their own base corners (no twist)
                if (shape == "pyramidal")
                {
                    var blend = (Blend)solid;
                    List<XYZ> bottom = Starts(blend.BottomProfile.get_Item(0)), peak = Starts(blend.TopProfile.get_Item(0));
                    for (int i = 0; i < bottom.Count; i++)
                        Assert.True(new XYZ(peak[i].X - 10, peak[i].Y - 5, 0).DotProduct(new XYZ(bottom[i].X - 10, bottom[i].Y - 5, 0)) > 0, "corner " + i);
                }

                // a skillion roof is cut by a void wedge across the whole roof, from the peak down to the wall top on
                // the side roof:direction faces (no tag: north)
                GenericForm cut = forms.SingleOrDefault(f => !f.IsSolid);
                Assert.Equal(shape == "skillion", cut != null);
                if (cut != null)
                {
                    List<XYZ> wedge = Bounds(cut);
                    Assert.Equal(top, wedge.Min(p => p.Z), 6);
                    Assert.Equal(top + roofHeight, wedge.Max(p => p.Z), 6);
                    Assert.True(wedge.Min(p => p.X) < Tol && wedge.Max(p => p.X) > 20 - Tol && wedge.Min(p => p.Y) < Tol && wedge.Max(p => p.Y) > 10 - Tol);
                    Assert.All(wedge.Where(p => Math.Abs(p.Z - top) < Tol), p => Assert.Equal(10, p.Y, 6));
                    GeomCombination combination = Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(GeomCombination)).Cast<GeomCombination>());
                    Assert.Equal(new Element[] { solid, cut }, combination.AllMembers.Cast<Element>());
                }
            }
            finally
            {
                FM.Abort();
            }
        }

        [Fact]
        public void GenerateRoof_EachRoofColourGetsAMaterialOfThatColour()
        {
            ImportData data = TestSite.Create(DataProvider.Create(ImportType.Buildings, "OSM"));
            var footprint = new List<XYZ> { new XYZ(0, 0, 0), new XYZ(20, 0, 0), new XYZ(20, 10, 0), new XYZ(0, 10, 0), new XYZ(0, 0, 0) };

            FM.Initialize(data.uiApp.Application);
            try
            {
                // red, green and blue 1, 123, 45 and 11, 23, 45 read alike when their decimals are run together
                foreach (string colour in new[] { "#017B2D", "#0B172D" })
                {
                    var way = new BuildingWayData(new Dictionary<string, object>
                    {
                        { "id", 1 }, { "nodes", new object[] { 1, 2, 3, 4, 1 } },
                        { "tags", Tags("building", "yes", "roof:shape", "gabled", "roof:colour", colour) }
                    });
                    var roof = (Element)GenerateRoof.Create(data, 12, 4, footprint, way).MakeRoof();
                    var material = (Material)roof.Document.GetElement(roof.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM).AsElementId());
                    Assert.Equal(way.data.RoofColor.Red, material.Color.Red);
                }
            }
            finally
            {
                FM.Abort();
            }
        }
    }
}
