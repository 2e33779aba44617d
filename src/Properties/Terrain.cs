using System.Configuration;

namespace WelraDex.Properties
{
    /// <summary>
    /// The user settings of the Terrain import (TerrainUserSettings, DataProvider, CesiumTerrain). Lengths are kept in internal units (decimal feet).
    /// </summary>
    public sealed class Terrain : UserSettings<Terrain>
    {
        /// <summary>
        /// The terrain source, a Sources name.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Cesium")]
        public string source
        {
            get { return (string)this["source"]; }
            set { this["source"] = value; }
        }

        /// <summary>
        /// Distance between the terrain grid points (internal units, 10 m).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("32.808398950131235")]
        public double GridSpacing
        {
            get { return (double)this["GridSpacing"]; }
            set { this["GridSpacing"] = value; }
        }
    }
}
