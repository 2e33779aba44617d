using System.Windows;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace WelraDex
{
    /// <summary>
    /// The licence manager page's script helper (LicenseManagerDLG): the page calls its methods to show
    /// the licence's details and to remove, renew or register the licence, or renew the subscription.
    /// </summary>
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class LicenseManagerSH : DialogHelper
    {
        private LicenseManagerDLG dlg;

        /// <summary>
        /// The helper of the page in the dialog's browser, in its window.
        /// </summary>
        public LicenseManagerSH(LicenseManagerDLG dlg, Window window) : base(dlg, window)
        {
            this.dlg = dlg;
            this.browser = dlg.Browser;
        }

        /// <summary>
        /// Called by the page once loaded: sets its fields to the licence's details.
        /// </summary>
        public void ready()
        {
            License lic = License.Instance;
            State state = lic.GetState();

            SetValue("lic_state", state.ToString());
            SetValue("product", lic.product);
            SetValue("licensee", lic.customer);
            SetValue("lic_email", lic.email);
            SetValue("lic_type", lic.type);
            SetValue("lic_for", lic.licFor);
            SetValue("expires", lic.expires);
            SetValue("serial", lic.serial);
            SetValue("days_remaining", lic.daysRemaining.ToString());
        }

        /// <summary>
        /// Deactivates the licence on the licence server and, when it is removed, deletes the licence file.
        /// </summary>
        public void remove_license()
        {
            License.Instance.RemoveLicense(() =>
            {
                License.Instance.RemoveLicenseFile();
                PMMessages.ShowSuccess("Your license has been removed from this computer.");
                Reload();
            }, ShowError, Reload);
        }

        /// <summary>
        /// Renews an expired licence from the licence server.
        /// </summary>
        public void renew_license()
        {
            License.Instance.RenewLicense(() =>
            {
                PMMessages.ShowSuccess("Your license has been renewed.");
                Reload();
            }, ShowError, Reload);
        }

        /// <summary>
        /// Opens the subscription renewal in the web browser.
        /// </summary>
        public void renew_subscription()
        {
            License.Instance.RenewSubscription();
        }

        /// <summary>
        /// Opens the activation window; the page shows the new licence once it is activated.
        /// </summary>
        public void register()
        {
            License.Instance.Register(Reload);
        }

        private void ShowError(string message)
        {
            PMMessages.ShowErrorMessage(message, MessageBoxButton.OK);
        }

        // Reloads the page, which calls ready() again with the licence as it is now.
        private void Reload()
        {
            browser.Refresh();
        }
    }
}
