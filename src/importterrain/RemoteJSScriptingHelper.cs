using Autodesk.Revit.DB;
using mshtml;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;

namespace WelraDex
{
    /// <summary>
    /// ComVisible is needed for the browser to expose this object as ObjectForScripting. The
    /// lower-case public methods are the callbacks the page calls by name.
    /// </summary>
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class RemoteJSScriptingHelper : DialogHelper
    {
        public bool IsReady { get; private set; } = false;
        Document doc;
        SiteLocation site;
        LocationConverter site_convert;
        List<XYZ> gridPoints;
        List<double[]> latlongPoints;
        CesiumTerrain instance;
        /// <summary>
        /// Read by RemoteJS.WindowClosing to choose between hiding the window and closing it.
        /// </summary>
        public bool hide = false;

        public RemoteJSScriptingHelper(RemoteJS dlg, Document document, Window window, List<XYZ> gridPoints, List<double[]> latlongPoints, CesiumTerrain terrain) : base(dlg, window)
        {
            doc = document;
            site = doc.SiteLocation;
            site_convert = new LocationConverter(site);
            win = window;
            browser = dlg.Browser;
            this.gridPoints = gridPoints;
            this.latlongPoints = latlongPoints;
            instance = terrain;
        }

        /* Called by terrain.js once the heights have been retrieved.
         * Checks that the number of tiles matches the purchased data
         * and then builds the terrain.
         */
        public void retrieve_terrain_heights()
        {
            int terrainTiles = GetNumTerrainTiles();
            // When credits are required, the tile count reported by the page must equal the
            // purchased amount. A mismatch logs, shows an error and throws before any terrain is
            // built. With no credits required, the check is skipped.
            if (instance.creditsRequired != 0 && instance.dataPurchased != terrainTiles)
            {
                Logger.Log("Error: Invalid Terrain Transaction", Logger.Type.DEBUG);
                PMMessages.ShowErrorMessage("Error: Invalid Terrain Transaction. Please contact customer support.", MessageBoxButton.OK);   
                throw new ImportErrorException();
            }

            CreateTerrainApplyHeights();
        }

        /// <summary>
        /// Get heights from terrain.js (heightmap retriever) and iterate
        /// through the provided grid points adjusting their heights and then
        /// build the actual terrain from those points.
        /// </summary>
        protected void CreateTerrainApplyHeights()
        {
            try
            {
                ProgressHelper.ShowProgress("Drawing Terrain...", "", null, ProgressBar.Preference.Main);

                // Heights come back as a JSON array of doubles in metres, stored in the value
                // attribute of the terrainHeights element. heights[i] is read for gridPoints[i].
                html = ((HTMLDocument)browser.Document);

                List<double> heights = JsonConvert.DeserializeObject<List<double>>((string)html.getElementById("terrainHeights").getAttribute("value"));

                double min_ff = 0;
                List<XYZ> newPoints = new List<XYZ>();

                for (int i = 1; i < gridPoints.Count; ++i)
                {
                    XYZ pOld = gridPoints[i];
                    // X and Y keep the grid position. Only Z is replaced by the converted height.
                    newPoints.Add(new XYZ(pOld.X, pOld.Y, heights[i].ToInternalUnits(UnitTypeId.Meters) - min_ff));
                }
                instance.importData.topo.CreateTerrain(newPoints);
            }
            finally
            {
                // Runs even when parsing or terrain creation throws, so the window and the
                // progress bar are always closed.
                CloseWindow();
                ProgressHelper.Close();
            }
        }

        /// <summary>
        /// Terrain failed somewhere close with an error message.
        /// </summary>
        public void error_in_terrain_js()
        {
            // terrainError was found in terrain.js so bring
            // up that message instead of the default message.
            string terrainError = GetValue("terrainHeights");
            // Reads latlongPoints[0], so the list must hold at least one point here.
            Logger.Log(terrainError + " - Data Purchased: " + instance.dataPurchased.ToString() + " Location: " + latlongPoints[0].ToString(), Logger.Type.DEBUG);
            PMMessages.ShowErrorMessage(terrainError, MessageBoxButton.OK);
            CloseWindow();
        }

        /// <summary>
        /// Terrain Ready call back function.
        /// gets Hide and onclose to let the plug in that it is complete
        /// </summary>
        public void terrain_ready()
        {
            // The document reference is refreshed so later GetValue reads see the loaded page.
            html = ((HTMLDocument)browser.Document);
            HideWindow();
            IsReady = true;
        }

        /// <summary>
        /// Get the number of terrain tiles selected prior to obtaining the actual terrain heights.
        /// </summary>
        public int GetNumTerrainTiles()
        {
            // The lat/long list is serialised to JSON as the script argument. The answer is read
            // back from the numTerrainTiles element; Convert.ToInt32 gives 0 for null and throws
            // on non-numeric text.
            browser.InvokeScript("execScript",
                new object[] { "getNumTerrainTiles(" + JsonConvert.SerializeObject(latlongPoints) +
                ");", "JavaScript" });

            string numTerrainTiles = GetValue("numTerrainTiles");
            int num = System.Convert.ToInt32(numTerrainTiles);
            
            return num;
        }

        /// <summary>
        /// Start the terrain height automation chain.
        /// Send the latlongs to terrain.js to retrieve tiles and retrieve
        /// altitudes from them.
        /// </summary>
        public void ExecuteTerrainImport()
        {
            // Points are sent before heights are requested. Results return later through the
            // retrieve_terrain_heights or error_in_terrain_js callbacks, not as return values.
            browser.InvokeScript("execScript",
                new object[] { "getTerrainPoints(" + JsonConvert.SerializeObject(latlongPoints) +
                ");", "JavaScript" });

            browser.InvokeScript("execScript",
                new object[] { "getTerrainHeights();", "JavaScript" });
        }

        /// <summary>
        /// Hides the dialog instead of closing it, so the browser
        /// is not disposed of.
        /// </summary>
        public void HideWindow()
        {
            // hide is true only for the duration of Close, so WindowClosing hides instead of
            // disposing. It is reset straight after, so a later close really closes.
            hide = true;
            win.Close();
            hide = false;
        }

        public void CloseWindow()
        {
            // Clearing hide makes WindowClosing dispose the browser.
            hide = false;
            win.Close();
        }
    }
}
