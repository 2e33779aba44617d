/*
 * Settings panel for water imports that loads the stored source, drop-surface and always-show
 * choices into its controls and writes them back on save. The callback overload stores the
 * callback in the inherited field and relabels the save button.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelraDex
{
    public partial class WaterUserSettings : WelraDexUserControl
    {
        public WaterUserSettings()
        {
            InitializeComponent();
            DataContext = this;
            Source.SelectedValue = Properties.Water.Default.source;
            DropSurface.IsChecked = Properties.Water.Default.drop;
            AlwaysShow.IsChecked = Properties.Water.Default.alwaysShow;
        }

        public WaterUserSettings(Action callback) : this()
        {
            this.callback = callback;
            Save.Content = "Save + Import";
        }

        /// <summary>
        /// Casting IsChecked to bool throws if a checkbox is left indeterminate. Save() persists
        /// the values so later sessions load them in the constructor.
        /// </summary>
        protected override void OnSave(object sender, RoutedEventArgs e)
        {
            Properties.Water.Default.alwaysShow = (bool)AlwaysShow.IsChecked;
            Properties.Water.Default.source = Source.SelectedValue.ToString();
            Properties.Water.Default.drop = (bool)DropSurface.IsChecked;
            Properties.Water.Default.Save();
        }

        private void DisplayInfo(object sender, RoutedEventArgs e)
        {
            GF.DisplayInfo(ImportType.Water.ToString(), (Image)Source.SelectedItem);
        }
    }
}
