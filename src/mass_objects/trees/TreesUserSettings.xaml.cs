/*
 * Settings panel for tree imports. The constructor copies the stored tree settings into the
 * controls and bindable properties, Validate checks the numeric inputs, and OnSave writes every
 * value back and persists it. The three numeric properties raise change notifications so bound
 * inputs stay in step. A second constructor also stores an import action and relabels the save
 * button.
 */
using System.Windows.Controls;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System;
namespace WelraDex
{
    public partial class TreesUserSettings : WelraDexUserControl
    {
        private double minHeightValue;
        public double MinHeightValue
        {
            get { return minHeightValue; }
            set
            {
                // The setter returns early on an equal value, so OnPropertyChanged fires only on a
                // real change; the other two properties follow the same pattern.
                if (minHeightValue == value)
                    return;
                minHeightValue = value;
                OnPropertyChanged("MinHeightValue");
            }          
        }

        private double maxHeightValue;
        public double MaxHeightValue
        {
            get { return maxHeightValue; }
            set
            {
                if (maxHeightValue == value)
                    return;
                maxHeightValue = value;
                OnPropertyChanged("MaxHeightValue");
            }
        }

        private double treeSpacingValue;
        public double TreeSpacingValue
        {
            get { return treeSpacingValue; }
            set
            {
                if (treeSpacingValue == value)
                    return;
                treeSpacingValue = value;
                OnPropertyChanged("TreeSpacingValue");
            }
        }

        /// <summary>
        /// Standard constructor
        /// </summary>
        public TreesUserSettings()
        {
            InitializeComponent();
            // The control is its own DataContext, so the XAML bindings resolve to the properties
            // on this class.
            DataContext = this;

            // load user settings
            Source.SelectedValue = Properties.Trees.Default.source;
            TreeFileTxtBox.Text = Properties.Trees.Default.treeFile;
            DropSurface.IsChecked = Properties.Trees.Default.drop;
            AlwaysShow.IsChecked = Properties.Trees.Default.alwaysShow;

            // Going through the properties raises notifications so bound fields show the loaded
            // values. A stored 0 matches the field's default and raises none.
            MinHeightValue = Properties.Trees.Default.MinHeight;
            MaxHeightValue = Properties.Trees.Default.MaxHeight;
            TreeSpacingValue = Properties.Trees.Default.TreeSpacing;
        }

        /// <summary>
        /// Unique constructor to accept the import callback
        /// </summary>
        /// <param name="callback"></param>
        public TreesUserSettings(Action callback) : this()
        {
            // The chained parameterless constructor has already loaded every setting before the
            // callback is stored.
            this.callback = callback;
            Save.Content = "Save + Import"; // change button
        }

        /// <summary>
        /// Allow user to select a user tree.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectFile(object sender, System.Windows.RoutedEventArgs e)
        {
            // InitialDirectory is taken from the folder of the path currently in the text box. The
            // using block disposes the dialog afterwards.
            using (OpenFileDialog dlgOpen = new OpenFileDialog
            {
                Title = "Select a Revit file to import as a tree.",
                Filter = "Revit Family (*.rfa)|*.rfa|All Files (*.*)|*.*",
                InitialDirectory = Path.GetDirectoryName(TreeFileTxtBox.Text)
            })
            {
                // Cancelling leaves the previous path in the text box.
                if (dlgOpen.ShowDialog() == DialogResult.OK)
                {
                    TreeFileTxtBox.Text = dlgOpen.FileName;
                }
            }
        }

        /// <summary>
        /// Check the MinHeight and MaxHeight value inputs for tree spacing
        /// </summary>
        /// <returns></returns>
        override protected bool Validate()
        {
            List<double> values = new List<double>() { MinHeightValue, MaxHeightValue, TreeSpacingValue };
            // All three values share one validity check and one error message, so the message does
            // not say which field failed.
            if (!IsValidLengths(values, "Invalid length entered in Trees Options."))
                return false;

            // Equal heights pass. For example, a minimum of 5 and a maximum of 3 is rejected and
            // returns false.
            if(MinHeightValue > MaxHeightValue)
            {
                PMMessages.ShowErrorMessage("Invalid range for tree height", System.Windows.MessageBoxButton.OK);
                return false;
            }
            return true;           
        }

        /// <summary>
        /// Save the user settings
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        override protected void OnSave(object sender, System.Windows.RoutedEventArgs e)
        {
            // Each control is written back to the same setting the constructor read it from. Save
            // then persists the user settings.
            Properties.Trees.Default.alwaysShow = (bool)AlwaysShow.IsChecked;
            Properties.Trees.Default.source = (string)Source.SelectedValue;
            Properties.Trees.Default.treeFile = TreeFileTxtBox.Text;
            Properties.Trees.Default.drop = (bool)DropSurface.IsChecked;
            Properties.Trees.Default.MinHeight = MinHeightValue;
            Properties.Trees.Default.MaxHeight = MaxHeightValue;
            Properties.Trees.Default.TreeSpacing = TreeSpacingValue;
            Properties.Trees.Default.Save();
        }

        private void DisplayInfo(object sender, System.Windows.RoutedEventArgs e)
        {
            // Sends the import type name and the selected source item, cast to Image, to the
            // shared info display.
            GF.DisplayInfo(ImportType.Trees.ToString(), (Image)Source.SelectedItem);
        }
    }

}
