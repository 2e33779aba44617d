using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace WelraDex
{
    /// <summary>
    /// The terrain import: lays a grid over the picked topography, lets the RemoteJS terrain page count
    /// the terrain tiles the grid needs (the data to order) and, once ordered, fetch the grid's heights,
    /// which the page gives to the topography (RemoteJSScriptingHelper.CreateTerrainApplyHeights).
    /// </summary>
    public class CesiumTerrain : DataProvider
    {
        protected List<XYZ> gridPoints;
        protected List<double[]> latLngPoints;

        private RemoteJSScriptingHelper terrainPage;

        // The page's Window, kept as object: a field of a WPF type would stop this class from loading
        // where WPF does not exist (Mono), and LayGrid with it.
        private object terrainWindow;

        /// <summary>
        /// The terrain provider of a source (DataProvider.Create).
        /// </summary>
        public CesiumTerrain(ImportType type, Sources source) : base(type, source)
        {
        }

        /// <summary>
        /// Picks the topography (DataProvider.GetQuery), checks that terrain can be imported on it and lays
        /// the grid over its bounding box at the Terrain settings' grid spacing.
        /// </summary>
        public override string GetQuery()
        {
            var result = base.GetQuery();

            importData.topo.ValidateTopoForTerrainImport();
            LayGrid(importData.minBounds, importData.maxBounds, Properties.Terrain.Default.GridSpacing, importData.siteConverter,
                out gridPoints, out latLngPoints);

            return result;
        }

        /// <summary>
        /// Lays the terrain grid over a box: rows and columns from min to max every spacing (the last ones
        /// on max, closer when the box is not a multiple of the spacing), Z 0, row by row from min Y, with
        /// the latitude/longitude ({ lat, lng }) of every point at the same index.
        /// Index 0 of both lists is the box's centre and not a grid point: RemoteJSScriptingHelper pairs
        /// gridPoints[i] with the page's heights[i] from index 1, so the grid points are at 1..n.
        /// </summary>
        internal static void LayGrid(XYZ min, XYZ max, double spacing, LocationConverter converter,
            out List<XYZ> gridPoints, out List<double[]> latLngPoints)
        {
            gridPoints = new List<XYZ> { new XYZ((min.X + max.X) / 2, (min.Y + max.Y) / 2, 0) };

            foreach (double y in GridLine(min.Y, max.Y, spacing))
            {
                foreach (double x in GridLine(min.X, max.X, spacing))
                    gridPoints.Add(new XYZ(x, y, 0));
            }

            latLngPoints = gridPoints.Select(pt => converter.LatLngFromPoint(pt)).ToList();
        }

        private static List<double> GridLine(double from, double to, double spacing)
        {
            var line = new List<double>();

            // rounded, so that a side that is a multiple of the spacing does not get a second point on its end
            int steps = (int)Math.Ceiling(Math.Round((to - from) / spacing, 6));
            for (int i = 0; i < steps; i++)
                line.Add(from + i * spacing);
            line.Add(to);

            return line;
        }

        /// <summary>
        /// The number of terrain tiles the grid needs, as the RemoteJS page counts them.
        /// </summary>
        protected override string CalculateDataRequired()
        {
            OpenTerrainPage();

            return terrainPage.GetNumTerrainTiles().ToString();
        }

        /// <summary>
        /// Closes the terrain page if it is still open (hidden) when the order did not go through.
        /// </summary>
        protected override bool CreateRequest(License lic, Action callback)
        {
            try
            {
                return base.CreateRequest(lic, callback);
            }
            finally
            {
                terrainPage?.CloseWindow();
            }
        }

        /// <summary>
        /// After the order: runs the page's import. The page fetches the heights, draws the terrain
        /// (retrieve_terrain_heights) and closes its window, which is shown meanwhile.
        /// </summary>
        protected override void DoDataRequest(string query, bool showPreview)
        {
            OpenTerrainPage();

            terrainPage.ExecuteTerrainImport();

            if (terrainWindow != null)
                ((Window)terrainWindow).ShowDialog();
        }

        /// <summary>
        /// Opens the RemoteJS terrain page over the grid in a window, once, and waits until it reports
        /// ready: it then hides the window (which ends ShowDialog) and keeps its browser for the tile count
        /// and the import. Closing the window before then cancels the import.
        /// </summary>
        private void OpenTerrainPage()
        {
            if (terrainPage != null)
                return;

            Window win = GF.GetWindow();
            win.Title = "WelraDex: Terrain";
            var page = new RemoteJS(importData.document, win, importData.uiApp, latLngPoints, gridPoints, this);
            win.Content = page;
            win.Closed += (sender, e) =>
            {
                terrainPage = null;
                terrainWindow = null;
            };
            terrainPage = (RemoteJSScriptingHelper)page.Browser.ObjectForScripting;
            terrainWindow = win;

            win.ShowDialog();

            if (terrainPage == null || !terrainPage.IsReady)
                throw new ImportCancelledException();
        }
    }
}
