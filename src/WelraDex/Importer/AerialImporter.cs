/*
 * Drapes downloaded map imagery over a topography element as a grid of square tiles, each tile
 * becoming a subregion whose material carries one image. GetQuery creates the tile provider and
 * sizes the grid from the import bounds. It then either test-builds every tile subregion in a
 * rolled-back transaction or asks whether existing subregions should be deleted. CheckCachedData
 * counts cached tiles and can run the whole request from cache. DoDataRequest downloads or reuses
 * every tile concurrently, then builds all subregions and materials in one transaction. Every grid
 * walk shares currentPoint, startingPoint and the two tile vectors, so InitLoopValues must run
 * before each walk.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Newtonsoft.Json;
using WelraDex.DataStructures;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace WelraDex
{
    /// <summary>
    /// Inherits the request flow from DataProvider and overrides its query, cache check, request,
    /// data-size and preview hooks.
    /// </summary>
    public class AerialImporter : DataProvider
    {
        protected bool imagerySuccessStatus;
        protected bool tileCoverageStatus;
        /// <summary>
        /// Tiles found in the cache for the current grid; zeroed when the user declines the cache,
        /// so the required-data count and transaction data then report every tile as needed.
        /// </summary>
        protected int numCachedTiles = 0;

        /// <summary>
        /// Reset to true for each import and cleared only when the user declines the cache, which
        /// makes DownloadAllTilesAsync fetch every tile.
        /// </summary>
        protected bool useCache;
        protected double materialWidth;
        /// <summary>
        /// Grid size in tiles along X and Y, rounded up so the grid covers the whole bounds.
        /// </summary>
        protected int tilesX;
        protected int tilesY;
        protected int totalTiles;
        protected int numTilesDownloaded;
        protected int tilesDownloaded;
        protected StaticMapProvider tileAPI;
        /// <summary>
        /// Walking cursor at the bottom-left corner of the current tile; every grid walk moves it,
        /// and GetTileBoundaryPoints and ApplyImageToTopo read it.
        /// </summary>
        protected XYZ currentPoint;
        protected XYZ XTileVector;
        protected XYZ YTileVector;
        /// <summary>
        /// Bottom-left of the grid at the minimum bounds with Z set to 0; each row restarts from it
        /// plus a multiple of YTileVector.
        /// </summary>
        protected XYZ startingPoint;
        protected Document doc;

        /// <summary>
        /// The cast fails for a provider of any other type.
        /// </summary>
        public NearmapAPI API => (NearmapAPI)tileAPI;
 
        /// <summary>
        /// Set by the prompt in GetQuery and read by DoDataRequest to delete every subdivision of
        /// the host before tiles are created.
        /// </summary>
        private bool _deleteAllSubDivisions = false;

        public AerialImporter(ImportType type, Sources source) : base(type, source) 
        {
            _deleteAllSubDivisions = false;
        }

        /// <summary>
        /// Builds the base query, then prepares the tile grid and checks the host topography before
        /// any request is made. StartAerialOperation must come before InitTileProperties because
        /// the tile counts use the provider's tile size.
        /// </summary>
        public override string GetQuery()
        {
            var result = base.GetQuery();

            StartAerialOperation();
            InitTileProperties();

            TopoElement topo = importData.topo;

            // if the topo height is of PMTopoSurface, validate it does not already contain an imagery subregion within it's boundaries
            if (topo.GetType() == typeof(PMTopoSurface))
            {
                // Only an element whose type is exactly PMTopoSurface gets the trial build; any
                // other host with subregions, or one that is a subregion, goes to the prompt.
                if (!IsValidSubregionsOnTopo(out string reason)) throw new WelraDexException(reason);
            }
            else if (topo.IsSubElement() || topo.HasSubElements())
            {
                var message = $"Would you like to remove all {topo.SubElementDisplayText()}s on the host {topo.TopoDisplayText()}?" +
                    $"\r\n\r\nClick 'Yes' to delete all {topo.SubElementDisplayText()}s. Click 'No' to leave existing {topo.SubElementDisplayText()}s and continue operation.";
                // Yes marks every subdivision for deletion, No keeps them, and any other answer
                // cancels the import by throwing.
                var messageBoxResult = PMMessages.ShowWarning(message, System.Windows.MessageBoxButton.YesNoCancel);
                if (messageBoxResult == System.Windows.MessageBoxResult.Yes)
                {
                    _deleteAllSubDivisions = true;
                }
                else if (messageBoxResult == System.Windows.MessageBoxResult.No)
                {
                    _deleteAllSubDivisions = false;
                }
                else
                {
                    throw new ImportCancelledException();
                }
            }

            return result;
        }

        /// <summary>
        /// Checks that the tile grid can be added without intersecting existing subregions by
        /// creating every tile subregion inside a transaction that is always rolled back, so the
        /// document is unchanged either way. Returns true with an empty reason when the topo has no
        /// subregions; otherwise a false result comes with a reason for the user.
        /// </summary>
        protected bool IsValidSubregionsOnTopo(out string reason)
        {
            reason = "";
            TopoElement topoHost = importData.topo;

            if (!topoHost.HasSubElements()) return true;                            // topo does not contain subregions
            if (topoHost.IsSubElement()) topoHost = topoHost.GetParentElement();    // ignore if topo is a subrgion

            var baseReason = $"Imagery {topoHost.SubElementDisplayText()}s cannot intersect with existing {topoHost.SubElementDisplayText()}s on the host {topoHost.TopoDisplayText()}. Operation Cancelled.";
            // Sets its flag and rolls the transaction back when the intersecting-subregion failure
            // is posted.
            SubregionFailureOptions opt = new SubregionFailureOptions();

            // Resets the cursor to the grid start, since earlier walks leave it elsewhere.
            InitLoopValues();

            // Attempt to create as many tiles as necessary to wrap to minbounds. 
            try
            {
                using (Transaction validateTransaction = new Transaction(importData.document, "Verify Subregions"))
                {
                    FailureHandlingOptions failOpt = validateTransaction.GetFailureHandlingOptions();
                    failOpt.SetFailuresPreprocessor(opt);
                    validateTransaction.SetFailureHandlingOptions(failOpt);

                    validateTransaction.Start();
                    try
                    {
                        // Row-major walk: after row dimY the cursor jumps to startingPoint plus
                        // dimY tile heights, e.g. with 3 columns of size s, row 1 places tiles at
                        // X offsets 0, s and 2s, and row 2 starts at (0, s).
                        for (int dimY = 1; dimY <= tilesY; dimY++)
                        {
                            for (int dimX = 0; dimX < tilesX; dimX++)
                            {
                                var subelementLoop = new List<CurveLoop> { GetTileLoop() };
                                topoHost.CreateSubElement(subelementLoop);
                                // GetTileLoop returns the cursor to the tile's bottom-left corner,
                                // so adding one tile width moves to the next column.
                                currentPoint = currentPoint.Add(XTileVector);
                            }

                            if (opt.SubregionFailed) { break; }

                            currentPoint = startingPoint.Add(YTileVector.Multiply(dimY));
                        }
                    }
                    finally
                    {
                        // Rolled back even on success; the trial tiles are never kept.
                        validateTransaction.RollBack();
                    }
                }
            }
            catch (Autodesk.Revit.Exceptions.InvalidOperationException e)
            {
                // https://knowledge.autodesk.com/support/revit/troubleshooting/caas/sfdcarticles/sfdcarticles/Revit-API-error-for-InvalidOperation-Curve-loops-intersect-with-curve-loops-of-existing-Subregions-hosted-on-the-same-Property-Line.html
                if (e.Message.EqualsIgnoreCase("The given curve loops intersect with curve loops of existing Subregions hosted on the same Topography surface.")) reason = baseReason;
                else reason = "Imagery Subregions must have overlap with the host Topography Surface. It is recommended to use a rectangular shaped Topography surface with no rotation.";
                return false;
            }

            // The preprocessor flag covers intersections reported through the failure mechanism
            // rather than as an exception.
            if (opt.SubregionFailed) reason = baseReason;

            return !opt.SubregionFailed;
        }

        /// <summary>
        /// Grouping variables for Aerial Import process
        /// </summary>
        protected void StartAerialOperation()
        {
            // Resets per-import state: creates a provider for the import data, clears its token
            // until DoDataRequest supplies one, and has it compute the tile size that all later
            // grid calculations use.
            tilesDownloaded = 0;
            tileAPI = StaticMapProvider.Create(importData);
            tileAPI.jwt = null;
            doc = importData.document;
            tileAPI.CalcTileSize();
        }

        protected void InitTileProperties()
        {
            // Derives grid counts and totals from the provider's tile size, so
            // StartAerialOperation must have run first; also re-enables cache use for this import.
            imagerySuccessStatus = true;
            tileCoverageStatus = true;
            materialWidth = tileAPI.materialSize;
            tilesX = CalcTilesXorY(true);
            tilesY = CalcTilesXorY(false);
            numTilesDownloaded = 0;
            // For example, 4 columns by 3 rows gives 12 tiles.
            totalTiles = tilesX * tilesY;
            useCache = true;
        }

        /// <summary>
        /// Returns true only when the user accepts the cache and every tile is cached; the whole
        /// request is then run here from cache without preview. Accepting with tiles missing
        /// returns false and leaves useCache on, so the later download reuses cached tiles and
        /// fetches the rest. Declining turns the cache off and zeroes the cached count. With no
        /// cached tiles, no question is asked.
        /// </summary>
        protected override bool CheckCachedData(string query)
        {
            numCachedTiles = CalcNumCachedTiles();
            // For example, 12 tiles with 9 cached leaves 3 missing, so accepting the cache still
            // returns false.
            int missingTiles = totalTiles - numCachedTiles;

            // Ask to import from cache if any cache tiles exist
            if (numCachedTiles > 0)
            {
                System.Windows.MessageBoxResult importFromCache = System.Windows.MessageBox.Show(
                "Previously imported tiles found in cache. Would you like to re-import from cache?",
                "Import from cache", System.Windows.MessageBoxButton.YesNo);

                if (importFromCache == System.Windows.MessageBoxResult.Yes)
                {
                    if (missingTiles == 0)
                    {
                        DoDataRequest(query, false);
                        return true;
                    }
                }
                else
                {
                    useCache = false;
                    numCachedTiles = 0;
                }
            }

            return false;
        }

        /// <summary>
        /// See the following for error:
        /// https://jira.autodesk.com/browse/REVIT-148169
        /// </summary>
        /// <returns>A Json string of dynamic Transaction Data</returns>
        public override string TransactionDependantJson()
        {
            // Records settings that vary per run; the map type is added only for the one source
            // named in the check, and the cached-tile count reflects any refusal of the cache.
            Dictionary<string, string> dataDict = new Dictionary<string, string>();
            if (Properties.Imagery.Default.source == Sources.Mapbox.ToString())
            {
                dataDict.Add("Map Type", Properties.Imagery.Default.map);
            }
            dataDict.Add("Zoom", Properties.Imagery.Default.zoom);
            dataDict.Add("Cached Tiles", numCachedTiles.ToString());
            return JsonConvert.SerializeObject(dataDict);
        }

        /// <summary>
        /// Calculate number of cached image tiles based on the selected area
        /// </summary>
        /// <returns>Number of cached image tiles</returns>
        protected int CalcNumCachedTiles()
        {
            // Looks up each tile by its center point, the same key DownloadAllTilesAsync uses, so
            // the count matches what the download will reuse; walking the centers resets and moves
            // currentPoint.
            var centerPoints = GetTileCenterPoints();
            int numCachedTiles = 0;
            foreach (var centerPoint in centerPoints)
            {
                if (tileAPI.GetTileFromCache(centerPoint) != null) { numCachedTiles++; };
            }
            return numCachedTiles;
        }

        protected List<XYZ> GetTileCenterPoints()
        {
            InitLoopValues();

            List<XYZ> centerPoints = new List<XYZ>();
            // Go tile by tile down minY, jumping up to the row above the finished row,
            // repeating moving right
            for (int dimY = 1; dimY <= tilesY; dimY++)
            {
                for (int dimX = 0; dimX < tilesX; dimX++)
                {
                    // The center is the bottom-left corner plus half a full tile in X and Y, e.g.
                    // corner (0,0) with tile size 10 gives (5,5); the last column and row use full
                    // size even when their drawn tiles are clipped.
                    centerPoints.Add(currentPoint.Add(XTileVector.Divide(2).Add(YTileVector.Divide(2))));
                    currentPoint = currentPoint.Add(XTileVector);
                }
                currentPoint = startingPoint.Add(YTileVector.Multiply(dimY));
            }

            return centerPoints;
        }

        protected void InitLoopValues()
        {
            // Must run before each grid walk because walks move currentPoint; Z is fixed at 0 and
            // both tile vectors use the provider's internal-unit tile size.
            startingPoint = new XYZ(importData.minBounds.X, importData.minBounds.Y, 0);
            currentPoint = startingPoint;
            XTileVector = new XYZ(tileAPI.sizeInternal, 0, 0);
            YTileVector = new XYZ(0, tileAPI.sizeInternal, 0);
        }

        protected double CalcTileLength(bool xSide)
        {
            // The corner shares the minimum's other coordinates, so the distance is max.X minus
            // min.X, or max.Y minus min.Y.
            XYZ min = importData.minBounds;
            XYZ max = importData.maxBounds;

            XYZ corner = xSide ? new XYZ(max.X, min.Y, min.Z) : new XYZ(min.X, max.Y, min.Z);
            return importData.minBounds.DistanceTo(corner);
        }

        protected int CalcTilesXorY(bool xSide)
        {
            // Both values are rounded to two decimals before dividing, e.g. a length of 100.004
            // with tile size 25 gives 4 tiles instead of 5, while 100.2 still gives 5, with the
            // last tile clipped.
            double tileLength = CalcTileLength(xSide);

            // add buffer to tile length check to avoid small tile on far XMax.
            return (int)Math.Ceiling(Math.Round(tileLength, 2) / Math.Round(tileAPI.sizeInternal, 2));
        }

        protected override void DoDataRequest(string query, bool showPreview)
        {
            // The provider receives the base class's jwt value only now, after
            // StartAerialOperation cleared it.
            tileAPI.jwt = jwt;

            // The cursor is reset because cache counting or validation may have moved it.
            InitLoopValues();

            try
            {
                ProgressHelper.ShowProgress("Downloading images...", "", null, ProgressBar.Preference.Main);
                // Blocks until every tile is downloaded or reused and any retry prompts are
                // answered; the results come back in row-major grid order.
                var downloadResults = Task.Run(() => DownloadAllTilesAsync(startingPoint)).Result;
                using (Transaction trans = new Transaction(importData.document, "Create Imagery Tiles"))
                {
                    trans.Start();

                    TopoElement topo = importData.topo;
                    // Host cleanup before drawing. If the user chose deletion, all subdivisions
                    // are deleted, with the host cast to PMTopoSolid for their ids. If a subregion
                    // was picked, it is deleted and tiles are drawn on its parent. Otherwise the
                    // host's material is removed.
                    if (_deleteAllSubDivisions)
                    {
                        importData.document.Delete(((PMTopoSolid)topo).TopoSolid.GetSubDivisionIds());
                    }
                    else if (topo.IsSubElement())
                    {
                        var id = topo.Id;
                        topo = topo.GetParentElement();
                        importData.document.Delete(id);
                    }
                    else
                    {
                        topo.RemoveMaterial();
                    }

                    // draw the image after all files are downloaded.
                    ProgressHelper.ShowProgress("Drawing Images", "{0} of {1} images generated.", tilesY * tilesX, ProgressBar.Preference.Main);
                    int curPathIndex = 0;
                    // Same walk order as DownloadAllTilesAsync, so curPathIndex pairs each result
                    // with its tile position.
                    for (int dimY = 1; dimY <= tilesY; dimY++)
                    {
                        for (int dimX = 0; dimX < tilesX; dimX++)
                        {
                            var downloadResult = downloadResults[curPathIndex++];
                            string localImg = downloadResult.ImagePath;

                            // Each image is copied into the saved imagery folder, overwriting any
                            // file of that name; if the copy fails with an IO error, the tile
                            // keeps its downloaded or cached path.
                            string pathToTile = System.IO.Path.Combine(Properties.Imagery.Default.folderPath, System.IO.Path.GetFileName(localImg));

                            try
                            {
                                System.IO.File.Copy(localImg, pathToTile, true);
                                localImg = pathToTile;
                            }
                            catch (System.IO.IOException e)
                            {
                                Logger.Log(e, Logger.Type.DEBUG);
                            }

                            // Failed tiles get no subregion, but the cursor still advances so
                            // later tiles keep their positions.
                            if (downloadResult.Success)
                            {
                                var subelementLoop = new List<CurveLoop> { GetTileLoop() };
                                TopoElement subregion = topo.CreateSubElement(subelementLoop);
                                // After GetTileLoop the cursor is back at this tile's bottom-left
                                // corner, which ApplyImageToTopo uses for the material offset.
                                ApplyImageToTopo(subregion, localImg);
                            }
                            currentPoint = currentPoint.Add(XTileVector);

                            ProgressHelper.Increment(ProgressBar.Preference.Main);
                        }
                        currentPoint = startingPoint.Add(YTileVector.Multiply(dimY));
                    }
                    trans.Commit();
                }
            }
            finally
            {
                // Progress closes even if a download, copy or Revit call throws.
                ProgressHelper.Close();
            }
        }

        /// <summary>
        /// Downloads one tile into result.ImagePath and updates the same result object, so retries
        /// can pass it again. A non-success status is thrown and caught like any network, decoding
        /// or saving error; it is logged and marks the result failed.
        /// </summary>
        protected async Task<DownloadResult> DownloadTileAsync(DownloadResult result)
        {
            try
            {
                using (HttpResponseMessage response = await GF.DataResponseAsync(result.ServerUrl))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        using (var body = await response.Content.ReadAsStreamAsync())
                        using (Bitmap img = (Bitmap)Image.FromStream(body))
                        {
                            // The body is decoded as an image and saved again, so a response that
                            // is not an image counts as a failure.
                            img.Save(result.ImagePath);
                        }
                        result.Success = true;
                    }
                    else
                    {
                        throw new Exception(response.StatusCode.ToString() + " : " + response.ReasonPhrase);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(e, Logger.Type.DEBUG);
                result.Success = false;
            }

            return result;
        }

        protected async Task<DownloadResult> DownloadTileAsync(string url, string imagePath, string cachedImage = null)
        {
            DownloadResult result = new DownloadResult(url, imagePath);
            // A cached tile skips the network: the result points at the cached file and is marked
            // successful, while its URL is kept for retries.
            if (cachedImage != null)
            {
                result.ImagePath = cachedImage;
                result.Success = true;
            }
            else
            {
                await DownloadTileAsync(result);
            }
            return result;
        }

        /// <summary>
        /// Starts one task per tile before awaiting any, so downloads run concurrently; a private
        /// cursor leaves currentPoint untouched. Task.WhenAll returns results in the order the
        /// tasks were added, which is the row-major order DoDataRequest relies on. The failure
        /// check retries tiles in place, so the returned array reflects those retries.
        /// </summary>
        protected async Task<DownloadResult[]> DownloadAllTilesAsync(XYZ startPt)
        {
            XYZ curPt = startPt;

            IList<Task<DownloadResult>> downloadTasks = new List<Task<DownloadResult>>();

            for (int dimY = 1; dimY <= tilesY; dimY++)
            {
                for (int dimX = 0; dimX < tilesX; dimX++)
                {
                    var centerPoint = curPt.Add(XTileVector.Divide(2).Add(YTileVector.Divide(2)));
                    var localTileFile = tileAPI.TileFileName(centerPoint);
                    var remotePath = tileAPI.TilePath(centerPoint);
                    // When the cache is declined no lookup is made and every tile is fetched.
                    var cachedTile = useCache ? tileAPI.GetTileFromCache(centerPoint) : null;

                    // url is never used if cache is populated
                    var url = "http://tileserver.example" + remotePath;

                    downloadTasks.Add(DownloadTileAsync(url, localTileFile, cachedTile));
                    curPt = curPt.Add(XTileVector);
                }
                curPt = startPt.Add(YTileVector.Multiply(dimY));
            }

            var results = await Task.WhenAll(downloadTasks);
            await CheckForFailuresAsync(results);
            return results;
        }

        /// <summary>
        /// Reports failed tiles and, while the user answers Yes, retries only the failed results
        /// and checks them again recursively; answering No leaves the failures, which DoDataRequest
        /// skips. Retried results are the same objects as in the caller's array, so their new
        /// status shows there.
        /// </summary>
        protected async Task CheckForFailuresAsync(DownloadResult[] results)
        {
            var failedResults = results.Where(result => !result.Success);
            var numFailed = failedResults.Count();

            if (numFailed != 0)
            {
                var yesNo = PMMessages.ShowErrorMessage($"{numFailed} images failed to download. Try downloading again?", System.Windows.MessageBoxButton.YesNo);
                if (yesNo == System.Windows.MessageBoxResult.Yes)
                {
                    IList<Task<DownloadResult>> retryTasks = new List<Task<DownloadResult>>();

                    foreach (var result in failedResults) retryTasks.Add(DownloadTileAsync(result));

                    var retryResults = Task.WhenAll(retryTasks);

                    await CheckForFailuresAsync(retryResults.Result);
                }
            }
        }

        /// <summary>
        /// Computes the X,Y vectors to be used for the tiles.
        /// The tile will be clipped to the bbox extent.
        /// </summary>
        /// <param name="isXBounds">True for the vector to be on a X-axis or False for a Y-Axis.</param>
        protected XYZ CalcDistToBoundary(bool isXBounds)
        {
            // Clips the last column or row: returns a vector to the maximum bound when that is
            // shorter than a full tile, e.g. tile 25 with 7 left to max X gives (7,0,0); otherwise
            // returns the full tile vector.
            if (isXBounds)
            {
                var xDistance = new XYZ(currentPoint.X, 0, 0).DistanceTo(new XYZ(importData.maxBounds.X, 0, 0));
                return (xDistance < XTileVector.X) ? new XYZ(xDistance, 0, 0) : XTileVector;
            }
            else
            {
                var yDistance = new XYZ(0, currentPoint.Y, 0).DistanceTo(new XYZ(0, importData.maxBounds.Y, 0));
                return (yDistance < YTileVector.Y) ? new XYZ(0, yDistance, 0) : YTileVector;
            }
        }

        /// <summary>
        /// Creates a rectangle from the current point.
        /// #########
        /// The width and height of the rectangle depends on the current tile size and
        /// is clipped based on the extent of the work plane, i.e. no harvesting outside of limits. 
        /// #########
        /// </summary>
        /// <returns>A list of 4 XYZ points representing a rectangle.</returns>
        protected IList<XYZ> GetTileBoundaryPoints()
        {
            // Walks the rectangle counter-clockwise from the cursor and ends with the cursor back
            // at its start, which callers rely on to step to the next column. Example: cursor
            // (10,20), tile 25 and max bounds (30,100) give (10,20), (30,20), (30,45), (10,45).
            XYZ localTileX = CalcDistToBoundary(true);      // x,0,0
            XYZ localTileY = CalcDistToBoundary(false);     // 0,y,0

            IList<XYZ> boundaryPoints = new List<XYZ>();
            boundaryPoints.Add(currentPoint);                   // 0 first point bottom left.

            XYZ nextPt = currentPoint.Add(localTileX);          
            boundaryPoints.Add(nextPt);                         // 1 bottom right.
            currentPoint = nextPt;

            nextPt = currentPoint.Add(localTileY);
            boundaryPoints.Add(nextPt);                        // 2 top right.
            currentPoint = nextPt;

            nextPt = currentPoint.Subtract(localTileX);
            boundaryPoints.Add(nextPt);                        // 3 top left.
            currentPoint = nextPt;

            // This last step restores the cursor to the bottom-left corner.
            nextPt = currentPoint.Subtract(localTileY);
            currentPoint = nextPt;

            return boundaryPoints;
        }

        protected CurveLoop GetTileLoop()
        {
            // The four corners are joined end to start, which closes the loop.
            var tilePoints = GetTileBoundaryPoints();
            var loop = new CurveLoop();
            loop.Append(Line.CreateBound(tilePoints[0], tilePoints[1]));
            loop.Append(Line.CreateBound(tilePoints[1], tilePoints[2]));
            loop.Append(Line.CreateBound(tilePoints[2], tilePoints[3]));
            loop.Append(Line.CreateBound(tilePoints[3], tilePoints[0]));
            return loop;
        }

        protected void ApplyImageToTopo(TopoElement topo, string imagePath)
        {
            // Each tile gets its own material, named uniquely from the saved source.
            string matName = GF.UniqueMatName(doc, "PM ImageryTile " + Properties.Imagery.Default.source, 0);
            ElementId matId = Material.Create(doc, matName);
            var m = doc.GetElement(matId) as Material;

            double? x, y;
            x = y = null;
            // center of image may not be full size, set pivot point of regions to bottom left
            if (topo.GetType() == typeof(PMTopoSolid))
            {
                x = UnitUtils.ConvertFromInternalUnits(currentPoint.X, UnitTypeId.Inches);
                y = UnitUtils.ConvertFromInternalUnits(currentPoint.Y, UnitTypeId.Inches);
            }

            // The image size is always the full tile size in inches, even for clipped edge tiles,
            // so an edge image keeps the same scale as its neighbours.
            GF.AddPropertiesToMaterial(doc, m, imagePath, UnitUtils.ConvertFromInternalUnits(tileAPI.sizeInternal, UnitTypeId.Inches), UnitUtils.ConvertFromInternalUnits(tileAPI.sizeInternal, UnitTypeId.Inches), x, y);

            topo.SetSubElementMaterial(m);
        }

        protected override string CalculateDataRequired()
        {
            // Tiles still to download, e.g. 12 in total with 5 cached gives "7"; after the cache
            // is declined it equals the total.
            return (totalTiles - numCachedTiles).ToString();
        }

        protected override bool Previewable()
        {
            return false;
        }

        /// <summary>
        /// Failure preprocessor for the trial build. The first intersecting-subregion failure sets
        /// SubregionFailed, requests clearing after rollback and rolls the transaction back; any
        /// other failure lets processing continue. The flag is never reset, so each validation
        /// creates a new instance.
        /// </summary>
        private class SubregionFailureOptions : IFailuresPreprocessor
        {
            public bool SubregionFailed { get; private set; } = false;

            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                var failMessages = failuresAccessor.GetFailureMessages();
                foreach (FailureMessageAccessor failureObj in failMessages)
                {
                    var failId = failureObj.GetFailureDefinitionId();
                    if (failId == BuiltInFailures.SiteFailures.CannotIntersectSiteRegions)
                    {
                        SubregionFailed = true;

                        FailureHandlingOptions failOptions = failuresAccessor.GetFailureHandlingOptions();
                        failOptions.SetClearAfterRollback(true);
                        failuresAccessor.SetFailureHandlingOptions(failOptions);

                        return FailureProcessingResult.ProceedWithRollBack;
                    }
                }
                return FailureProcessingResult.Continue;
            }
        }

        /// <summary>
        /// Per-tile outcome; Success stays false until a download succeeds or a cached file is
        /// used, and ImagePath may be replaced by the cached file's path.
        /// </summary>
        protected class DownloadResult
        {
            public bool Success { get; set; }
            public string ServerUrl { get; set; }
            public string ImagePath { get; set; }

            public DownloadResult(string serverUrl, string imagePath) 
            {
                ServerUrl = serverUrl;
                ImagePath = imagePath;
                Success = false;
            }
        }
    }
}
