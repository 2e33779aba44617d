using System.Configuration;

namespace WelraDex.Properties
{
    /// <summary>
    /// The user settings of the Buildings import (BuildingsUserSettings, BuildingData). Lengths are kept in internal units (decimal feet).
    /// </summary>
    public sealed class Buildings : FeatureSettings<Buildings>
    {
        /// <summary>
        /// Whether the buildings are extruded to their height (3D) or drawn flat.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool buildings3d
        {
            get { return (bool)this["buildings3d"]; }
            set { this["buildings3d"] = value; }
        }

        /// <summary>
        /// Whether buildings without a height get a random height between MinHeight and MaxHeight.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool randHeight
        {
            get { return (bool)this["randHeight"]; }
            set { this["randHeight"] = value; }
        }

        /// <summary>
        /// Whether the building colours are imported as materials.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool importMat
        {
            get { return (bool)this["importMat"]; }
            set { this["importMat"] = value; }
        }

        /// <summary>
        /// Whether roofs are generated automatically.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool autoRoof
        {
            get { return (bool)this["autoRoof"]; }
            set { this["autoRoof"] = value; }
        }

        /// <summary>
        /// Whether roofs are disabled.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool disRoof
        {
            get { return (bool)this["disRoof"]; }
            set { this["disRoof"] = value; }
        }

        /// <summary>
        /// Height of a building without height data (internal units, 6 m).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("19.68503937007874")]
        public double DefaultHeight
        {
            get { return (double)this["DefaultHeight"]; }
            set { this["DefaultHeight"] = value; }
        }

        /// <summary>
        /// Height of one building level (internal units, 3 m).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("9.84251968503937")]
        public double LevelHeight
        {
            get { return (double)this["LevelHeight"]; }
            set { this["LevelHeight"] = value; }
        }

        /// <summary>
        /// Lowest random building height (internal units, 3 m).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("9.84251968503937")]
        public double MinHeight
        {
            get { return (double)this["MinHeight"]; }
            set { this["MinHeight"] = value; }
        }

        /// <summary>
        /// Highest random building height (internal units, 15 m).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("49.212598425196845")]
        public double MaxHeight
        {
            get { return (double)this["MaxHeight"]; }
            set { this["MaxHeight"] = value; }
        }
    }
}
