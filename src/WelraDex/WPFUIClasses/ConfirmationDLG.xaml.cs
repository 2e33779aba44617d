using System;
using System.Web;
using System.Windows;
using System.Windows.Controls;

namespace WelraDex
{
	/// <summary>
	/// The order confirmation page (Constants.CONFIRM_URL), scripted by ConfirmDialogSH.
	/// </summary>
	public partial class ConfirmationDLG : UserControl
	{
		/// <summary>
		/// Opens the page with what it needs to price the order: the import's type and source, the data
		/// required, the licence's serial and host, and the data service's token.
		/// </summary>
		public ConfirmationDLG(Window win, License lic, string jwt, string dataRequired, DataProvider dp, Action<string, double> callback)
		{
			InitializeComponent();
			Browser.ObjectForScripting = new ConfirmDialogSH(this, win, lic, dp, callback);
			Browser.Navigate(Constants.CONFIRM_URL +
				"?program=revit" +
				"&type=" + HttpUtility.UrlEncode(dp.importData.type.ToString()) +
				"&source=" + HttpUtility.UrlEncode(dp.importData.source.ToString()) +
				"&dataRequired=" + HttpUtility.UrlEncode(dataRequired) +
				"&serial=" + HttpUtility.UrlEncode(lic.serial) +
				"&host=" + HttpUtility.UrlEncode(lic.hostId) +
				"&token=" + HttpUtility.UrlEncode(jwt));
			win.Closed += Win_Closed;
		}

		private void Win_Closed(object sender, EventArgs e)
		{
			Browser.Dispose();
		}
	}
}
