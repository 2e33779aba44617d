using System.Configuration;

namespace WelraDex.Properties
{
    /// <summary>
    /// The user settings of the SmartSite import (SmartSiteUserSettings).
    /// </summary>
    public sealed class SmartSite : UserSettings<SmartSite>
    {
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
