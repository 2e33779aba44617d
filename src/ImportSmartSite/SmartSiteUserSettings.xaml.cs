/*
 * Lets the user view and change the SmartSite options. The constructors copy the saved source,
 * rush-order and always-show values into the controls. OnSave writes them back and persists them
 * with Properties.SmartSite.Default.Save.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelraDex
{
    public partial class SmartSiteUserSettings : WelraDexUserControl
    {
        public SmartSiteUserSettings()
        {
            InitializeComponent();

            DataContext = this;

            Source.SelectedValue = Properties.SmartSite.Default.source;
            RushOrder.IsChecked = Properties.SmartSite.Default.rushOrder;
            AlwaysShow.IsChecked = Properties.SmartSite.Default.alwaysShow;
        }

        public SmartSiteUserSettings(Action callback):this()
        {
            this.callback = callback;
            Save.Content = "Save + Import";
        }

        protected override void OnSave(object sender, RoutedEventArgs e)
        {
            Properties.SmartSite.Default.alwaysShow = AlwaysShow.IsChecked.Value;
            Properties.SmartSite.Default.source = Source.SelectedValue.ToString();
            Properties.SmartSite.Default.rushOrder = RushOrder.IsChecked.Value;
            Properties.SmartSite.Default.Save();
        }

        /// <summary>
        /// The selected source item is cast to Image, so any other item type throws here.
        /// </summary>
        private void DisplayInfo(object sender, RoutedEventArgs e) => GF.DisplayInfo(ImportType.SmartSite.ToString(), (Image)Source.SelectedItem);
    }
}
