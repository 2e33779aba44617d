using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.Revit.DB;
using WelraDex;
using Xunit;

namespace WelraDex.Tests
{
    /// <summary>
    /// Each feature import, from OpenStreetMap JSON through DataProvider's parsing and GenerateMassings'
    /// drawing into family documents, checked by the forms drawn.
    /// </summary>
    public class FeatureImportTests
    {
        private const double Tol = 1e-6;

        private static double Meters(double m) => m.ToInternalUnits(UnitTypeId.Meters);

        /// <summary>An OSM node at a model point of the site (placed through the site's converter).</summary>
        private static string Node(ImportData data, long id, double x, double y, string tags = null)
        {
            double[] latLng = data.siteConverter.LatLngFromPoint(new XYZ(x, y, 0));
            return string.Format(CultureInfo.InvariantCulture, "{{'type':'node','id':{0},'lat':{1:R},'lon':{2:R}{3}}}",
                id, latLng[0], latLng[1], tags == null ? "" : ",'tags':{" + tags + "}");
        }

        private static string Way(long id, string tags, params long[] nodes)
        {
            return "{'type':'way','id':" + id + ",'nodes':[" + string.Join(",", nodes) + "],'tags':{" + tags + "}}";
        }

        /// <summary>Nodes id, id+1, ... at the corners of an axis-aligned rectangle, and the closed way through them.</summary>
        private static IEnumerable<string> Rectangle(ImportData data, long wayId, long firstNode, double x0, double y0, double x1, double y1, string tags)
        {
            yield return Node(data, firstNode, x0, y0);
            yield return Node(data, firstNode + 1, x1, y0);
            yield return Node(data, firstNode + 2, x1, y1);
            yield return Node(data, firstNode + 3, x0, y1);
            yield return Way(wayId, tags, firstNode, firstNode + 1, firstNode + 2, firstNode + 3, firstNode);
        }

        private static string Json(IEnumerable<string> elements) => "{'elements':[" + string.Join(",", elements) + "]}";

        /// <summary>Parses the JSON into a new provider of the type over a test site and draws it.</summary>
        private static IList<Document> Import(ImportType type, Func<ImportData, IEnumerable<string>> elements, out ImportData data)
        {
            DataProvider provider = DataProvider.Create(type, "OSM");
            data = TestSite.Create(provider);
            TestSite.Parse(provider, Json(elements(data)));
            return TestSite.Draw(data);
        }

        private static List<XYZ> Starts(CurveArray loop) => loop.Cast<Curve>().Select(c => c.GetEndPoint(0)).ToList();

        private static List<XYZ> ProfilePoints(Extrusion e) => Starts(e.Sketch.Profile.get_Item(0));

        /// <summary>The extrusion whose profile has a corner at (x, y).</summary>
        private static Extrusion ExtrusionAt(IEnumerable<Extrusion> extrusions, double x, double y)
        {
            return extrusions.Single(e => ProfilePoints(e).Any(p => Math.Abs(p.X - x) < Tol && Math.Abs(p.Y - y) < Tol));
        }

        private static void AssertSameXY(IEnumerable<XYZ> expected, IEnumerable<XYZ> actual)
        {
            List<XYZ> a = actual.ToList();
            Assert.Equal(expected.Count(), a.Count);
            foreach (XYZ p in expected)
                Assert.True(a.Any(q => Math.Abs(q.X - p.X) < Tol && Math.Abs(q.Y - p.Y) < Tol), "missing point " + p);
        }

        /// <summary>Width and height of a sweep's rectangular profile.</summary>
        private static double[] ProfileSize(Sweep sweep)
        {
            List<XYZ> pts = Starts(sweep.ProfileSketch.Profile.get_Item(0));
            return new[] { pts.Max(p => p.X) - pts.Min(p => p.X), pts.Max(p => p.Y) - pts.Min(p => p.Y) };
        }

        private static List<XYZ> PathPoints(Sweep sweep)
        {
            var curves = sweep.Path3d.AllCurveLoops.get_Item(0).Cast<Curve>().ToList();
            return curves.Select(c => c.GetEndPoint(0)).Concat(new[] { curves.Last().GetEndPoint(1) }).ToList();
        }

