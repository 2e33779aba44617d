/*
 * Lets the user view and change the road import options, including the default widths that
 * RoadData falls back to. Six length properties mirror the Properties.Roads values and raise
 * change notices. The constructors load the saved values, Validate checks the six lengths
 * together, and OnSave writes every control and length back and persists them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WelraDex
{
    public partial class RoadsUserSettings : WelraDexUserControl
    {
        double laneWidthValue;
        /// <summary>
        /// The setter returns early on an unchanged value, so no change notice is raised for it.
        /// The same pattern repeats for the five widths below.
        /// </summary>
        public double LaneWidthValue
        {
            get { return laneWidthValue; }
            set
            {
                if (laneWidthValue == value)
                    return;
                laneWidthValue = value;
                OnPropertyChanged("LaneWidthValue");
            }
        }

        double freewayValue;
        public double FreewayValue
        {
            get { return freewayValue; }
            set
            {
                if (freewayValue == value)
                    return;
                freewayValue = value;
                OnPropertyChanged("FreewayValue");
            }
        }

        double highwayValue;
        public double HighwayValue
        {
            get { return highwayValue; }
            set
            {
                if (highwayValue == value)
                    return;
                highwayValue = value;
                OnPropertyChanged("HighwayValue");
            }
        }

        double residentialValue;
        public double ResidentialValue
        {
            get { return residentialValue; }
            set
            {
                if (residentialValue == value)
                    return;
                residentialValue = value;
                OnPropertyChanged("ResidentialValue");
            }
        }

        double serviceValue;
        public double ServiceValue
        {
            get { return serviceValue; }
            set
            {
                if (serviceValue == value)
                    return;
                serviceValue = value;
                OnPropertyChanged("ServiceValue");
            }
        }

        double unclassifiedValue;
        public double UnclassifiedValue
        {
            get { return unclassifiedValue; }
            set
            {
                if (unclassifiedValue == value)
                    return;
                unclassifiedValue = value;
                OnPropertyChanged("UnclassifiedValue");
            }
        }

        public RoadsUserSettings()
        {
            InitializeComponent();

            // With the control as its own DataContext, the XAML can bind to this class's
            // properties, such as the length values set below.
            DataContext = this;

            Source.SelectedValue = Properties.Roads.Default.source;
            ExtraDetail.IsChecked = Properties.Roads.Default.extraDetail;
            DropSurface.IsChecked = Properties.Roads.Default.drop;
            AlwaysShow.IsChecked = Properties.Roads.Default.alwaysShow;

            // These six settings are the lane width and the per-type widths that RoadData reads
            // when a road has no width tag.
            LaneWidthValue = Properties.Roads.Default.LaneWidth;
            FreewayValue = Properties.Roads.Default.Freeway;
            HighwayValue = Properties.Roads.Default.Highway;
            ResidentialValue = Properties.Roads.Default.Residential;
            ServiceValue = Properties.Roads.Default.Service;
            UnclassifiedValue = Properties.Roads.Default.Unclassified;
        }

        public RoadsUserSettings(Action callback):this()
        {
            this.callback = callback;
            Save.Content = "Save + Import";
        }

        protected override bool Validate()
        {
            // All six lengths go to IsValidLengths as one list under one shared error message, so
            // the message does not say which entry failed.
            List<double> lengths = new List<double> { LaneWidthValue,
                FreewayValue,
                HighwayValue,
                ResidentialValue,
                ServiceValue,
                UnclassifiedValue };

            return IsValidLengths(lengths, "Invalid length entered in Road Options.");
        }

        protected override void OnSave(object sender, RoutedEventArgs e)
        {
            // Source must have a selection and each check box must be true or false. SelectedValue
            // is converted with ToString, and IsChecked is read with Value.
            Properties.Roads.Default.source = Source.SelectedValue.ToString();
            Properties.Roads.Default.alwaysShow = AlwaysShow.IsChecked.Value;
            Properties.Roads.Default.LaneWidth = LaneWidthValue;
            Properties.Roads.Default.Freeway = FreewayValue;
            Properties.Roads.Default.Highway = HighwayValue;
            Properties.Roads.Default.Residential = ResidentialValue;
            Properties.Roads.Default.Service = ServiceValue;
            Properties.Roads.Default.Unclassified = UnclassifiedValue;
            Properties.Roads.Default.extraDetail = ExtraDetail.IsChecked.Value;
            Properties.Roads.Default.drop = DropSurface.IsChecked.Value;
            // Save persists the assigned values; without it they would last only for the current
            // session.
            Properties.Roads.Default.Save();
        }

        /// <summary>
        /// Opens the info view for the Roads import type using the selected source item, which must
        /// be an Image.
        /// </summary>
        private void DisplayInfo(object sender, RoutedEventArgs e) => GF.DisplayInfo(ImportType.Roads.ToString(), (Image)Source.SelectedItem);
    }
}
