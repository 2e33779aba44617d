/*
 * Hosts the terrain web page in a browser control inside a window and exposes a helper object to
 * the page's script. Closing the window either hides it or disposes the browser, depending on the
 * helper's hide flag.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;

namespace WelraDex
{
    /// <summary>
    /// Interaction logic for RemoteJS.xaml
    /// </summary>
    public partial class RemoteJS : UserControl
    {
        System.Windows.Window win;
        RemoteJSScriptingHelper scriptingHelper;

        public RemoteJS(Document doc, System.Windows.Window win, UIApplication uiApp, List<double[]> latlongPoints, List<XYZ> gridPoints, CesiumTerrain terrain)
        {
            InitializeComponent();
            this.win = win;
            scriptingHelper = new RemoteJSScriptingHelper(this, doc, win, gridPoints, latlongPoints, terrain);
            Browser.ObjectForScripting = scriptingHelper;
            Browser.Navigate("https://terrain.example/revit/html/terrain.html?program=revit");
            win.Closing += WindowClosing;
        }

        private void WindowClosing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the window and browser alive for later reuse. Only a real
            // close disposes the browser.
            if (scriptingHelper.hide)
            {
                win.Hide();
                e.Cancel = true;
            }
            else
                Browser.Dispose();
        }
    }
}
