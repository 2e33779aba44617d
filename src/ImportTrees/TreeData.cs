/*
 * Holds a tree's height and spacing. The height comes from the tags when present; otherwise a
 * random height is picked within the saved limits and written back into the tags in meters.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;

namespace WelraDex
{
    public class TreeData
    {
        double height;
        public double Height
        {
            // Each read returns a newly scaled value, so two reads differ. The constructor's
            // write-back uses the field to store the unscaled height.
            get
            {
                //varies each tree's height by up to 15% either way
                return height * GF.RandomDouble(0.85, 1.15);
            }
            set
            {
                height = value;
            }
        }
        double MinHeight { get; set; }
        double MaxHeight { get; set; }
        public double Spacing { get; set; }
        public bool HasHeight { get; set; }

        public TreeData(Dictionary<string, object> tags)
        {
            HasHeight = false;
            MinHeight = WelraDex.Properties.Trees.Default.MinHeight;
            MaxHeight = WelraDex.Properties.Trees.Default.MaxHeight;
            Spacing = WelraDex.Properties.Trees.Default.TreeSpacing;

            // Matches keys ending in "height" that do not come directly after an underscore, such
            // as "height" but not "min_height". If several keys match, the last one enumerated
            // wins.
            Regex nonTrunkRegex = new Regex("(?<!_)height$", RegexOptions.IgnoreCase);

            foreach (KeyValuePair<string, object> tag in tags)
            {
                if(nonTrunkRegex.Match(tag.Key).Success)
                {
                    double? imperial = tag.Value.ToString().FromDisplayUnits(UnitTypeId.Meters);
                    if (imperial != null)
                    {
                        Height = (double)imperial;
                        HasHeight = true;
                    }
                }
            }

            if (!HasHeight || Height <= 0)
            {
                Height = GF.RandomDouble(MinHeight, MaxHeight);
                tags["height"] = height.FromInternalUnits(UnitTypeId.Meters);
            }
        }

    }
}
