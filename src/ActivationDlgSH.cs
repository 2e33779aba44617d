/*
 * Connects an HTML activation page shown in an embedded browser to the license system. The class
 * is exposed to COM, so its public methods can be called from outside .NET. Each method either
 * reads form values into the shared License singleton, shows an error prompt, or fills page
 * fields. Every handler except set_the_product closes the window when it finishes.
 */
using WelraDex;
using System;
using System.Linq;
using System.Windows;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Newtonsoft.Json;

namespace WelraDex
{
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class ActivationDlgSH : DialogHelper
    {
        private ActivationDLG dlg;

        public ActivationDlgSH(ActivationDLG dlg, Window window) : base(dlg, window)
        {
            this.dlg = dlg;
            // The browser field comes from the base class, and create_license reads the page
            // document through it, so it must be set here.
            this.browser = dlg.Browser;
        }

        public void create_license()
        {
            try
            {
                // Fields are written straight onto the shared singleton, so if a later read
                // throws, the earlier fields stay set and CreateLicense is not called.
                License thisLicense = License.Instance;
                var document = (mshtml.HTMLDocument)this.browser.Document;

                // Use explicit conversion for COM objects
                thisLicense.product = (string)document.getElementById("product").getAttribute("value", 0);
                thisLicense.customer = (string)document.getElementById("licensee").getAttribute("value", 0);
                thisLicense.email = (string)document.getElementById("lic_email").getAttribute("value", 0);
                thisLicense.type = (string)document.getElementById("lic_type").getAttribute("value", 0);
                thisLicense.licFor = (string)document.getElementById("lic_for").getAttribute("value", 0);
                thisLicense.expires = (string)document.getElementById("expires").getAttribute("value", 0);
                thisLicense.key = (string)document.getElementById("license_key").getAttribute("value", 0);
                // Convert.ToInt32 turns a null value into 0 and a text like "12" into 12;
                // non-numeric text throws, and the catch below handles it.
                thisLicense.numLicenses = Convert.ToInt32(document.getElementById("num_licenses").getAttribute("value", 0));
                thisLicense.numActivations = Convert.ToInt32(document.getElementById("num_activations").getAttribute("value", 0));
                thisLicense.entitledActivations = Convert.ToInt32(document.getElementById("entitled_activations").getAttribute("value", 0));
                thisLicense.hostId = (string)document.getElementById("host_id").getAttribute("value", 0);
                thisLicense.serial = (string)document.getElementById("serial").getAttribute("value", 0);
                
                thisLicense.CreateLicense();
            }
            catch (Exception ex)
            {
                // Failures are only logged at debug level, and the user sees no message.
                Logger.Log(ex, Logger.Type.DEBUG);
            }
            // This runs after success and after a caught failure alike.
            win.Close();
        }

        public void entitlement_exceeded()
        {
            PMMessages.ShowErrorMessage(License.ACTIVATIONS_EXCEEDED_MESSAGE, MessageBoxButton.OK);
            string message = "Would you like to reset your activations using the WelraDex online portal?";
            // Only Yes opens the portal, and either answer then closes the window.
            if (MessageBox.Show(message, "Open User Portal", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                System.Diagnostics.Process.Start("https://welradex.example/?product=revit");
            }
            win.Close();
        }

        public void lic_not_found()
        {
            PMMessages.ShowErrorMessage("Sorry, your license key does not appear to be valid.  Please try again and be sure to use copy / paste (CTRL+C and CTRL+V) to enter the key from your license information email.", MessageBoxButton.OK);
            win.Close();
        }

        public void set_the_product()
        {
            this.SetValue("productSU", "WelraDex Revit");
            // The host ids are serialized to JSON text so a single page field can hold them.
            this.SetValue("SU_HostID", JsonConvert.SerializeObject(License.Instance.globalHostIds));
        }
    }
}
