/*
 * Lets the user view and edit building import options held in Properties.Buildings.Default. The
 * constructor copies the stored values into bindable height properties and checkboxes. It then
 * sizes the 3D and random-height rows. Validate rejects bad lengths and an inverted height range,
 * and OnSave writes every option back and persists it. The settings store is the only state shared
 * between loading and saving.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Windows;

namespace WelraDex
{
    /// <summary>
    /// Interaction logic for BuildingsUserSettings.xaml
    /// </summary>
    public partial class BuildingsUserSettings : WelraDexUserControl
    {
        #region Constructors

        public BuildingsUserSettings()
        {
            InitializeComponent();
            // Binding to itself lets the XAML read Show3D, ShowRan and the height properties
            // directly, and their setters' change notifications refresh the bound controls.
            DataContext = this;
            DefaultHeightValue = Properties.Buildings.Default.DefaultHeight;
            LevelHeightValue = Properties.Buildings.Default.LevelHeight;
            MinHeightValue = Properties.Buildings.Default.MinHeight;
            MaxHeightValue = Properties.Buildings.Default.MaxHeight;
            Source.SelectedValue = Properties.Buildings.Default.source;
            Buildings3D.IsChecked = Properties.Buildings.Default.buildings3d;
            RandomizeHeight.IsChecked = Properties.Buildings.Default.randHeight;
            ImportMaterial.IsChecked = Properties.Buildings.Default.importMat;
            AutoRoofs.IsChecked = Properties.Buildings.Default.autoRoof;
            DropSurface.IsChecked = Properties.Buildings.Default.drop;
            DisableRoofs.IsChecked = Properties.Buildings.Default.disRoof;
            AlwaysShow.IsChecked = Properties.Buildings.Default.alwaysShow;
            // This must run after the checkboxes are restored, so the rows open collapsed or
            // expanded to match the stored choices rather than the XAML defaults.
            CalculateShow();
        }

        /// <summary>
        /// Stores the action and relabels the save button "Save + Import"; all loading is still
        /// done by the parameterless constructor.
        /// </summary>
        public BuildingsUserSettings(Action callback) : this()
        {
            this.callback = callback;
            Save.Content = "Save + Import";
        }

        /// <summary>
        /// Any toggle recomputes both row sizes, so the dependent rows appear or collapse
        /// immediately.
        /// </summary>
        private void CheckBox3DChanged(object sender, RoutedEventArgs e)
        {
            CalculateShow();
        }

        #endregion

        #region Fields

        /// <summary>
        /// Hold row-size strings, either Constants.DEFAULT_ROW_HEIGHT or "0", which the view uses
        /// to show or hide rows.
        /// </summary>
        private string show3D;
        private string showRan;
        private double defaultHeightValue;
        private double levelHeightValue;
        private double minHeightValue;
        private double maxHeightValue;
        #endregion

        #region Properties

        public string Show3D
        {
            get { return show3D; }
            set
            {
                // An unchanged value returns early, so bindings get no redundant change
                // notification.
                if (show3D == value)
                    return;
                show3D = value;
                OnPropertyChanged("Show3D");
            }
        }

        public string ShowRan
        {
            get { return showRan; }
            set
            {
                if (showRan == value)
                    return;
                showRan = value;
                OnPropertyChanged("ShowRan");
            }
        }

        public double DefaultHeightValue
        {
            get { return defaultHeightValue; }
            set
            {
                if (defaultHeightValue == value)
                    return;
                defaultHeightValue = value;
                OnPropertyChanged("DefaultHeightValue");
            }
        }

        public double LevelHeightValue
        {
            get { return levelHeightValue; }
            set
            {
                if (levelHeightValue == value)
                    return;
                levelHeightValue = value;
                OnPropertyChanged("LevelHeightValue");
            }
        }

        public double MinHeightValue
        {
            get { return minHeightValue; }
            set
            {
                if (minHeightValue == value)
                    return;
                minHeightValue = value;
                OnPropertyChanged("MinHeightValue");
            }
        }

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
        #endregion

        #region Methods

        private void CalculateShow()
        {
            // GetValueOrDefault treats an indeterminate (null) checkbox as unchecked.
            bool b3D = Buildings3D.IsChecked.GetValueOrDefault();
            bool bRan = RandomizeHeight.IsChecked.GetValueOrDefault();
            Show3D = b3D ? Constants.DEFAULT_ROW_HEIGHT : "0";
            // Random-height rows depend on 3D being on. With 3D on and randomize off, Show3D is
            // the default height and ShowRan is "0". With 3D off, both are "0" whatever randomize
            // is.
            ShowRan = b3D && bRan ? Constants.DEFAULT_ROW_HEIGHT : "0";
        }

        protected override void OnSave(object sender, RoutedEventArgs e)
        {
            Properties.Buildings.Default.alwaysShow = AlwaysShow.IsChecked.Value;
            Properties.Buildings.Default.DefaultHeight = DefaultHeightValue;
            Properties.Buildings.Default.LevelHeight = LevelHeightValue;
            Properties.Buildings.Default.MinHeight = MinHeightValue;
            Properties.Buildings.Default.MaxHeight = MaxHeightValue;
            Properties.Buildings.Default.source = Source.SelectedValue.ToString();
            Properties.Buildings.Default.buildings3d = Buildings3D.IsChecked.Value;
            Properties.Buildings.Default.randHeight = RandomizeHeight.IsChecked.Value;
            Properties.Buildings.Default.importMat = ImportMaterial.IsChecked.Value;
            Properties.Buildings.Default.autoRoof = AutoRoofs.IsChecked.Value;
            Properties.Buildings.Default.drop = DropSurface.IsChecked.Value;
            Properties.Buildings.Default.disRoof = DisableRoofs.IsChecked.Value;
            // Persists the updated values, so the next construction of this control reads them
            // back.
            Properties.Buildings.Default.Save();
        }

        protected override bool Validate()
        {
            // All four heights go through one length check that shares one error message.
            var toCheck = new List<double>() { DefaultHeightValue, LevelHeightValue, MinHeightValue, MaxHeightValue };
            if (!IsValidLengths(toCheck, "Invalid length entered in Building Options."))
                return false;
            // The min/max order is checked only when randomizing. For example, Min 10 and Max 5 is
            // rejected with randomize checked but passes with it unchecked.
            if (RandomizeHeight.IsChecked.Value && MinHeightValue > MaxHeightValue)
            {
                PMMessages.ShowErrorMessage("Invalid range for building height", MessageBoxButton.OK);
                return false;
            }

            return true;
        }

        private void DisplayInfo(object sender, RoutedEventArgs e)
        {
            // Passes the Buildings import type name and the Image of the selected source item to
            // the info display.
            GF.DisplayInfo(ImportType.Buildings.ToString(), (System.Windows.Controls.Image)Source.SelectedItem);
        }

        #endregion
    }
}
