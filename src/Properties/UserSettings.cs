using System.Configuration;

namespace WelraDex.Properties
{
    /// <summary>
    /// The user settings of an import type: the current user's settings (Default) and whether they are
    /// shown before every import (ISettings).
    /// </summary>
    public abstract class UserSettings<T> : ApplicationSettingsBase, ISettings where T : UserSettings<T>, new()
    {
        private static readonly T defaultInstance = (T)Synchronized(new T());

        /// <summary>
        /// The settings of the current user.
        /// </summary>
        public static T Default => defaultInstance;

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
    }
}
