using System.Configuration;
using System.IO;

namespace WelraDex.Properties
{
    /// <summary>
    /// The user settings of the Trees import (TreesUserSettings, TreeData, GenerateNodeTreeGeometry). Lengths are kept in internal units (decimal feet).
    /// </summary>
    public sealed class Trees : FeatureSettings<Trees>
    {
        /// <summary>
        /// The tree family (.rfa) the user chose; the shipped tree family when none is set.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string treeFile
        {
            get
            {
                string path = (string)this["treeFile"];
                return string.IsNullOrEmpty(path) ? DefaultTreesFile : path;
            }
            set { this["treeFile"] = value; }
        }

        /// <summary>
        /// Lowest random tree height (internal units, 5 m).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("16.404199475065617")]
        public double MinHeight
        {
            get { return (double)this["MinHeight"]; }
            set { this["MinHeight"] = value; }
        }

        /// <summary>
        /// Highest random tree height (internal units, 15 m).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("49.212598425196845")]
        public double MaxHeight
        {
            get { return (double)this["MaxHeight"]; }
            set { this["MaxHeight"] = value; }
        }

        /// <summary>
        /// Distance between the trees of a tree row or area (internal units, 10 m).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("32.808398950131235")]
        public double TreeSpacing
        {
            get { return (double)this["TreeSpacing"]; }
            set { this["TreeSpacing"] = value; }
        }

        /// <summary>
        /// The tree family shipped with the add-in, beside its family template.
        /// </summary>
        public string DefaultTreesFile => Path.Combine(Constants.DEFAULT_WELRADEX_REVIT_DIR, "..", "Resources", Constants.REVIT_VERSION, "Tree.rfa");
    }
}
