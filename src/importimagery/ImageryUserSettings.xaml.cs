using System;
using System.Windows;
using System.Windows.Forms;

namespace WelraDex
{
    /// <summary>
    /// The settings of the Imagery import: source, Mapbox map style, zoom and the folder the images are kept in.
    /// </summary>
    public partial class ImageryUserSettings : WelraDexUserControl
    {
        public ImageryUserSettings()
        {
            InitializeComponent();

            DataContext = this;

            Source.SelectedValue = Properties.Imagery.Default.source;
            Map.SelectedValue = Properties.Imagery.Default.map;
            Zoom.SelectedValue = Properties.Imagery.Default.zoom;
            FolderPathTxtBox.Text = Properties.Imagery.Default.folderPath;
            AlwaysShow.IsChecked = Properties.Imagery.Default.alwaysShow;
        }

        public ImageryUserSettings(Action callback) : this()
        {
            this.callback = callback;
            Save.Content = "Save + Import";
        }

        protected override void OnSave(object sender, RoutedEventArgs e)
        {
            Properties.Imagery.Default.alwaysShow = AlwaysShow.IsChecked.Value;
            Properties.Imagery.Default.source = Source.SelectedValue.ToString();
            Properties.Imagery.Default.map = Map.SelectedValue.ToString();
            Properties.Imagery.Default.zoom = Zoom.SelectedValue.ToString();
            Properties.Imagery.Default.folderPath = FolderPathTxtBox.Text;
            Properties.Imagery.Default.Save();
        }

        /// <summary>
        /// Lets the user choose the folder the images are kept in.
        /// </summary>
        private void SelectFolder(object sender, RoutedEventArgs e)
        {
            using (FolderBrowserDialog dlgFolder = new FolderBrowserDialog
            {
                Description = "Select the folder to keep the imagery in.",
                SelectedPath = FolderPathTxtBox.Text
            })
            {
                if (dlgFolder.ShowDialog() == DialogResult.OK)
                {
                    FolderPathTxtBox.Text = dlgFolder.SelectedPath;
                }
            }
        }

        private void DisplayInfo(object sender, RoutedEventArgs e) => GF.DisplayInfo(ImportType.Imagery.ToString(), (System.Windows.Controls.Image)Source.SelectedItem);
    }
}
