using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace WelraDex
{
    /// <summary>
    /// The dialog that sets the site's latitude and longitude, and marks the site as geolocated.
    /// </summary>
    public partial class SelectPlace : UserControl
    {
        private readonly Document document;

        /// <summary>
        /// Shows the dialog for the active document's site.
        /// </summary>
        public static void ShowSelectPlaceDialog(UIApplication uiApp)
        {
            System.Windows.Window window = GF.GetWindow();
            window.Title = $"{Constants.PLUGIN_NAME}: Site Location";
            window.Content = new SelectPlace(uiApp.ActiveUIDocument.Document);
            window.ShowDialog();
        }

        private SelectPlace(Document document)
        {
            InitializeComponent();

            this.document = document;
            SiteLocation site = document.SiteLocation;
            LatitudeTxtBox.Text = (site.Latitude / Constants.RADIAN_DEGREE).ToStringInvariant();
            LongitudeTxtBox.Text = (site.Longitude / Constants.RADIAN_DEGREE).ToStringInvariant();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            if (!TryParseDegrees(LatitudeTxtBox.Text, 90, out double lat) || !TryParseDegrees(LongitudeTxtBox.Text, 180, out double lng))
            {
                PMMessages.ShowErrorMessage("Please enter a latitude between -90 and 90 and a longitude between -180 and 180, in decimal degrees.", MessageBoxButton.OK);
                return;
            }

            using (Transaction t = new Transaction(document, "Set Site Location"))
            {
                t.Start();

                SiteLocation site = document.SiteLocation;
                site.Latitude = lat * Constants.RADIAN_DEGREE;
                site.Longitude = lng * Constants.RADIAN_DEGREE;
                StorageEntity.GetStorageEntity(site).SetBool(StorageParameters.IsGeoLocated, true);

                t.Commit();
            }

            System.Windows.Window.GetWindow(this).Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Window.GetWindow(this).Close();
        }

        private static bool TryParseDegrees(string text, double limit, out double degrees)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out degrees) && Math.Abs(degrees) <= limit;
        }
    }
}
