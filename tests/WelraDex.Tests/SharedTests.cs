using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using WelraDex.Properties;
using Xunit;

namespace WelraDex.Tests
{
    /// <summary>
    /// The pieces every import uses: LocationConverter, the data requests, StorageEntity and the settings' defaults.
    /// </summary>
    public class SharedTests
    {
        [Fact]
        public void LocationConverter_PutsAPoint1kmNorth500mEastThere_AndBack()
        {
            SiteLocation site = NewProject().SiteLocation;
            var converter = new LocationConverter(site);

            // worked out on a sphere of the WGS 84 equatorial radius, the one LocationConverter uses
            const double earthRadius = 6378137;
            double lat = TestSite.Latitude + 1000 / earthRadius * 180 / Math.PI;
            double lng = TestSite.Longitude + 500 / (earthRadius * Math.Cos(TestSite.Latitude * Math.PI / 180)) * 180 / Math.PI;

            XYZ point = converter.PointFromLatLng(lat, lng);
            Assert.Equal(500 / 0.3048, point.X, 3);
            Assert.Equal(1000 / 0.3048, point.Y, 3);

            double[] back = converter.LatLngFromPoint(point);
            Assert.Equal(lat, back[0], 9);
            Assert.Equal(lng, back[1], 9);
        }

        [Fact]
        public void ToDisplayUnits_ShowsAValueGivenInDisplayUnitsAsTheSameValueInInternalUnits()
        {
            Document doc = NewProject();
            PropertyInfo uiApplication = typeof(App).GetProperty(nameof(App.UIApplication));
            object before = uiApplication.GetValue(null);
            uiApplication.SetValue(null, new UIApplication(doc.Application));
            try
            {
                const double feet = 3.5;
                Assert.Equal(feet.ToDisplayUnits(), feet.FromInternalUnitsType().ToDisplayUnits(false));
            }
            finally
            {
                uiApplication.SetValue(null, before);
            }
        }

        /// <summary>A thread's context, such as a dialog's, that runs nothing posted to it while the thread waits.</summary>
        private class WaitingContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
            }
        }

        [Fact]
        public void DataResponse_FromAWaitingThreadReturnsOnceTheRequestsBeforeItEnd()
        {
            // all five requests at a time taken by ones that hang until the server goes
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            string url = "http://localhost:" + ((IPEndPoint)server.LocalEndpoint).Port + "/";
            for (int i = 0; i < 5; i++)
                GF.DataResponseAsync(url);

            var request = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WaitingContext());
                try { GF.DataResponse(url); } catch (AggregateException) { }
            }) { IsBackground = true };
            request.Start();
            while ((request.ThreadState & ThreadState.WaitSleepJoin) == 0)
                Thread.Sleep(10);
            server.Stop();
            Assert.True(request.Join(TimeSpan.FromSeconds(20)));
        }

        [Fact]
        public void StorageEntity_KeepsTheGeolocatedFlagOnItsSite()
        {
            Document doc = NewProject();
            // read as LicensedCommand reads it, set as SelectPlace sets it
            Assert.False(StorageEntity.GetStorageEntity(doc.SiteLocation).GetBool("IsGeoLocation"));
            using (var t = new Transaction(doc, "Set Site Location"))
            {
                t.Start();
                StorageEntity.GetStorageEntity(doc.SiteLocation).SetBool(StorageParameters.IsGeoLocated, true);
                t.Commit();
            }
            Assert.True(StorageEntity.GetStorageEntity(doc.SiteLocation).GetBool("IsGeoLocation"));
            Assert.False(StorageEntity.GetStorageEntity(NewProject().SiteLocation).GetBool("IsGeoLocation"));
        }

        [Fact]
        public void DefaultSettings_AreOnesTheImportsCanUse()
        {
            // the lengths BuildingData, RoadData, PathData, TreeData and CesiumTerrain read: round metric
            // figures kept in feet (a metre figure kept as it is would not come back as whole half metres)
            var lengths = new Dictionary<string, double>
            {
                { "Buildings.DefaultHeight", Buildings.Default.DefaultHeight }, { "Buildings.LevelHeight", Buildings.Default.LevelHeight },
                { "Buildings.MinHeight", Buildings.Default.MinHeight }, { "Buildings.MaxHeight", Buildings.Default.MaxHeight },
                { "Roads.LaneWidth", Roads.Default.LaneWidth }, { "Roads.Freeway", Roads.Default.Freeway },
                { "Roads.Highway", Roads.Default.Highway }, { "Roads.Residential", Roads.Default.Residential },
                { "Roads.Service", Roads.Default.Service }, { "Roads.Unclassified", Roads.Default.Unclassified },
                { "Paths.PathWidth", Paths.Default.PathWidth }, { "Trees.MinHeight", Trees.Default.MinHeight },
                { "Trees.MaxHeight", Trees.Default.MaxHeight }, { "Trees.TreeSpacing", Trees.Default.TreeSpacing },
                { "Terrain.GridSpacing", Terrain.Default.GridSpacing }
            };
            foreach (KeyValuePair<string, double> length in lengths)
            {
                double meters = UnitUtils.ConvertFromInternalUnits(length.Value, UnitTypeId.Meters);
                Assert.True(meters > 0 && Math.Abs(meters * 2 - Math.Round(meters * 2)) < 1e-9, length.Key + " = " + meters + " m");
            }
            // the random heights are drawn between them
            Assert.True(Buildings.Default.MinHeight < Buildings.Default.MaxHeight);
            Assert.True(Trees.Default.MinHeight < Trees.Default.MaxHeight);

            // the sources, as the commands hand them to DataProvider.Create (Enum.Parse of a Sources name)
            var sources = new Dictionary<ImportType, string>
            {
                { ImportType.Buildings, Buildings.Default.source }, { ImportType.Imagery, Imagery.Default.source },
                { ImportType.Paths, Paths.Default.source }, { ImportType.Rails, Rails.Default.source },
                { ImportType.Roads, Roads.Default.source }, { ImportType.Terrain, Terrain.Default.source },
                { ImportType.Trees, Trees.Default.source }
            };
            foreach (KeyValuePair<ImportType, string> source in sources)
                Assert.Equal(source.Key, DataProvider.Create(source.Key, source.Value).importData.type);
            Assert.True(Enum.IsDefined(typeof(Sources), Water.Default.source) && Enum.IsDefined(typeof(Sources), SmartSite.Default.source));

            // imagery: StaticMapProvider.Create takes the source, its constructor the zoom, MapboxAPI's the map style
            Assert.IsType<MapboxAPI>(StaticMapProvider.Create(new ImportData()));

            // the order's options: the terrain grid spacing in metres, above 0 at the precision sent
            var terrainOptions = JsonConvert.DeserializeObject<Dictionary<string, string>>(
                new DataProvider(ImportType.Terrain, Sources.Cesium).TransactionDependantJson());
            Assert.True(double.Parse(terrainOptions["Grid Spacing"], System.Globalization.CultureInfo.InvariantCulture) > 0);
        }

        // A project whose site is the test site (Revit keeps latitude and longitude in radians).
        private static Document NewProject()
        {
            Document doc = new Application().NewProjectDocument(UnitSystem.Metric);
            using (var t = new Transaction(doc, "Site"))
            {
                t.Start();
                doc.SiteLocation.Latitude = TestSite.Latitude * Math.PI / 180;
                doc.SiteLocation.Longitude = TestSite.Longitude * Math.PI / 180;
                t.Commit();
            }
            return doc;
        }
    }
}
