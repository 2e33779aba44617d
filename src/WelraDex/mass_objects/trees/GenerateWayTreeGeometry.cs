/*
 * Turns tree ways into individual tree placements. An open way becomes a row of evenly spaced
 * trees along its line. A closed way becomes a jittered grid that is clipped to its outline. Both
 * paths build TreeNodeData points and pass them to one shared node generator, which places the
 * families. The bounding fields are shared state that FindMinMax fills before each way is drawn.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace WelraDex
{
    /// <summary>
    /// Drawing tree object geo from OSM data
    /// Trees can be either areas or rows.
    /// </summary>
    class GenerateWayTreeGeometry : GenerateWayGeometry
    {
        /// <summary>
        /// Created once in the constructor and reused for every row and area, so all trees from
        /// ways go through the same node generator.
        /// </summary>
        GenerateNodeTreeGeometry generator;

        public TreeRelData relation { get; set; }

        /// <summary>
        /// These are nullable so FindMinMax can tell that no point has been seen yet. They are
        /// never cleared, so after several ways they span every point this instance has processed.
        /// </summary>
        protected double? minX, minY;
        protected double? maxX, maxY;

        /// <summary>
        /// Unique constructor
        /// </summary>
        /// <param name="importData"></param>
        public GenerateWayTreeGeometry( ImportData importData ) : base(importData)
        {
            generator = new GenerateNodeTreeGeometry(importData);
        }

        /// <summary>
        /// Determines the Bounding Box for the Tree Area
        /// </summary>
        /// <param name="points"></param>
        protected void FindMinMax(IList<XYZ> points)
        {
            // An empty list leaves the bounds unchanged. The first point sets all four values,
            // because each comparison starts against null.
            foreach(XYZ item in points)
            {
                if (minX == null || minX > item.X)
                {
                    minX = item.X;
                }
                if (maxX == null || maxX < item.X)
                {
                    maxX = item.X;
                }
                if (minY == null || minY > item.Y)
                {
                    minY = item.Y;
                }
                if (maxY == null || maxY < item.Y)
                {
                    maxY = item.Y;
                }
            }
        }

        /// <summary>
        /// Generate tree area or row.
        /// </summary>
        public override void DrawWays()
        {
            ShowProgressBar();

            foreach (KeyValuePair<long, Way> keyValuePair in importData.ways)
            {
                // Every entry in ways must be TreeWayData, or this cast throws.
                TreeWayData way = (TreeWayData)keyValuePair.Value;
                // Already imported ways are skipped without advancing the progress bar.
                if (way.imported) { continue; }

                IList<XYZ> points = GetWayPoints(way);
                FindMinMax(points);

                if(points.Count == 0) { continue; }

                if (way.IsClosed())
                    DrawTreeArea(way,points);
                else
                    DrawTreeRow(way, points);

                way.Created();
                ProgressHelper.Increment(ProgressBar.Preference.Main);
            }
        }

        /// <summary>
        /// Create the progressbar
        /// </summary>
        override protected void ShowProgressBar()
        {
            ProgressHelper.ShowProgress("Drawing Tree Rows",
                    "{0} of {1} tree rows generated.",
                    importData.NumWays, ProgressBar.Preference.Main);
        }

        /// <summary>
        /// Create a Tree Row
        /// </summary>
        /// <param name="way"></param>
        /// <param name="points"></param>
        protected void DrawTreeRow(TreeWayData way, IList<XYZ> points)
        {
            List<XYZ> newPoints = Geom.PointsSpaced(points, way.data.Spacing);
            var nodes = new List<Node>();
            foreach (XYZ node in newPoints)
                nodes.Add(new TreeNodeData(node, way));

            generator.DrawNodes(nodes);
        }

        protected void DrawTreeArea(TreeWayData way, IList<XYZ> points)
        {
            IList<XYZ> west = new List<XYZ>();
            IList<XYZ> north = new List<XYZ>();

            // The west list runs along the bottom edge, from minX to maxX at minY. The north list
            // runs along the right edge, from minY to maxY at maxX. Spacing them gives the column
            // X values and the row Y values.
            west.Add(new XYZ((double)minX, (double)minY, 0));
            west.Add(new XYZ((double)maxX, (double)minY, 0));

            north.Add(new XYZ((double)maxX, (double)minY, 0));
            north.Add(new XYZ((double)maxX, (double)maxY, 0));

            List<XYZ> westPoints = Geom.PointsSpaced(west, way.data.Spacing);
            List<XYZ> northPoints = Geom.PointsSpaced(north, way.data.Spacing);

            List<XYZ> newPoints = new List<XYZ>();

            // Every X from westPoints is paired with every Y from northPoints. For example, 3 X
            // values and 2 Y values give 6 grid points covering the bounding box.
            foreach (XYZ pni in northPoints)
                foreach(XYZ pwi in westPoints)
                {
                    XYZ node = new XYZ(pwi.X, pni.Y, 0);
                    newPoints.Add(node);
                }

            newPoints = Geom.RandomizeGridPts(way.data.Spacing, newPoints);


            // trim area
            IList<IList<XYZ>> trimmedPts = Geom.TrimAreaToBBox(importData.bounds, points);
            // Clipping the outline to the import bounds can give several pieces. Each piece
            // filters the whole grid and gets its own DrawNodes call.
            foreach (List<XYZ> areaPts in trimmedPts)
            {
                List<XYZ> areaPoints = Geom.RemovePtsOutsidePoly(newPoints, areaPts, true);

                var nodes = new List<Node>();
                foreach (XYZ node in areaPoints)
                    nodes.Add(new TreeNodeData(node, way));

                generator.DrawNodes(nodes);
            }
        }
    }
}
