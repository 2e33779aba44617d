/*
 * Fills a tree relation's area with scattered tree nodes. GetRelationWaysInfo resets the shared
 * bounding box and ring lists for each relation. ConstructRoleWay, through WayPointsXYZ, grows the
 * box and files each trimmed ring as inner or outer. DrawTreeArea then lays a spaced, randomized
 * grid over the box, filters it by the outer and inner rings, and draws a tree node at each
 * remaining point.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace WelraDex
{
    class GenerateRelationTreeGeometry:GenerateRelationGeometry
    {
        protected TreeRelData relation;
        GenerateNodeTreeGeometry generator;

        /// <summary>
        /// These are nullable so that the first point of a relation always sets each bound, and
        /// they are reset to null for each relation.
        /// </summary>
        protected double? minX;
        protected double? minY;
        protected double? maxX;
        protected double? maxY;

        List<List<XYZ>> OuterPolys = new List<List<XYZ>>();
        List<List<XYZ>> InnerPolys = new List<List<XYZ>>();

        public GenerateRelationTreeGeometry(ImportData importData):base(importData)
        {
            generator = new GenerateNodeTreeGeometry(importData);
        }

        protected override void GetRelationWaysInfo(Relation relation, bool oneLoop = false)
        {
            this.relation = (TreeRelData)relation;
            // Clearing the bounds and rings first keeps one relation's area from leaking into the
            // next.
            minY = minX = maxY = maxX = null;

            OuterPolys = new List<List<XYZ>>();
            InnerPolys = new List<List<XYZ>>();

            base.GetRelationWaysInfo(relation, oneLoop);

            DrawTreeArea();
        }

        protected override void ShowProgressBar() => ProgressHelper.ShowProgress("Drawing Tree Areas", "{0} of {1} tree areas generated.", importData.NumRelations);
        protected override void ShowSubProgressBar(int numItems) => ProgressHelper.ShowProgress(null, "{0} of {1} trees generated", numItems, ProgressBar.Preference.Sub);

        protected override void ConstructRoleWay(Way way, string role)
        {
            // Trimming may return several polylines, and each is filed separately. The bounding
            // box, though, grows from the untrimmed points.
            IList<IList<XYZ>> polyLines = Geom.TrimAreaToBBox(importData.bounds, WayPointsXYZ(way));

            // Any role other than the exact text "inner", including an empty role, counts as
            // outer.
            if(role == "inner")
            {
                foreach(List<XYZ> list in polyLines)
                    InnerPolys.Add(list);
            }
            else
            {
                foreach(List<XYZ> list in polyLines)
                    OuterPolys.Add(list);
            }

            way.Created();
        }

        protected void DrawTreeArea()
        {
            IList<XYZ> top = new List<XYZ>();
            IList<XYZ> side = new List<XYZ>();

            // These casts need at least one way point to have been read. The top edge runs along
            // minY and the side edge along maxX.
            top.Add(new XYZ((double)minX, (double)minY, 0));
            top.Add(new XYZ((double)maxX, (double)minY, 0));

            side.Add(new XYZ((double)maxX, (double)minY, 0));
            side.Add(new XYZ((double)maxX, (double)maxY, 0));

            List<XYZ> topPts = Geom.PointsSpaced(top, relation.data.Spacing);
            List<XYZ> sidePts = Geom.PointsSpaced(side, relation.data.Spacing);

            List<XYZ> points = new List<XYZ>();

            // Crossing the two spaced edges gives a full grid: each side point's Y is paired with
            // each top point's X, so 5 top points and 4 side points yield 20.
            foreach(XYZ sidePt in sidePts)
            {
                foreach(XYZ topPt in topPts)
                {
                    XYZ pt = new XYZ(topPt.X, sidePt.Y, 0);
                    points.Add(pt);
                }
            }

            List<XYZ> randomized = Geom.RandomizeGridPts(relation.data.Spacing, points);
            points = new List<XYZ>();

            // Points are collected across all outer rings with the true flag. Each inner ring is
            // then applied in turn to the running list with false.
            foreach(List<XYZ> poly in OuterPolys)
                points.AddRange(Geom.RemovePtsOutsidePoly(randomized, poly, true));

            foreach(List<XYZ> poly in InnerPolys)
                points = Geom.RemovePtsOutsidePoly(points, poly, false);

            relation.imported = false;
            IList<Node> nodes = new List<Node>();
            foreach (XYZ pt in points)
                nodes.Add(new TreeNodeData(pt, relation));
            generator.DrawNodes(nodes);

            relation.Created();
        }

        protected List<XYZ> WayPointsXYZ(Way way)
        {
            List<XYZ> points = new List<XYZ>();
            foreach(long nodeId in way.nodeIds)
            {
                Node node = nodes[nodeId];
                node.Created();
                XYZ xyz = importData.siteConverter.PointFromLatLng(node.lat, node.lon);
                xyz = new XYZ(xyz.X, xyz.Y, 0);
                points.Add(xyz);

                //bounding box for tree area
                if (minX == null || minX > xyz.X)
                    minX = xyz.X;
                if (maxX == null || maxX < xyz.X)
                    maxX = xyz.X;
                if (minY == null || minY > xyz.Y)
                    minY = xyz.Y;
                if (maxY == null || maxY < xyz.Y)
                    maxY = xyz.Y;
            }
            return points;
        }

    }
}
