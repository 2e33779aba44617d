using System.Configuration;
using System.IO;

namespace WelraDex.Properties
{
    /// <summary>
    /// The user settings of the Imagery import (ImageryUserSettings, StaticMapProvider, AerialImporter).
    /// </summary>
    public sealed class Imagery : UserSettings<Imagery>
    {
        /// <summary>
        /// The imagery source, a Sources name.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Mapbox")]
        public string source
        {
            get { return (string)this["source"]; }
            set { this["source"] = value; }
        }

        /// <summary>
        /// The Mapbox map style, a key of MapboxAPI's styles.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Recent")]
        public string map
        {
            get { return (string)this["map"]; }
            set { this["map"] = value; }
        }

        /// <summary>
        /// The zoom level, a key of StaticMapProvider.ZoomValues.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("High")]
        public string zoom
        {
            get { return (string)this["zoom"]; }
            set { this["zoom"] = value; }
        }

        /// <summary>
        /// The folder the imagery tiles are copied to; the temp folder when none is set.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string folderPath
        {
            get
            {
                string path = (string)this["folderPath"];
                return string.IsNullOrEmpty(path) ? Path.GetTempPath() : path;
            }
            set { this["folderPath"] = value; }
        }
    }
}
