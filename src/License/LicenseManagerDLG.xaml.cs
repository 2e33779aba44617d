/*
 * Hosts a browser that loads the license information page, gives its scripts an object bound to
 * this control and its window, and disposes the browser when the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using JWT;
using JWT.Algorithms;
using JWT.Serializers;
using Newtonsoft.Json;

namespace WelraDex
{
    public partial class LicenseManagerDLG : UserControl
    {
        public License lic;
        public LicenseManagerDLG(Window win)
        {
            InitializeComponent();
            Browser.ObjectForScripting = new LicenseManagerSH(this, win);
            Browser.Navigate("https://licensing.example/revit/html/lic_info.html?program=" + "revit");
            win.Closed += Win_Closed;
        }

        private void Win_Closed(object sender, EventArgs e)
        {
            Browser.Dispose();
        }
    }
}
