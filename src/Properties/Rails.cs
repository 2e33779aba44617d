using System.Configuration;

namespace WelraDex.Properties
{
    /// <summary>
    /// The user settings of the Rails import (RailsUserSettings, DataProvider).
    /// </summary>
    public sealed class Rails : FeatureSettings<Rails>
    {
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
