/*
 * Turns a map element's tag dictionary into water flags and default sizes, and attaches them to
 * way and relation wrappers. WaterData starts with a fixed height and width, then scans the tags:
 * "natural" sets the coastline flag, and "waterway" sets the path flag for streams or canals. Both
 * wrappers build their WaterData from the tags their base class holds, and the way's copy
 * constructor builds a new one rather than sharing the source's.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace WelraDex
{
    public class WaterData
    {
        public bool IsPath { get; set; } = false;
        public bool IsCoastline { get; set; } = false;
        public double Height { get; set; }
        public double Width { get; set; }

        public WaterData(Dictionary<string, object> tags)
        {
            // set defaults
            Height = WelraDexExtensions.ToInternalUnits(0.28, UnitTypeId.Meters);
            Width = WelraDexExtensions.ToInternalUnits(1.5, UnitTypeId.Feet);

            // Each matching key overwrites its flag, so keys that differ only in case leave the
            // one enumerated last in force; a tag value that is not a string throws at the cast.
            foreach (KeyValuePair<string, object> tag in tags)
            {
                string value = (string)tag.Value;

                if (tag.Key.EqualsIgnoreCase("natural"))
                    IsCoastline = value.EqualsIgnoreCase("coastline");

                else if (tag.Key.EqualsIgnoreCase("waterway"))
                    IsPath = value.EqualsIgnoreCase("stream") || value.EqualsIgnoreCase("canal");
            }
        }
    }

    public class WaterWayData : Way
    {
        public WaterData data;
        public WaterWayData(Dictionary<string, object> element) : base(element)
        {
            data = new WaterData(tags);
        }

        public WaterWayData(WaterWayData way) : base(way)
        {
            this.data = new WaterData(tags);
        }

        public override Way Copy()
        {
            return new WaterWayData(this);
        }
    }

    public class WaterRelData : Relation
    {
        public WaterData data;

        public WaterRelData(Dictionary<string, object> element) : base(element)
        {
            data = new WaterData(tags);
        }
    }
}
