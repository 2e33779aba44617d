/*
 * Defines one pair of Revit external commands per import type. The Import command opens the
 * settings dialog with a callback that builds a DataProvider and runs Import on the command data.
 * The Settings command opens the same dialog with no callback. Every class inherits
 * LicensedCommand, so the license, update and geolocation checks and the exception mapping wrap
 * each OnExecute. A provider's source and drop flag come from that type's settings, except where
 * fixed values are passed.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows;
using System.IO;
using Autodesk.Revit.Exceptions;

namespace WelraDex
{
    #region Buildings
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for the command, so any model
    /// change during the import has to open its own.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ImportBuildings : LicensedCommand 
    {
        /// <summary>
        /// Returns Succeeded once Show returns; the import runs only inside the callback, and any
        /// exception escaping Show is mapped to a result by LicensedCommand.Execute.
        /// </summary>
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            // The lambda captures cmd, so the provider receives the same ExternalCommandData that
            // started this command, and the settings are read when the callback runs, not when the
            // command starts.
            ImportSettings.Show(ImportType.Buildings, () => { DataProvider.Create(ImportType.Buildings, Properties.Buildings.Default.source, Properties.Buildings.Default.drop).Import(cmd); });
            return Result.Succeeded;
        }
    }

    /// <summary>
    /// Settings commands pass through the same license, update and geolocation gate as the Import
    /// commands, because both inherit LicensedCommand.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class BuildingsSettings : LicensedCommand
    {
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            // Without a callback, nothing is imported from this command.
            ImportSettings.Show(ImportType.Buildings);
            return Result.Succeeded;
        }
    }
    #endregion

    #region Imagery
    [Transaction(TransactionMode.Manual)]
    public class ImportImagery : LicensedCommand
    {
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            ImportSettings.Show(ImportType.Imagery, () =>
            {
                // Imagery always passes drop: false instead of reading a drop setting; terrain and
                // the last import type below do the same.
                DataProvider provider = DataProvider.Create(ImportType.Imagery, Properties.Imagery.Default.source, drop: false);
                provider.Import(cmd);
            });
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class ImagerySettings : LicensedCommand
    {
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            ImportSettings.Show(ImportType.Imagery);
            return Result.Succeeded;
        }
    }
    #endregion

    #region Paths
    [Transaction(TransactionMode.Manual)]
    public class ImportPaths : LicensedCommand
    {
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            // Paths, rails, roads, buildings and trees all read both source and drop from their
            // own settings group.
            ImportSettings.Show(ImportType.Paths, () => { DataProvider.Create(ImportType.Paths, Properties.Paths.Default.source, Properties.Paths.Default.drop).Import(cmd); });
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class PathsSettings : LicensedCommand
    {
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            ImportSettings.Show(ImportType.Paths);
            return Result.Succeeded;
        }
    }
    #endregion

    #region Rails
    [Transaction(TransactionMode.Manual)]
    public class ImportRails : LicensedCommand
    {
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            ImportSettings.Show(ImportType.Rails, () => { DataProvider.Create(ImportType.Rails, Properties.Rails.Default.source, Properties.Rails.Default.drop).Import(cmd); });
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class RailsSettings : LicensedCommand
    {
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            ImportSettings.Show(ImportType.Rails);
            return Result.Succeeded;
        }
    }
    #endregion

    #region Roads
    [Transaction(TransactionMode.Manual)]
    public class ImportRoads : LicensedCommand
    {
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            ImportSettings.Show(ImportType.Roads, () => { DataProvider.Create(ImportType.Roads, Properties.Roads.Default.source, Properties.Roads.Default.drop).Import(cmd); });
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class RoadsSettings : LicensedCommand
    {
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            ImportSettings.Show(ImportType.Roads);
            return Result.Succeeded;
        }
    }

    #endregion

    #region Terrain
    /// <summary>
    /// The only command here that also sets the Regeneration attribute next to the manual
    /// transaction mode.
    /// </summary>
    [Regeneration(RegenerationOption.Manual), Transaction(TransactionMode.Manual)]
    public class ImportTerrain : LicensedCommand
    {
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            // Terrain's source comes from its settings, while drop is fixed to false.
            ImportSettings.Show(ImportType.Terrain, () => { DataProvider.Create(ImportType.Terrain, Properties.Terrain.Default.source, drop: false).Import(cmd); });
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class TerrainSettings : LicensedCommand
    {
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            ImportSettings.Show(ImportType.Terrain);
            return Result.Succeeded;
        }
    }
    #endregion

    #region Trees
    [Transaction(TransactionMode.Manual)]
    public class ImportTrees : LicensedCommand
    {
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            // The static flag is set on every run before the dialog opens, so it is already true
            // when the callback starts the tree import.
            GenerateNodeTreeGeometry.showLibMessage = true;
            ImportSettings.Show(ImportType.Trees, () => { DataProvider.Create(ImportType.Trees, Properties.Trees.Default.source, Properties.Trees.Default.drop).Import(cmd); });
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class TreesSettings : LicensedCommand
    {
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            ImportSettings.Show(ImportType.Trees);
            return Result.Succeeded;
        }
    }
    #endregion

    #region Water
    [Transaction(TransactionMode.Manual)]
    public class ImportWater : LicensedCommand
    {
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            // Water reads no source setting; it always uses Sources.OSM, and only its drop flag
            // comes from the settings.
            ImportSettings.Show(ImportType.Water, () => { DataProvider.Create(ImportType.Water, Sources.OSM, Properties.Water.Default.drop).Import(cmd); });
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class WaterSettings : LicensedCommand
    {
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            ImportSettings.Show(ImportType.Water);
            return Result.Succeeded;
        }
    }
    #endregion

    #region SmartSite
    [Transaction(TransactionMode.Manual)]
    public class ImportSmartSite : LicensedCommand
    {
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            // Both the source and drop: false are fixed here, so neither comes from settings.
            ImportSettings.Show(ImportType.SmartSite, () => { DataProvider.Create(ImportType.SmartSite, Sources.Ecopia, drop: false).Import(cmd); });
            return Result.Succeeded;
        }
    }

    [Transaction(TransactionMode.Manual)]
    public class SmartSiteSettings : LicensedCommand
    {
        protected override Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            ImportSettings.Show(ImportType.SmartSite);
            return Result.Succeeded;
        }
    }
    #endregion
}
