/*
 * Settings panel for path imports that binds to itself. On creation it loads the saved path width,
 * source, drop-to-surface and always-show values. It checks that the width is a valid length and
 * writes all four values back to the saved path settings on save.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WelraDex
{
    public partial class PathsUserSettings : WelraDexUserControl
    {
        private double pathWidthValue;
        /// <summary>
        /// Raises the change notification only when the value actually changes, so repeated sets of
        /// the same width do not refresh the binding.
        /// </summary>
        public double PathWidthValue { get { return this.pathWidthValue; } set { if (this.pathWidthValue != value) { this.pathWidthValue = value; this.OnPropertyChanged("PathWidthValue"); } } }

        public PathsUserSettings()
        {
            this.InitializeComponent();
            this.DataContext = this;

            PathWidthValue = Properties.Paths.Default.PathWidth;
            Source.SelectedValue = Properties.Paths.Default.source;
            DropSurface.IsChecked = Properties.Paths.Default.drop;
            AlwaysShow.IsChecked = Properties.Paths.Default.alwaysShow;
        }

        /// <summary>
        /// Used when the panel leads into an import: the callback is stored and the save button is
        /// relabelled to show that saving also imports.
        /// </summary>
        public PathsUserSettings(Action callback) : this()
        {
            this.callback = callback;
            Save.Content = "Save + Import";
        }

        override protected bool Validate()
        {
            List<double> inputDims = new List<double>() { PathWidthValue };
            return IsValidLengths(inputDims, "Invalid length entered in Path Options.");
        }

        override protected void OnSave(object sender, RoutedEventArgs e)
        {
            Properties.Paths.Default.alwaysShow = AlwaysShow.IsChecked.Value;
            Properties.Paths.Default.PathWidth = PathWidthValue;
            Properties.Paths.Default.source = Source.SelectedValue.ToString();
            Properties.Paths.Default.drop = DropSurface.IsChecked.Value;
            Properties.Paths.Default.Save();
        }

        private void DisplayInfo(object sender, RoutedEventArgs e)
        {
            GF.DisplayInfo(ImportType.Paths.ToString(), (Image)Source.SelectedItem);
        }
    }
}
