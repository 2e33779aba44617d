using Autodesk.Revit.DB;
using System.IO;
using System.Linq;
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;

namespace WelraDex
{
    /// <summary>
    /// Drawing tree object geo from OSM data
    /// Places lone trees only.
    /// </summary>
    class GenerateNodeTreeGeometry : GenerateNodeGeometry
    {
        protected TreeNodeData node;
        protected Random randomize = new Random();
        /// <summary>
        /// Static, so the invalid-file warning is shown at most once across all generator
        /// instances.
        /// </summary>
        public static bool showLibMessage = true;

        /// <summary>
        /// Unique constructor
        /// </summary>
        /// <param name="importData"></param>
        public GenerateNodeTreeGeometry(ImportData importData) : base(importData) { }

        protected override void ExtraInitialize()
        {
            // currentNode must be a TreeNodeData; any other node type makes this cast throw.
            node = (TreeNodeData)currentNode;
        }

        protected override void ExtraInstanceSettings(FamilyInstance instance)
        {
            SetTreeInstanceHeight(instance);
        }

        /// <summary>
        /// The the height of an individual tree,
        /// based on the parameters for the tree plugin
        /// </summary>
        /// <param name="instance"></param>
        protected void SetTreeInstanceHeight(FamilyInstance instance)
        {
            var param = instance.GetParameters("Height");
            // The height is set only when the family exposes exactly one parameter named Height.
            // With zero or several, the instance keeps its own height.
            if (param.Count == 1)
                param.First().Set(node.data.Height);
        }

        /// <summary>
        /// Create progressbar
        /// </summary>
        /// <param name="count">Current number of imported nodes</param>
        override protected void ShowProgressBar(int? count = null)
        {
            // Without an explicit count, the bar's total is the number of nodes.
            ProgressHelper.ShowProgress("Drawing Trees",
                    "{0} of {1} trees generated.",
                    count == null ? nodes.Count : (int)count, ProgressBar.Preference.Sub);
        }

        /// <summary>
        /// Increment progress bar for each node
        /// </summary>
        override protected void IncrementProgress()
        {
            ProgressHelper.Increment(ProgressBar.Preference.Sub);
        }

        /// <summary>
        /// Trees uses rfa-files as source.
        /// </summary>
        /// <returns></returns>
        override protected Family ImportFamily()
        {
            string path = Properties.Trees.Default.treeFile; // get selected tree
            if (!File.Exists(path))
            {
                if (showLibMessage)
                {
                    Logger.Log("Invalid Tree File. Defaulting to shipped tree file.", Logger.Type.DEBUG);
                    PMMessages.ShowErrorMessage("Invalid Tree File: Defaulting to packaged tree file.",
                        MessageBoxButton.OK);
                    showLibMessage = false;
                }
                // The fallback path is used without checking that it exists.
                path = Properties.Trees.Default.DefaultTreesFile; // use default if problem
            }

            // The family name comes from the file name; for example, Oak.rfa gives "WelraDex Tree-
            // Oak".
            string name = "WelraDex Tree- " + Path.GetFileNameWithoutExtension(path);

            return LoadFamily(FM.GetFamilyDocument(false), name, path);
        }
    }
}