        [Fact]
        public void Buildings_AreExtrudedToTheirTaggedHeights_WithRoofsAndRelationHolesCut()
        {
            IList<Document> docs = Import(ImportType.Buildings, d =>
                Rectangle(d, 10, 1, -200, -200, -160, -160, "'building':'yes','building:levels':'3'")
                .Concat(Rectangle(d, 11, 5, -100, -200, -60, -160, "'building':'yes','height':'12','min_height':'4'"))
                .Concat(Rectangle(d, 12, 9, 0, -200, 60, -170, "'building':'yes','building:levels':'2','roof:shape':'hipped','roof:height':'3'"))
                .Concat(Rectangle(d, 13, 13, 100, 100, 200, 200, ""))
                .Concat(Rectangle(d, 14, 17, 130, 130, 170, 170, ""))
                .Concat(new[] { "{'type':'relation','id':30,'members':[{'type':'way','ref':13,'role':'outer'},{'type':'way','ref':14,'role':'inner'}]," +
                                "'tags':{'type':'multipolygon','building':'yes','building:levels':'2'}}" }),
                out ImportData data);

            double level = Properties.Buildings.Default.LevelHeight;
            List<Extrusion> extrusions = TestSite.Elements<Extrusion>(docs);
            Assert.Equal(5, extrusions.Count);

            // levels x level height, standing on the ground
            Extrusion levels = ExtrusionAt(extrusions, -200, -200);
            Assert.True(levels.IsSolid);
            Assert.Equal(3 * level, levels.EndOffset, 6);
            Assert.All(ProfilePoints(levels), p => Assert.Equal(0, p.Z, 6));

            // height less min_height, raised to min_height
            Extrusion raised = ExtrusionAt(extrusions, -100, -200);
            Assert.Equal(Meters(8), raised.EndOffset, 6);
            Assert.All(ProfilePoints(raised), p => Assert.Equal(Meters(4), p.Z, 6));

            // walls lowered by the roof height, a hipped roof (blend) from the wall top to the peak
            double walls = 2 * level - Meters(3);
            Extrusion roofed = ExtrusionAt(extrusions, 0, -200);
            Assert.Equal(walls, roofed.EndOffset, 6);
            Blend roof = Assert.Single(TestSite.Elements<Blend>(docs));
            Assert.All(Starts(roof.BottomProfile.get_Item(0)), p => Assert.Equal(walls, p.Z, 6));
            Assert.All(Starts(roof.TopProfile.get_Item(0)), p => Assert.Equal(walls + Meters(3), p.Z, 6));

            // the relation: its tags on both members, the inner way a void combined with the outer solid
            Extrusion outer = ExtrusionAt(extrusions, 100, 100);
            Extrusion inner = ExtrusionAt(extrusions, 130, 130);
            Assert.True(outer.IsSolid);
            Assert.False(inner.IsSolid);
            Assert.Equal(2 * level, outer.EndOffset, 6);
            Assert.Equal(2 * level, inner.EndOffset, 6);
            GeomCombination combination = Assert.Single(TestSite.Elements<GeomCombination>(docs));
            Assert.Equal(new Element[] { outer, inner }, combination.AllMembers.Cast<Element>().OrderBy(e => ((Extrusion)e).IsSolid ? 0 : 1));
        }

        [Fact]
        public void Roads_AreSweptAsWideAsTheirLanes()
        {
            IList<Document> docs = Import(ImportType.Roads, d => new[]
            {
                Node(d, 1, -300, 0), Node(d, 2, 0, 50), Node(d, 3, 300, 0),
                Node(d, 4, -300, -200), Node(d, 5, 300, -200),
                Way(10, "'highway':'residential','lanes':'2'", 1, 2, 3),
                Way(11, "'highway':'primary','lanes':'4'", 4, 5)
            }, out ImportData data);

            double lane = Properties.Roads.Default.LaneWidth;
            List<Sweep> sweeps = TestSite.Elements<Sweep>(docs);
            Assert.Equal(2, sweeps.Count);

            Sweep residential = sweeps.Single(s => PathPoints(s).Count == 3);
            AssertSameXY(new[] { new XYZ(-300, 0, 0), new XYZ(0, 50, 0), new XYZ(300, 0, 0) }, PathPoints(residential));
            Assert.Equal(2 * lane, ProfileSize(residential)[0], 6);
            Assert.Equal(Meters(0.28), ProfileSize(residential)[1], 6);

            Sweep primary = sweeps.Single(s => PathPoints(s).Count == 2);
            Assert.Equal(4 * lane, ProfileSize(primary)[0], 6);
        }

        [Fact]
        public void Paths_LinearAreSweptAndAreasExtruded()
        {
            IList<Document> docs = Import(ImportType.Paths, d => new[]
            {
                Node(d, 1, -300, 0), Node(d, 2, -100, 80), Node(d, 3, 100, 0),
                Way(10, "'highway':'footway'", 1, 2, 3)
            }.Concat(Rectangle(d, 11, 4, 150, 150, 250, 220, "'highway':'pedestrian','area':'yes'")), out ImportData data);

            Sweep footway = Assert.Single(TestSite.Elements<Sweep>(docs));
            AssertSameXY(new[] { new XYZ(-300, 0, 0), new XYZ(-100, 80, 0), new XYZ(100, 0, 0) }, PathPoints(footway));
            Assert.Equal(Properties.Paths.Default.PathWidth, ProfileSize(footway)[0], 6);

            Extrusion square = Assert.Single(TestSite.Elements<Extrusion>(docs));
            Assert.True(square.IsSolid);
            Assert.True(square.EndOffset > 0);
            AssertSameXY(new[] { new XYZ(150, 150, 0), new XYZ(250, 150, 0), new XYZ(250, 220, 0), new XYZ(150, 220, 0) }, ProfilePoints(square));
        }

