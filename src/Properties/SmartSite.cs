using System.Configuration;

namespace WelraDex.Properties
{
    /// <summary>
    /// The user settings of the SmartSite import (SmartSiteUserSettings).
    /// </summary>
    public sealed class SmartSite : ApplicationSettingsBase, ISettings
    {
        private static readonly SmartSite defaultInstance = (SmartSite)Synchronized(new SmartSite());

        /// <summary>
        /// The settings of the current user.
        /// </summary>
        public static SmartSite Default => defaultInstance;

        /// <summary>
        /// Whether the settings are shown before every import.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool alwaysShow
        {
            get { return (bool)this["alwaysShow"]; }
            set { this["alwaysShow"] = value; }
        }

        /// <summary>
        /// The data source, a Sources name.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Ecopia")]
        public string source
        {
            get { return (string)this["source"]; }
            set { this["source"] = value; }
        }

        /// <summary>
        /// Whether the order is placed as a rush order.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool rushOrder
        {
            get { return (bool)this["rushOrder"]; }
            set { this["rushOrder"] = value; }
        }
    }
}
