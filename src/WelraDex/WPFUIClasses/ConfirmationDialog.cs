using System;
using System.Windows;

namespace WelraDex
{
	/// <summary>
	/// The order confirmation dialog (DataProvider.CreateRequest).
	/// </summary>
	public static class ConfirmationDialog
	{
		/// <summary>
		/// Shows the order confirmation page for the data required as a dialog. When the order is
		/// confirmed and its token verifies, ConfirmDialogSH calls back with the token and the data bought.
		/// </summary>
		/// <returns>True when the dialog was shown.</returns>
		public static bool Show(License lic, string jwt, string dataRequired, DataProvider dp, Action<string, double> callback)
		{
			Window win = GF.GetWindow();
			win.Title = "WelraDex: Confirm Order";
			win.Content = new ConfirmationDLG(win, lic, jwt, dataRequired, dp, callback);
			win.ShowDialog();

			return true;
		}
	}
}
