using System.Configuration;

namespace WelraDex.Properties
{
    /// <summary>
    /// The user settings of the Rails import (RailsUserSettings, DataProvider).
    /// </summary>
    public sealed class Rails : UserSettings<Rails>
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
        /// Whether the rails are dropped to the topography.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool drop
        {
            get { return (bool)this["drop"]; }
            set { this["drop"] = value; }
        }

        /// <summary>
        /// Whether subways are imported too.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool subways
        {
            get { return (bool)this["subways"]; }
            set { this["subways"] = value; }
        }
    }
}
