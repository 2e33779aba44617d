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
        RemoteJSScriptingHelper remoteJS;

        public RemoteJS(Document doc, System.Windows.Window win, UIApplication uiApp, List<double[]> latlongPoints, List<XYZ> gridPoints, CesiumTerrain baseClass)
        {
            InitializeComponent();
            this.win = win;
            remoteJS = new RemoteJSScriptingHelper(this, doc, win, gridPoints, latlongPoints, baseClass);
            Browser.ObjectForScripting = remoteJS;
            Browser.Navigate("https://terrain.example/revit/html/terrain.html?program=revit");
            win.Closing += WindowClosing;
        }

        private void WindowClosing(object sender, CancelEventArgs e)
        {
            if (remoteJS.hide)
            {
                win.Hide();
                e.Cancel = true;
            }
            else
                Browser.Dispose();
        }
    }
}
