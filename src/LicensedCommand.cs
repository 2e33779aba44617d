/*
 * Wraps every import command in a shared gate and error handler. Execute checks the license state,
 * then looks for updates, then requires the document's site location to be geolocated, and only
 * then calls the derived class's OnExecute. Each failing check shows a window and returns without
 * running the command. Exceptions from OnExecute are mapped to Revit results, with a separate path
 * that offers to delete a corrupt user configuration file.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Diagnostics;
using System.Configuration;
using System.Windows;
using System.IO;
using Autodesk.Revit.Exceptions;

namespace WelraDex
{
    public abstract class LicensedCommand : IExternalCommand
    {
        protected abstract Result OnExecute(ExternalCommandData cmd, ref string message, ElementSet elements);

        public Result Execute(ExternalCommandData cmd, ref string message, ElementSet elements)
        {
            State licenseState = License.Instance.GetState();
            // Both expired states fall through to the import like a valid or trial license; only
            // the error state or an unlisted state stops here, with Failed.
            switch (licenseState)
            {
                case State.LICENSED:
                case State.TRIAL:
                case State.TRIAL_EXPIRED:
                case State.LICENSE_EXPIRED:
                    break;
                case State.LICENSE_ERROR:
                    // On a license error the stored license file is removed before the activation
                    // window opens.
                    License.Instance.RemoveLicenseFile();
                    License.Instance.ShowActivationWindow();
                    return Result.Failed;
                default:
                    PMMessages.ShowErrorMessage("Please activate a WelraDex license to start importing.", MessageBoxButton.OK);
                    License.Instance.ShowActivationWindow();
                    return Result.Failed;
            }

            // When an update is found, the update window is shown and the command ends as
            // Succeeded without importing.
            bool updatesAvailable = AutoUpdate.AutoCheckForUpdate();
            if (updatesAvailable)
            {
                CheckUpdate.Show(updatesAvailable);
                return Result.Succeeded;
            }

            Document document = cmd.Application.ActiveUIDocument.Document;
            StorageEntity storageEntity = StorageEntity.GetStorageEntity(document.SiteLocation);
            // The flag is read from storage attached to the document's SiteLocation; without it
            // the place picker opens and nothing is imported.
            if (!storageEntity.GetBool("IsGeoLocation"))
            {
                PMMessages.ShowErrorMessage("Must Geolocate before using the import functions.", MessageBoxButton.OK);
                SelectPlace.ShowSelectPlaceDialog(cmd.Application);
                return Result.Succeeded;
            }

            Result result = Result.Succeeded;
            try
            {
                // Opening the per-user configuration inside the try makes a corrupt configuration
                // file throw here, where the general handler below can find its path.
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
                result =  this.OnExecute(cmd, ref message, elements);
                try
                {
                    // Bringing the Revit window forward is best effort; a failure there is
                    // swallowed so it cannot change the result.
                    App.GetRevitWindow()?.Activate();
                }
                catch { }
            }
            catch (ImportCancelledException)
            {
                // Cancellations from this code or from Revit both return Cancelled without a
                // message.
                result = Result.Cancelled;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                result = Autodesk.Revit.UI.Result.Cancelled;
            }
            catch (ImportErrorException iee)
            {
                PMMessages.ShowErrorMessage(iee);
                result = Autodesk.Revit.UI.Result.Cancelled;
            }
            catch (WelraDexException e)
            {
                PMMessages.ShowErrorMessage(e, e.Message, MessageBoxButton.OK);
                result = Autodesk.Revit.UI.Result.Failed;
            }
            catch (InvalidLicenseException e)
            {
                Logger.Log(e, Logger.Type.DEBUG);
                License.Instance.RemoveLicenseFile();
                License.Instance.ShowActivationWindow();
                result = Autodesk.Revit.UI.Result.Failed;
            }
            catch (RenewedLicenseException)
            {
                PMMessages.ShowWarning(License.LICENSE_EXPIRED_MESSAGE, MessageBoxButton.OK);
                LicenseManager.ShowLicenseWindow();
                result = Autodesk.Revit.UI.Result.Failed;
            }
            catch (Exception e)
            {
                result = Autodesk.Revit.UI.Result.Failed;

                string configFile = GetConfigFile(e);
                if (configFile != null)
                {
                    // If the user agrees, the file is deleted; either way the method returns here,
                    // skipping the log and the stack-trace box.
                    MessageBoxResult deleteConfigFile = PMMessages.ShowErrorMessage(e, $"An error occurred while loading your configuration file. It is either corrupt or contains invalid data. \n\nClick \"Yes\" if you would like to delete the corrupt configuration file (all custom configuration settings will be lost) and recreate it with default values. You will need to restart Revit to apply those changes. \n\nOtherwise, click \"No\" to try and fix the file manually. The configuration file can be found in: {configFile}", MessageBoxButton.YesNo);
                    if (deleteConfigFile == MessageBoxResult.Yes)
                    {
                        File.Delete(configFile);
                        PMMessages.ShowSuccess($"Configuration file deleted successfully. Restart Revit to apply these changes.");
                    }
                    return result;
                }

                Logger.Log(e, Logger.Type.DEBUG);
                // Any other error is logged, and its stack trace is shown with the message as the
                // caption.
                MessageBox.Show(e.StackTrace, e.Message);                
            }
            return result;
        }

        /// <summary>
        /// Walks the exception and its inner exceptions, outermost first, and returns the first
        /// file name carried by a ConfigurationErrorsException, or null if none has one. A match
        /// with a null file name keeps searching inward.
        /// </summary>
        private string GetConfigFile(Exception ex)
        {
            if (ex.GetType().FullName.Equals("System.Configuration.ConfigurationErrorsException"))
            {
                string file = ((ConfigurationException)ex).Filename;
                if (file != null) return file;
            }
            if (ex.InnerException != null) return GetConfigFile(ex.InnerException);

            return null;
        }
    }
}
