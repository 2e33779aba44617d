using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Script.Serialization;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using WelraDex;
using WelraDex.DataStructures;
using Xunit;

// FM (the family manager) and the progress window are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelraDex.Tests
{
    /// <summary>
    /// A stand-in Revit project with a geolocated site and a square topography centred on the site,
    /// wired into ImportData as DataProvider.Import and ImportData.SiteBbox do (the pick is WPF-bound there).
    /// </summary>
    internal static class TestSite
    {
        public const double Latitude = 47.3769;
        public const double Longitude = 8.5417;

        /// <summary>
        /// The import data of a provider over a new project whose topography spans halfSize feet each way.
        /// </summary>
        public static ImportData Create(DataProvider provider, double halfSize = 500, bool toposolid = false)
        {
            var app = new Application();
            Document doc = app.NewProjectDocument(UnitSystem.Imperial);
            var corners = new List<XYZ>
            {
                new XYZ(-halfSize, -halfSize, 0), new XYZ(halfSize, -halfSize, 0),
                new XYZ(halfSize, halfSize, 0), new XYZ(-halfSize, halfSize, 0)
            };
            Element topo;
            using (var t = new Transaction(doc, "Site"))
            {
                t.Start();
                doc.SiteLocation.Latitude = Latitude * Constants.RADIAN_DEGREE;
                doc.SiteLocation.Longitude = Longitude * Constants.RADIAN_DEGREE;
                if (toposolid)
                {
                    ElementId typeId = new FilteredElementCollector(doc).OfClass(typeof(ToposolidType)).FirstElement().Id;
                    ElementId levelId = new FilteredElementCollector(doc).OfClass(typeof(Level)).FirstElement().Id;
                    topo = Toposolid.Create(doc, corners, typeId, levelId);
                }
                else
                {
                    topo = TopographySurface.Create(doc, corners);
                }
                t.Commit();
            }

            ImportData data = provider.importData;
            data.uiApp = new UIApplication(app);
            data.SetDocumentToActive();
            data.topo = TopoElement.Get(doc, topo.Id);
            BoundingBoxXYZ bbox = data.topo.GetBoundingBox();
            data.minBounds = bbox.Min;
            data.maxBounds = bbox.Max;
            data.bounds[0] = new XYZ(bbox.Min.X, bbox.Min.Y, 0);
            data.bounds[1] = new XYZ(bbox.Min.X, bbox.Max.Y, 0);
            data.bounds[2] = new XYZ(bbox.Max.X, bbox.Max.Y, 0);
            data.bounds[3] = new XYZ(bbox.Max.X, bbox.Min.Y, 0);
            return data;
        }

        /// <summary>
        /// Feeds OpenStreetMap JSON to the provider as DataProvider.OnHttpSuccess does (GF.JsonParse output).
        /// </summary>
        public static void Parse(DataProvider provider, string json)
        {
            provider.ParseResult(new JavaScriptSerializer().DeserializeObject(json.Replace('\'', '"')));
        }

        /// <summary>
        /// Runs the drawing of GenerateMassings.AsyncGeneration that runs without WPF (BeginImport) and
        /// answers the family documents it drew into (closed again, as an aborted import closes them).
        /// </summary>
        public static IList<Document> Draw(ImportData data)
        {
            GenerateMassings massings = GenerateMassings.Create(data);
            try
            {
                typeof(GenerateMassings).GetMethod("BeginImport", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(massings, new object[] { data });
                return data.uiApp.Application.Documents.Cast<Document>().Where(d => d.IsFamilyDocument).ToList();
            }
            finally
            {
                FM.Abort();
                ProgressHelper.Close();
            }
        }

        /// <summary>
        /// The elements of a type in the documents.
        /// </summary>
        public static List<T> Elements<T>(IEnumerable<Document> docs) where T : Element
        {
            return docs.SelectMany(d => new FilteredElementCollector(d).OfClass(typeof(T)).Cast<T>()).ToList();
        }
    }
}
