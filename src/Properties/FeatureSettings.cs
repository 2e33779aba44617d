using System.Configuration;

namespace WelraDex.Properties
{
    /// <summary>
    /// The user settings of a feature import (FeatureProvider: buildings, paths, rails, roads, trees, water):
    /// its source and whether the features are dropped to the topography.
    /// </summary>
    public abstract class FeatureSettings<T> : UserSettings<T> where T : FeatureSettings<T>, new()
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
        /// Whether the features are dropped to the topography.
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
