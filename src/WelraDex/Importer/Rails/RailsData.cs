/*
 * Fixed rail dimensions: every rail gets a height of 0.28 m and a width of 4.5 ft in internal
 * units; the tags are accepted but not read.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace WelraDex
{
    public class RailData
    {
        public double Height { get; set; }
        public double Width { get; set; }

        public RailData(Dictionary<string, object> tags)
        {
            Height = 0.28.ToInternalUnits(UnitTypeId.Meters);
            Width = 4.5.ToInternalUnits(UnitTypeId.Feet);
        }
    }
}
