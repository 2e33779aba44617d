/*
 * Lets the user view and change the rail import options. The constructors load the saved
 * Properties.Rails values into the controls, and the callback form relabels the save button.
 * OnSave writes the control states back and persists them.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelraDex
{
    public partial class RailsUserSettings : WelraDexUserControl
    {
        public RailsUserSettings()
        {
            InitializeComponent();

            DataContext = this;

            Source.SelectedValue = Properties.Rails.Default.source;
            Subways.IsChecked = Properties.Rails.Default.subways;
            DropSurface.IsChecked = Properties.Rails.Default.drop;
            AlwaysShow.IsChecked = Properties.Rails.Default.alwaysShow;
        }

        public RailsUserSettings(Action callback):this()
        {
            this.callback = callback;
            Save.Content = "Save + Import";
        }

        protected override void OnSave(object sender, RoutedEventArgs e)
        {
            // IsChecked.Value needs each check box to be true or false rather than null, and
            // Source needs a selection for ToString.
            Properties.Rails.Default.alwaysShow = AlwaysShow.IsChecked.Value;
            Properties.Rails.Default.source = Source.SelectedValue.ToString();
            Properties.Rails.Default.subways = Subways.IsChecked.Value;
            Properties.Rails.Default.drop = DropSurface.IsChecked.Value;
            Properties.Rails.Default.Save();
        }

        private void DisplayInfo(object sender, RoutedEventArgs e) => GF.DisplayInfo(ImportType.Rails.ToString(), (Image)Source.SelectedItem);
    }
}
