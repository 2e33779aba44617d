using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WelraDex
{
    /// <summary>
    /// The settings of the Terrain import: source and the spacing of the terrain grid.
    /// </summary>
    public partial class TerrainUserSettings : WelraDexUserControl
    {
        private double gridSpacingValue;
        public double GridSpacingValue
        {
            get { return gridSpacingValue; }
            set
            {
                if (gridSpacingValue == value)
                    return;
                gridSpacingValue = value;
                OnPropertyChanged("GridSpacingValue");
            }
        }

        public TerrainUserSettings()
        {
            InitializeComponent();

            DataContext = this;

            Source.SelectedValue = Properties.Terrain.Default.source;
            GridSpacingValue = Properties.Terrain.Default.GridSpacing;
            AlwaysShow.IsChecked = Properties.Terrain.Default.alwaysShow;
        }

        public TerrainUserSettings(Action callback) : this()
        {
            this.callback = callback;
            Save.Content = "Save + Import";
        }

        protected override bool Validate()
        {
            List<double> lengths = new List<double> { GridSpacingValue };
            return IsValidLengths(lengths, "Invalid length entered in Terrain Options.");
        }

        protected override void OnSave(object sender, RoutedEventArgs e)
        {
            Properties.Terrain.Default.alwaysShow = AlwaysShow.IsChecked.Value;
            Properties.Terrain.Default.source = Source.SelectedValue.ToString();
            Properties.Terrain.Default.GridSpacing = GridSpacingValue;
            Properties.Terrain.Default.Save();
        }

        private void DisplayInfo(object sender, RoutedEventArgs e) => GF.DisplayInfo(ImportType.Terrain.ToString(), (Image)Source.SelectedItem);
    }
}
