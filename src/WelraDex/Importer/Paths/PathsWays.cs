/*
 * Path dimensions read per element, plus the way type that carries them. Height is fixed at 0.28 m
 * in internal units and width comes from the saved path setting. A way counts as an area only when
 * its area tag reads exactly yes.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace WelraDex
{
    public class PathData
    {
        public double Height { get; set; }
        public double Width { get; set; }
        public bool Area { get; set; }
        public PathData(Dictionary<string, object> tags)
        {
            Height = 0.28.ToInternalUnits(UnitTypeId.Meters);
            Width = Properties.Paths.Default.PathWidth;
            Area = tags.ContainsKey("area") && tags["area"].ToString() == "yes";
        }
    }

    public class PathWayData : Way
    {
        public PathData data;

        public PathWayData(Dictionary<string, object> element) : base(element)
        {
            data = new PathData(tags);
        }

        public PathWayData(PathWayData way) : base(way)
        {
            // The copy builds a new PathData from tags, so it reads the current width setting
            // rather than sharing the source way's data object.
            data = new PathData(tags);
        }

        public override Way Copy()
        {
            return new PathWayData(this);
        }
    }
}
