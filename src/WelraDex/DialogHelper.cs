/*
 * Dialog base that reads and writes HTML form fields: SetValue runs script through the browser,
 * and GetValue reads the value attribute through the mshtml document. The constructor stores only
 * the window and control, so a derived class must assign browser and html before using either.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace WelraDex
{
    [ComVisible(true)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class DialogHelper
    {
        protected System.Windows.Window win;
        protected WebBrowser browser;
        protected UserControl control;
        protected mshtml.HTMLDocument html;

        public DialogHelper(UserControl dlg, System.Windows.Window window)
        {
            //the current window form 
            win = window;

            //the window which serve as the property page 
            control = dlg;



        }

        protected void SetValue(string id, string value)
        {
            // Escaping stops a quote or newline from ending the script string early, so "it's" is
            // sent as it\'s.
            string js = "document.getElementById('" + EscapeJs(id) + "').value='" + EscapeJs(value) + "';";
            browser.InvokeScript("execScript", new Object[] { js, "JavaScript" });
        }

        private static string EscapeJs(string text)
        {
            // A null value becomes empty, so SetValue with null clears the field.
            if (text == null) return "";
            // Backslashes are doubled first so that those added for quotes are not doubled again.
            return text.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        protected string GetValue(string id)
        {
            // If no element has this id, getElementById yields null and this throws.
            return html.getElementById(id).getAttribute("value");
        }




    }
}
