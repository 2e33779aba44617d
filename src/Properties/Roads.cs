using System.Configuration;

namespace WelraDex.Properties
{
    /// <summary>
    /// The user settings of the Roads import (RoadsUserSettings, RoadData). Lengths are kept in internal units (decimal feet).
    /// </summary>
    public sealed class Roads : FeatureSettings<Roads>
    {
        /// <summary>
        /// Whether extra road detail is imported.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool extraDetail
        {
            get { return (bool)this["extraDetail"]; }
            set { this["extraDetail"] = value; }
        }

        /// <summary>
        /// Width of one lane (internal units, 3.5 m).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("11.48293963254593")]
        public double LaneWidth
        {
            get { return (double)this["LaneWidth"]; }
            set { this["LaneWidth"] = value; }
        }

        /// <summary>
        /// Width of a motorway (internal units, 14 m).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("45.93175853018372")]
        public double Freeway
        {
            get { return (double)this["Freeway"]; }
            set { this["Freeway"] = value; }
        }

        /// <summary>
        /// Width of a trunk, primary, secondary or tertiary road (internal units, 10 m).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("32.808398950131235")]
        public double Highway
        {
            get { return (double)this["Highway"]; }
            set { this["Highway"] = value; }
        }

        /// <summary>
        /// Width of a residential road (internal units, 7 m).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("22.96587926509186")]
        public double Residential
        {
            get { return (double)this["Residential"]; }
            set { this["Residential"] = value; }
        }

        /// <summary>
        /// Width of a service road (internal units, 4 m).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("13.123359580052492")]
        public double Service
        {
            get { return (double)this["Service"]; }
            set { this["Service"] = value; }
        }

        /// <summary>
        /// Width of any other road (internal units, 6 m).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("19.68503937007874")]
        public double Unclassified
        {
            get { return (double)this["Unclassified"]; }
            set { this["Unclassified"] = value; }
        }
    }
}
