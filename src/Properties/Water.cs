using System.Configuration;

namespace WelraDex.Properties
{
    /// <summary>
    /// The user settings of the Water import (WaterUserSettings).
    /// </summary>
    public sealed class Water : UserSettings<Water>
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
        /// Whether the water is dropped to the topography.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool drop
        {
            get { return (bool)this["drop"]; }
            set { this["drop"] = value; }
        }
    }
}
