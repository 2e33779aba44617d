using System;
using System.Windows;

namespace WelraDex
{
    /// <summary>
    /// Opens the settings of an import type, and runs the import after them.
    /// </summary>
    public static class ImportSettings
    {
        /// <summary>
        /// Shows the settings control of the type in a dialog. With a callback (the import), the control
        /// runs it after Save; when the type's settings say not to always show them, the import runs at
        /// once without the dialog.
        /// </summary>
        public static void Show(ImportType type, Action callback = null)
        {
            if (callback != null && !GetSettings(type).alwaysShow)
            {
                callback();
                return;
            }

            Window window = GF.GetWindow();
            window.Title = $"{Constants.PLUGIN_NAME}: {type} Settings";
            window.Content = CreateControl(type, callback);
            window.ShowDialog();
        }

        private static ISettings GetSettings(ImportType type)
        {
            switch (type)
            {
                case ImportType.Buildings: return Properties.Buildings.Default;
                case ImportType.Imagery: return Properties.Imagery.Default;
                case ImportType.Paths: return Properties.Paths.Default;
                case ImportType.Rails: return Properties.Rails.Default;
                case ImportType.Roads: return Properties.Roads.Default;
                case ImportType.Terrain: return Properties.Terrain.Default;
                case ImportType.Trees: return Properties.Trees.Default;
                case ImportType.Water: return Properties.Water.Default;
                case ImportType.SmartSite: return Properties.SmartSite.Default;
                default: throw new ArgumentOutOfRangeException(nameof(type), type, "No settings for this import type.");
            }
        }

        private static WelraDexUserControl CreateControl(ImportType type, Action callback)
        {
            bool import = callback != null;
            switch (type)
            {
                case ImportType.Buildings: return import ? new BuildingsUserSettings(callback) : new BuildingsUserSettings();
                case ImportType.Imagery: return import ? new ImageryUserSettings(callback) : new ImageryUserSettings();
                case ImportType.Paths: return import ? new PathsUserSettings(callback) : new PathsUserSettings();
                case ImportType.Rails: return import ? new RailsUserSettings(callback) : new RailsUserSettings();
                case ImportType.Roads: return import ? new RoadsUserSettings(callback) : new RoadsUserSettings();
                case ImportType.Terrain: return import ? new TerrainUserSettings(callback) : new TerrainUserSettings();
                case ImportType.Trees: return import ? new TreesUserSettings(callback) : new TreesUserSettings();
                case ImportType.Water: return import ? new WaterUserSettings(callback) : new WaterUserSettings();
                case ImportType.SmartSite: return import ? new SmartSiteUserSettings(callback) : new SmartSiteUserSettings();
                default: throw new ArgumentOutOfRangeException(nameof(type), type, "No settings for this import type.");
            }
        }
    }
}
