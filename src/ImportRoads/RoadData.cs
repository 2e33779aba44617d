/*
 * Derives a road's thickness, width and one-way flag from its tag dictionary. Tag keys are matched
 * whole and without regard to case. The width falls back in order: an explicit width tag, then
 * lanes times the lane width, then a per-type default taken from the saved road settings.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;

namespace WelraDex
{
    public class RoadData
    {
        public double Height {get;set;}
        public double LaneWidth {get;set;}
        public double Width {get;set;}
        public bool OneWay {get;set;}
        public string RoadType {get;set;}
        double Lanes {get;set;}

        public RoadData(Dictionary<string, object> tags)
        {
            // Every road gets the same 0.28 m thickness, converted to Revit internal units.
            Height = WelraDexExtensions.ToInternalUnits(0.28, UnitTypeId.Meters);
            LaneWidth = WelraDex.Properties.Roads.Default.LaneWidth;
            OneWay = false;

            // Anchored patterns match a whole key in any letter case, so "Width" counts but
            // "est_width" does not.
            Regex OneWayRegex = new Regex("^oneway$", RegexOptions.IgnoreCase);
            Regex WidthRegex = new Regex("^width$", RegexOptions.IgnoreCase);
            Regex LanesRegex = new Regex("^lanes$", RegexOptions.IgnoreCase);
            Regex TypeRegex = new Regex("^highway$", RegexOptions.IgnoreCase);
            Regex AreaRegex = new Regex("^area$", RegexOptions.IgnoreCase);

            foreach(KeyValuePair<string, object> tag in tags)
            {
                // Any oneway value other than the exact text "no" marks the road as one-way.
                if(OneWayRegex.Match(tag.Key).Success && tag.Value.ToString() != "no")
                {
                    //if we specify a width later, regardless of how many lanes, it should show up as oneway
                    OneWay = true;
                }
                else if(WidthRegex.Match(tag.Key).Success)
                {
                    // A width that does not convert leaves Width at 0, so SetWidth can fall back.
                    double? imperialWidth = tag.Value.ToString().FromDisplayUnits(UnitTypeId.Meters);
                    if (imperialWidth != null)
                        Width = (double)imperialWidth;
                }
                else if(TypeRegex.Match(tag.Key).Success)
                {
                    RoadType = tag.Value.ToString();
                }
                else if(LanesRegex.Match(tag.Key).Success)
                {
                    if (double.TryParse(tag.Value.ToString(), out double temp)) Lanes = temp;
                }
            }
            SetWidth();
        }

        void SetWidth()
        {
            // An explicit positive width wins outright, and the one-way flag only halves the type
            // default. For example, with no width tag, 2 lanes at a lane width of 12 give 24. A
            // one-way residential road with no lanes tag gets half the Residential setting.
            if (Width > 0) return;

            if (Lanes > 0)
                Width = Lanes * LaneWidth;
            else
            {
                double width = WidthFromType();
                Width = OneWay ? width / 2 : width;
            }
        }

        double WidthFromType()
        {
            // Tertiary, secondary, primary and trunk all share the Highway width. A missing or
            // unknown highway value, null included, falls to Unclassified.
            switch(RoadType)
            {
                case "service":
                    return Properties.Roads.Default.Service;
                case "residential":
                    return Properties.Roads.Default.Residential;
                case "tertiary":
                    return Properties.Roads.Default.Highway;
                case "secondary":
                    return Properties.Roads.Default.Highway;
                case "primary":
                    return Properties.Roads.Default.Highway;
                case "trunk":
                    return Properties.Roads.Default.Highway;
                case "motorway":
                    return Properties.Roads.Default.Freeway;
                default:
                    return Properties.Roads.Default.Unclassified;
            }
        }
    }
}
