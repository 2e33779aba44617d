using System.Configuration;

namespace WelraDex.Properties
{
    /// <summary>
    /// The user settings of the Paths import (PathsUserSettings, PathData). Lengths are kept in internal units (decimal feet).
    /// </summary>
    public sealed class Paths : FeatureSettings<Paths>
    {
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