        [Fact]
        public void Rails_AreSweptAlongTheirTrack()
        {
            IList<Document> docs = Import(ImportType.Rails, d => new[]
            {
                Node(d, 1, -400, -100), Node(d, 2, 0, 0), Node(d, 3, 400, 100),
                Way(10, "'railway':'rail'", 1, 2, 3)
            }, out ImportData data);

            Sweep rail = Assert.Single(TestSite.Elements<Sweep>(docs));
            AssertSameXY(new[] { new XYZ(-400, -100, 0), new XYZ(0, 0, 0), new XYZ(400, 100, 0) }, PathPoints(rail));
            Assert.Equal(4.5, ProfileSize(rail)[0], 6);
            Assert.Equal(Meters(0.28), ProfileSize(rail)[1], 6);
        }

        [Fact]
        public void Water_CoastlineAcrossTheSiteIsTrimmedIntoAWaterFace()
        {
            // west to east: the sea lies to the right of the coast, here south
            IList<Document> docs = Import(ImportType.Water, d => new[]
            {
                Node(d, 1, -700, 100), Node(d, 2, 0, -50), Node(d, 3, 700, 100),
                Way(10, "'natural':'coastline'", 1, 2, 3)
            }, out ImportData data);

            double y = 100 - 150 * 200.0 / 700; // where the coast crosses the west and east edges
            Extrusion sea = Assert.Single(TestSite.Elements<Extrusion>(docs));
            Assert.True(sea.IsSolid);
            Assert.Equal(Meters(0.28), sea.EndOffset, 6);
            AssertSameXY(new[]
            {
                new XYZ(-500, y, 0), new XYZ(0, -50, 0), new XYZ(500, y, 0),
                new XYZ(500, -500, 0), new XYZ(-500, -500, 0)
            }, ProfilePoints(sea));
        }

        /// <summary>Reaches what GenerateWayTreeGeometry.DrawTreeRow computes before placing trees.</summary>
        private class TreeRow : GenerateWayTreeGeometry
        {
            public TreeRow(ImportData data) : base(data) { }

            public List<XYZ> Spaced(TreeWayData way) => Geom.PointsSpaced(GetWayPoints(way), way.data.Spacing);
        }

        [Fact]
        public void Trees_TakeTaggedOrRandomHeightsAndRowsAreSpaced()
        {
            DataProvider provider = DataProvider.Create(ImportType.Trees, "OSM");
            ImportData data = TestSite.Create(provider);
            TestSite.Parse(provider, Json(new[]
            {
                Node(data, 1, 0, 0, "'natural':'tree','height':'12'"),
                Node(data, 2, 50, 0, "'natural':'tree'"),
                Node(data, 3, 100, 0, "'natural':'tree'"),
                Node(data, 4, -200, -100), Node(data, 5, 100, -100), Node(data, 6, 100, 50),
                Way(10, "'natural':'tree_row'", 4, 5, 6)
            }));

            var tagged = (TreeNodeData)data.nodes[1];
            Assert.True(tagged.data.HasHeight);
            Assert.InRange(tagged.data.Height, 0.85 * Meters(12) - Tol, 1.15 * Meters(12) + Tol);

            var trees = Properties.Trees.Default;
            foreach (long id in new long[] { 2, 3 })
            {
                var tree = (TreeNodeData)data.nodes[id];
                Assert.False(tree.data.HasHeight);
                // the drawn height is noted on the tree, within the settings' range
                double height = Meters((double)tree.tags["height"]);
                Assert.InRange(height, trees.MinHeight - Tol, trees.MaxHeight + Tol);
            }
            Assert.NotEqual(data.nodes[2].tags["height"], data.nodes[3].tags["height"]);

            // 300 ft then 150 ft at the default spacing: evenly spaced trees, none closer than the spacing allows, each placed once
            var row = (TreeWayData)data.ways[10];
            List<XYZ> points = new TreeRow(data).Spaced(row);
            double spacing = row.data.Spacing;
            Assert.Equal(trees.TreeSpacing, spacing);
            int expected = (int)Math.Ceiling(300 / spacing) + (int)Math.Ceiling(150 / spacing) + 1;
            Assert.Equal(expected, points.Count);
            Assert.True(points.First().IsAlmostEqualTo(new XYZ(-200, -100, 0), 1e-6));
            Assert.True(points.Last().IsAlmostEqualTo(new XYZ(100, 50, 0), 1e-6));
            for (int i = 0; i < points.Count - 1; i++)
            {
                double gap = points[i].DistanceTo(points[i + 1]);
                Assert.InRange(gap, 0.5 * spacing, spacing + Tol);
            }
        }
    }
}
