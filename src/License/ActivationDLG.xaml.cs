/*
 * Hosts a browser showing the activation page, gives its scripts an object that holds this control
 * and its window, and disposes the browser when that window closes.
 */
using Autodesk.Revit.UI;
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelraDex
{
    public partial class ActivationDLG : UserControl
    {
        public ActivationDLG(Window win)
        {
            InitializeComponent();
            Browser.ObjectForScripting = new ActivationDlgSH(this, win);
            Browser.Navigate("https://licensing.example/lic2/activate.php?program=" + "revit");
            win.Closed += Win_Closed;
        }

        private void Win_Closed(object sender, EventArgs e)
        {
            Browser.Dispose();
        }
    }
}
