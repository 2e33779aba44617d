using System.Configuration;

namespace WelraDex.Properties
{
    /// <summary>
    /// The user settings of the Paths import (PathsUserSettings, PathData). Lengths are kept in internal units (decimal feet).
    /// </summary>
    public sealed class Paths : UserSettings<Paths>
    {
        /// <summary>
        /// The data source, a Sources name.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("OSM")]
        public string source
        {
            get { return (string)this["source"]; }
            set { this["source"] = value; }
        }

        /// <summary>
        /// Whether the paths are dropped to the topography.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool drop
        {
            get { return (bool)this["drop"]; }
            set { this["drop"] = value; }
        }

        /// <summary>
        /// Width of a path (internal units, 2 m).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("6.561679790026246")]
        public double PathWidth
        {
            get { return (double)this["PathWidth"]; }
            set { this["PathWidth"] = value; }
        }
    }
}
