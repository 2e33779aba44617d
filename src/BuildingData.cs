/*
 * Turns a building's tag dictionary into the values its geometry needs: heights, floors, roof data
 * and colours. The constructor starts from the per-user building settings and tests every tag key
 * against a fixed chain of regexes. It then derives Height and MinHeight in a set order: fallback
 * height, base offset, roof subtraction, and finally the flat override used when 3D buildings are
 * off. A later tag for the same field overwrites an earlier one in the dictionary's enumeration
 * order.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using WelraDex.Efalg5GeometrischeAlgo;

namespace WelraDex
{
    public class BuildingData
    {
        /// <summary>
        /// After construction this is the height above MinHeight and, when a roof is kept, below
        /// the roof, not the full tagged height.
        /// </summary>
        public double Height { get; set; }
        /// <summary>
        /// Holds the settings minimum only until the random height is drawn; the constructor then
        /// replaces it with the tag-derived base height.
        /// </summary>
        public double MinHeight { get; set; }
        public double MaxHeight { get; set; }
        public double LevelHeight { get; set; }
        public double DefaultHeight { get; set; }
        public bool RandomizedHeight { get; set; }
        public bool Solid { get; set; }
        /// <summary>
        /// Set by a height tag or a non-zero level count; a random or default height leaves it
        /// false.
        /// </summary>
        public bool HasHeight { get; set; }
        /// <summary>
        /// Becomes true only through roof:height above 1 mm, and the 2D override below forces it
        /// false again.
        /// </summary>
        public bool Roof { get; set; }
        public double Floors { get; set; }
        public double RoofHeight { get; set; }
        public string RoofShape { get; set; }
        public string RoofMaterial { get; set; }
        public string RoofOrientation { get; set; }
        public double RoofAngle { get; set; }
        public double RoofDirection { get; set; }
        /// <summary>
        /// Both colours stay null when no matching colour tag is present.
        /// </summary>
        public Color Color { get; set; }
        public Color RoofColor { get; set; }

        public Vector2d DirectionVector()
        {
            // Sine goes to X and cosine to Y, so a direction of 0 gives (0, 1).
            double roofDirRad = this.RoofDirection * Constants.RADIAN_DEGREE;
            return new Vector2d(Math.Sin(roofDirRad), Math.Cos(roofDirRad));
        }

        public BuildingData(Dictionary<string, object> tags)
        {
            this.Roof = false;
            this.HasHeight = false;
            this.Floors = 0;
            this.Height = 0;

            this.LevelHeight = Properties.Buildings.Default.LevelHeight;
            this.MinHeight = Properties.Buildings.Default.MinHeight;
            this.MaxHeight = Properties.Buildings.Default.MaxHeight;
            this.DefaultHeight = Properties.Buildings.Default.DefaultHeight;
            this.RandomizedHeight = Properties.Buildings.Default.randHeight;

            // None of these patterns is anchored at the start, so a key only has to contain the
            // text; roof:colour needs its own pattern because roof:color does not match it.
            Regex sourceRegex = new Regex("source:", RegexOptions.IgnoreCase);
            Regex roofRegex = new Regex("roof:", RegexOptions.IgnoreCase);
            Regex roofMaterialRegex = new Regex("roof:material", RegexOptions.IgnoreCase);
            Regex roofColorRegex = new Regex("roof:color", RegexOptions.IgnoreCase);
            Regex roofColourRegex = new Regex("roof:colour", RegexOptions.IgnoreCase);
            Regex roofShapeRegex = new Regex("roof:shape", RegexOptions.IgnoreCase);
            Regex roofOrientationRegex = new Regex("roof:orientation", RegexOptions.IgnoreCase);
            Regex roofHeightRegex = new Regex("roof:height", RegexOptions.IgnoreCase);
            Regex roofAngleRegex = new Regex("roof:angle", RegexOptions.IgnoreCase);
            Regex roofDirectionRegex = new Regex("roof:direction", RegexOptions.IgnoreCase);
            Regex levelRegex = new Regex("levels$", RegexOptions.IgnoreCase);
            // Matches keys ending in height unless an underscore comes just before, so
            // building:height counts but min_height does not.
            Regex heightRegex = new Regex("(?<!_)height$", RegexOptions.IgnoreCase);
            Regex colorRegex = new Regex("building:color", RegexOptions.IgnoreCase);
            Regex colourRegex = new Regex("building:colour", RegexOptions.IgnoreCase);

            foreach (var tag in tags)
            {
                // Any key containing source: is skipped whole, whatever else it contains.
                Match sourceMatch = sourceRegex.Match(tag.Key);
                if (!sourceMatch.Success)
                {
                    // Roof keys are tested first, so roof:height and roof:levels never reach the
                    // Height and Floors branches below; roof keys not named in this chain are
                    // ignored.
                    Match roofMatch = roofRegex.Match(tag.Key);
                    if (roofMatch.Success)
                    {
                        Match roofColorMatch = roofColorRegex.Match(tag.Key);
                        Match roofColourMatch = roofColourRegex.Match(tag.Key);
                        if (roofColorMatch.Success || roofColourMatch.Success)
                        {
                            this.RoofColor = GF.ParseColor(tag.Value.ToString());
                        }
                        else
                        {
                            Match roofMaterialMatch = roofMaterialRegex.Match(tag.Key);
                            if (roofMaterialMatch.Success)
                            {
                                this.RoofMaterial = tag.Value.ToString();
                            }
                            else
                            {
                                Match roofShapeMatch = roofShapeRegex.Match(tag.Key);
                                if (roofShapeMatch.Success)
                                {
                                    this.RoofShape = tag.Value.ToString();
                                }
                                else
                                {
                                    Match roofOrientationMatch = roofOrientationRegex.Match(tag.Key);
                                    if (roofOrientationMatch.Success)
                                    {
                                        this.RoofOrientation = tag.Value.ToString();
                                    }
                                    else
                                    {
                                        Match roofHeightMatch = roofHeightRegex.Match(tag.Key);
                                        if (roofHeightMatch.Success)
                                        {
                                            RoofHeight = tag.Value.ToString().FromDisplayUnits(UnitTypeId.Meters);
                                            // A roof:height of 0, or anything not above 1 mm after
                                            // conversion, leaves Roof false.
                                            Roof = RoofHeight > 1.0.ToInternalUnits(UnitTypeId.Millimeters);
                                        }
                                        else
                                        {
                                            Match roofAngleMatch = roofAngleRegex.Match(tag.Key);
                                            if (roofAngleMatch.Success)
                                            {
                                                double roofAngle;
                                                // Invariant parsing means 30.5 gives 30.5, while
                                                // 30,5 or plain text fails and stores 0.
                                                this.RoofAngle = Double.TryParse(tag.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out roofAngle) ? roofAngle : 0.0;
                                            }
                                            else
                                            {
                                                Match roofDirectionMatch = roofDirectionRegex.Match(tag.Key);
                                                if (roofDirectionMatch.Success)
                                                {
                                                    double roofDirection;
                                                    this.RoofDirection = Double.TryParse(tag.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out roofDirection) ? roofDirection : 0.0;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    else
                    {
                        Match levelMatch = levelRegex.Match(tag.Key);
                        if (levelMatch.Success)
                        {
                            double floors;
                            // A value that fails to parse leaves Floors at its previous value
                            // rather than resetting it.
                            if (Double.TryParse(tag.Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out floors))
                                this.Floors = floors;
                        }

                        else
                        {
                            Match heightMatch = heightRegex.Match(tag.Key);
                            if (heightMatch.Success)
                            {
                                this.Height = tag.Value.ToString().FromDisplayUnits(UnitTypeId.Meters);
                                this.HasHeight = true;
                            }

                            else
                            {
                                Match colorMatch = colorRegex.Match(tag.Key);
                                Match colourMatch = colourRegex.Match(tag.Key);
                                if (colorMatch.Success || colourMatch.Success)
                                {
                                    this.Color = GF.ParseColor(tag.Value.ToString());
                                }
                            }
                        }
                    }
                }
            }

            // Fallback order is explicit height, then Floors times LevelHeight (3 floors at a
            // LevelHeight of 3 give 9), then a random or default value.
            if (!this.HasHeight)
            {
                if (this.Floors != 0)
                {
                    this.Height = (this.Floors * this.LevelHeight);
                    this.HasHeight = true;
                }

                else
                {
                    // This runs before MinHeight is overwritten below, so the range still uses the
                    // settings minimum and maximum.
                    if (this.RandomizedHeight)
                        Height = GF.RandomDouble(MinHeight, MaxHeight);
                    else
                        Height = DefaultHeight;
                }
            }

            string building = tags.ContainsKey("building") ? tags["building"].ToString() : "";
            // Only the exact key building:min_level is read here; a missing or unparsable value
            // gives 0.
            double min_level = tags.ContainsKey("building:min_level") && Double.TryParse(tags["building:min_level"].ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double level) ? level : 0;
            // The base comes from min_height first, then min_level times LevelHeight, then for
            // building=roof the total height minus a fixed offset, else 0. For building=roof with
            // Height above that offset, the subtraction below leaves Height equal to the offset.
            if (tags.ContainsKey("min_height"))
                MinHeight = tags["min_height"].ToString().FromDisplayUnits(UnitTypeId.Meters);
            else if (min_level != 0)
                MinHeight = min_level * LevelHeight;
            else if (building == "roof")
                MinHeight = this.Height - 3.6576.ToInternalUnits(UnitTypeId.Meters);
            else
                MinHeight = 0.0;

            // Height becomes the extent above the base: a height of 20 with min_height 5 leaves
            // 15. A negative MinHeight, or one at or above Height, leaves Height untouched.
            if (this.MinHeight >= 0 && this.MinHeight < this.Height)
                this.Height -= this.MinHeight;

            if (!Properties.Buildings.Default.disRoof && this.Roof)
            {
                // With Height 10 and RoofHeight 3 the walls keep 7; if the roof is within 1 mm of
                // the whole height or taller, Height drops to 0.
                if (this.Height - this.RoofHeight > 1.0.ToInternalUnits(UnitTypeId.Millimeters))
                {
                    this.Height -= this.RoofHeight;
                }
                else
                {
                    this.Height = 0.0;
                }
            }

            // With 3D buildings off, every tag-derived height is replaced by fixed small values
            // and the roof is dropped, so nothing after this step may change them.
            bool show3d = Properties.Buildings.Default.buildings3d;
            if (!show3d)
            {
                MinHeight = 0.28.ToInternalUnits(UnitTypeId.Meters);
                Height = 0.5.ToInternalUnits(UnitTypeId.Meters);
                Roof = false;
            }
        }
    }
}
