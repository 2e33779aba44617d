/*
 * Revit external command that opens the license manager dialog as a modal window. Execute turns
 * any exception into a Failed result and passes its text back through message.
 */
using System;
using System.Windows;
using System.Web.Script.Serialization;
using System.Security.Principal;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

namespace WelraDex
{
    [Transaction(TransactionMode.Manual)]
    public class LicenseManager :  IExternalCommand
    {
       
        public static void ShowLicenseWindow()
        {
            Window w = GF.GetWindow(null);
            w.Title = "License Manager: WelraDex";
            LicenseManagerDLG dlg = new LicenseManagerDLG(w);
            w.Content = dlg;

            // Blocks until the window closes, so Execute reports success only after the dialog is
            // dismissed.
            w.ShowDialog();
        }

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            try
            {
                ShowLicenseWindow();
                return Result.Succeeded;
            }
            catch (Exception e)
            {
                // Revit shows this text to the user when the command returns Failed.
                message = e.Message;
                return Result.Failed;
            }
        }
    }
}
