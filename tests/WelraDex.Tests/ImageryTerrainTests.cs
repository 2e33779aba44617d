using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Visual;
using WelraDex.DataStructures;
using Xunit;

namespace WelraDex.Tests
{
    public class ImageryTerrainTests
    {
        private const double Tol = 1e-6;

        /// <summary>
        /// AerialImporter's steps as GetQuery and DoDataRequest take them, with the tiles' images already at
        /// hand (DoDataRequest downloads them and checks for failures through WPF).
        /// </summary>
        private class TileLayer : AerialImporter
        {
            public TileLayer() : base(ImportType.Imagery, Sources.Mapbox)
            {
            }

            public int TilesX => tilesX;
            public int TilesY => tilesY;

            public void Prepare()
            {
                StartAerialOperation();
                InitTileProperties();
            }

            public void Draw(IList<string> images)
            {
                InitLoopValues();
                using (var trans = new Transaction(importData.document, "Create Imagery Tiles"))
                {
                    trans.Start();
                    TopoElement topo = importData.topo;
                    topo.RemoveMaterial();
                    int curPathIndex = 0;
                    for (int dimY = 1; dimY <= tilesY; dimY++)
                    {
                        for (int dimX = 0; dimX < tilesX; dimX++)
                        {
                            TopoElement subregion = topo.CreateSubElement(new List<CurveLoop> { GetTileLoop() });
                            ApplyImageToTopo(subregion, images[curPathIndex++]);
                            currentPoint = currentPoint.Add(XTileVector);
                        }
                        currentPoint = startingPoint.Add(YTileVector.Multiply(dimY));
                    }
                    trans.Commit();
                }
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Imagery_LaysOneClippedTileWithItsImagePerTileSize(bool toposolid)
        {
            var importer = new TileLayer();
            ImportData data = TestSite.Create(importer, 1000, toposolid);
            Document doc = data.document;

            // Mapbox at zoom "High" (19), 1280 pixels a tile, at the site's latitude
            double size = 156543.03392 * Math.Cos(TestSite.Latitude * Constants.RADIAN_DEGREE) / Math.Pow(2, 19) * 1280 / 0.3048;
            importer.Prepare();
            int tiles = (int)Math.Ceiling(2000 / size);
            Assert.Equal(3, tiles);
            Assert.Equal(tiles, importer.TilesX);
            Assert.Equal(tiles, importer.TilesY);

            // each Mapbox map names its cached tiles with its image format
            string map = Properties.Imagery.Default.map;
            try
            {
                foreach (string style in new[] { "Recent", "Vivid", "Street", "Terrain", "Premium" })
                {
                    Properties.Imagery.Default.map = style;
                    Assert.Matches(@"\.(jpg|png)$", StaticMapProvider.Create(data).TileFileName(XYZ.Zero));
                }
            }
            finally
            {
                Properties.Imagery.Default.map = map;
            }

            string folder = Path.Combine(Path.GetTempPath(), "welradex-tiles-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var images = Enumerable.Range(0, tiles * tiles).Select(i => Path.Combine(folder, "tile" + i + ".jpg")).ToList();
                images.ForEach(p => File.WriteAllBytes(p, new byte[] { 1, 2, 3 }));
                importer.Draw(images);

                // the sub-elements, row by row from min Y as they were laid
                var subs = new FilteredElementCollector(doc).OfClass(toposolid ? typeof(Toposolid) : typeof(TopographySurface))
                    .Where(e => e.Id != data.topo.Id).Select(TopoElement.Get).ToList();
                Assert.All(subs, s => Assert.Equal(data.topo.Id, s.GetParentElement().Id));
                var boxes = subs.Select(s => s.GetBoundingBox()).ToList();
                var order = Enumerable.Range(0, subs.Count).OrderBy(i => Math.Round(boxes[i].Min.Y, 3)).ThenBy(i => Math.Round(boxes[i].Min.X, 3)).ToList();
                Assert.Equal(Enumerable.Range(0, tiles * tiles), order);
                Assert.Equal(tiles * tiles, subs.Select(s => MaterialOf(s.Element).Id).Distinct().Count());

                for (int k = 0; k < subs.Count; k++)
                {
                    int col = k % tiles, row = k / tiles;
                    double minX = -1000 + col * size, minY = -1000 + row * size;
                    Assert.Equal(minX, boxes[k].Min.X, 6);
                    Assert.Equal(minY, boxes[k].Min.Y, 6);
                    Assert.Equal(Math.Min(minX + size, 1000), boxes[k].Max.X, 6);   // the last column is clipped to the box
                    Assert.Equal(Math.Min(minY + size, 1000), boxes[k].Max.Y, 6);   // and so is the last row

                    Asset bitmap = BitmapOf(MaterialOf(subs[k].Element));
                    Assert.Equal(images[k], ((AssetPropertyString)bitmap.FindByName(UnifiedBitmap.UnifiedbitmapBitmap)).Value);
                    // a clipped tile keeps the image's full size (not stretched), from its bottom left on a toposolid
                    Assert.Equal(size * 12, Distance(bitmap, UnifiedBitmap.TextureRealWorldScaleX), 6);
                    Assert.Equal(size * 12, Distance(bitmap, UnifiedBitmap.TextureRealWorldScaleY), 6);
                    if (toposolid)
                    {
                        Assert.Equal(minX * 12, Distance(bitmap, UnifiedBitmap.TextureRealWorldOffsetX), 6);
                        Assert.Equal(minY * 12, Distance(bitmap, UnifiedBitmap.TextureRealWorldOffsetY), 6);
                    }
                }
                Assert.Equal(2000 * 2000, boxes.Sum(b => (b.Max.X - b.Min.X) * (b.Max.Y - b.Min.Y)), 3);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private static Material MaterialOf(Element sub)
        {
            ElementId id = sub is TopographySurface surface ? surface.MaterialId
                : ((ToposolidType)sub.Document.GetElement(sub.GetTypeId())).GetCompoundStructure().GetMaterialId(0);
            return (Material)sub.Document.GetElement(id);
        }

        private static Asset BitmapOf(Material material)
        {
            var asset = (AppearanceAssetElement)material.Document.GetElement(material.AppearanceAssetId);
            return asset.GetRenderingAsset().FindByName(Generic.GenericDiffuse).GetSingleConnectedAsset();
        }

        private static double Distance(Asset asset, string name) => ((AssetPropertyDistance)asset.FindByName(name)).Value;

        [Theory]
        [InlineData(50, 10, 11, 10)]    // a side that is a multiple of the spacing (10 m, the default): no doubled end
        [InlineData(47, 10, 11, 4)]     // the last row and column closer, on the box's edge
        public void Terrain_LaysGridFromMinToMaxWithLatLngAndCentreAtIndexZero(double halfMeters, double spacingMeters, int perLine, double lastGapMeters)
        {
            double half = halfMeters / 0.3048, spacing = spacingMeters / 0.3048;
            ImportData data = TestSite.Create(new CesiumTerrain(ImportType.Terrain, Sources.Cesium), half);

            CesiumTerrain.LayGrid(data.minBounds, data.maxBounds, spacing, data.siteConverter, out List<XYZ> grid, out List<double[]> latLng);

            Assert.Equal(perLine * perLine + 1, grid.Count);
            Assert.Equal(grid.Count, latLng.Count);
            // index 0 is the centre, not a grid point: CreateTerrainApplyHeights reads the heights from index 1
            Assert.True(grid[0].IsAlmostEqualTo(XYZ.Zero));
            var points = grid.Skip(1).ToList();
            Assert.Equal(points.Count, points.Select(p => (Math.Round(p.X, 6), Math.Round(p.Y, 6))).Distinct().Count());

            var xs = points.Take(perLine).Select(p => p.X).ToList();      // the first row, from min Y
            Assert.All(points.Take(perLine), p => Assert.Equal(-half, p.Y, 9));
            for (int i = 1; i < perLine - 1; i++)
                Assert.Equal(spacing, xs[i] - xs[i - 1], 9);
            Assert.Equal(lastGapMeters / 0.3048, xs[perLine - 1] - xs[perLine - 2], 6);
            Assert.True(points[0].IsAlmostEqualTo(new XYZ(-half, -half, 0)));
            Assert.True(points.Last().IsAlmostEqualTo(new XYZ(half, half, 0)));

            for (int i = 0; i < grid.Count; i++)
                Assert.Equal(data.siteConverter.LatLngFromPoint(grid[i]), latLng[i]);
            // the corners: south-west and north-east of the site, the box's size apart (111319.49 m a degree of latitude)
            double[] sw = latLng[1], ne = latLng.Last();
            Assert.Equal(2 * halfMeters, (ne[0] - sw[0]) * 111319.49, 2);
            Assert.Equal(2 * halfMeters, (ne[1] - sw[1]) * 111319.49 * Math.Cos(TestSite.Latitude * Constants.RADIAN_DEGREE), 2);
            Assert.Equal(TestSite.Latitude, (sw[0] + ne[0]) / 2, 9);
            Assert.Equal(TestSite.Longitude, (sw[1] + ne[1]) / 2, 9);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Terrain_CreateTerrainSetsTheGridsHeightsAndDropsEarlierOnes(bool toposolid)
        {
            ImportData data = TestSite.Create(new CesiumTerrain(ImportType.Terrain, Sources.Cesium), 100, toposolid);

            foreach (var (spacing, height) in new (double, Func<XYZ, double>)[] { (30, p => 5 + p.X / 10), (45, p => 2 - p.Y / 20 + p.X / 50) })
            {
                CesiumTerrain.LayGrid(data.minBounds, data.maxBounds, spacing, data.siteConverter, out List<XYZ> grid, out _);
                // as RemoteJSScriptingHelper.CreateTerrainApplyHeights gives them: from index 1
                var points = grid.Skip(1).Select(p => new XYZ(p.X, p.Y, height(p))).ToList();
                data.topo.CreateTerrain(points);

                var result = toposolid
                    ? ((PMTopoSolid)data.topo).TopoSolid.GetSlabShapeEditor().SlabShapeVertices.Cast<SlabShapeVertex>().Select(v => v.Position).ToList()
                    : ((PMTopoSurface)data.topo).TopoSurface.GetPoints();
                Assert.Equal(points.Count, result.Count);
                foreach (XYZ p in points)
                    Assert.Contains(result, r => r.IsAlmostEqualTo(p));
            }
        }
    }
}
