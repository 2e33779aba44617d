/*
 * Backs a confirmation dialog hosted in a browser control. ready copies transaction details into
 * the page's hidden fields, and the public lowercase methods each handle one outcome, mostly by
 * showing a message and closing the window. confirmed closes the window, then parses the response
 * body and verifies its token through the data provider. On success, with nonzero credit,
 * transaction and license values and positive data, it passes the token and data amount to the
 * callback; other result codes show a matching message.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Web;
using System.Web.Script.Serialization;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace WelraDex
{
	/// <summary>
	/// COM visibility exposes the public methods to COM callers such as the hosted page.
	/// </summary>
	[ComVisible(true), PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
	public class ConfirmDialogSH : DialogHelper
	{

		protected ConfirmationDLG dlg;

		private string remoteDataRequired;

		private Dictionary<string, string> txnData;

		private DataProvider dataProvider;

		private Action<string, double> callback;

		public ConfirmDialogSH(ConfirmationDLG dlg, Window window, License lic, DataProvider dp, Action<string, double> callback)
			: base(dlg, window)
		{
			this.dlg = dlg;
			browser = dlg.Browser;
			this.callback = callback;
			dataProvider = dp;
			// Sent to the page as hidden fields; options comes from the provider as JSON.
			txnData = new Dictionary<string, string>
			{
				{"options",  dp.TransactionDependantJson() },
				{"computer_name",  Environment.MachineName.ToString()},
				{"pm_version", "1.2.6  (Revit)"}
			};
		}
		public void ready()
		{
			html = (mshtml.HTMLDocument)browser.Document;
			SetTxnDataHiddenFields();
			// Requires the loaded page to contain an element with id dataRequired.
			remoteDataRequired = html.getElementById("dataRequired").getAttribute("value", 0);
		}
		public void confirmed(String body)
		{
			try
			{
				// The window closes before the result is processed; errors, including an invalid
				// token, are shown in a message box instead of being propagated.
				win.Close();
								
				this.DataTransactionResult(body);
			}
			catch(Exception e)
			{
				PMMessages.ShowErrorMessage(e, "Issue confirming import. Please try again or contact support.", MessageBoxButton.OK);
			}
		}

		public void error(string statusCode)
		{
			Logger.Log("ConfirmDialog Error -- " + statusCode, Logger.Type.DEBUG);
			win.Close();
		}
		public void unauthorized()
		{
			PMMessages.ShowErrorMessage("Unauthorized. Please contact customer support.", MessageBoxButton.OK);
            win.Close();
        }
		public void bad_request()
		{
			PMMessages.ShowErrorMessage("Bad Request", MessageBoxButton.OK);
			win.Close();
		}
		public void fail()
		{
			DataTransactionFail();
			win.Close();
		}
		public void cancel()
		{
			win.Close();
		}
		public void cost_request_fail()
		{
			PMMessages.ShowErrorMessage("Unable to get credit cost. Please try again later or contact customer support.", MessageBoxButton.OK);
			win.Close();
		}
		public void client_update_required()
		{
			PMMessages.ShowErrorMessage("You must update your WelraDex version before importing this data.", MessageBoxButton.OK);
			win.Close();
		}
		public void min_data_fail(string param)
		{
			// Expects "size|type": for example, input "5|x" reports a size of 5 and a type of x;
			// with fewer than two parts the indexing throws.
			string[] paramsArray = param.Split(new char[] {'|'});
			string minDataL = paramsArray[0];
			string type = paramsArray[1];
			PMMessages.ShowErrorMessage("Sorry, to order this data a larger area must be selected. Please select a larger surface. " +
				"Minimum order size: " + minDataL + " " + type, MessageBoxButton.OK);
			win.Close();
		}

		public void no_data_available() 
		{
			PMMessages.ShowWarning("There is no data avaiable at the requested location.", MessageBoxButton.OK);
			win.Close();
		}

		public void zero_data_requested() 
		{
			PMMessages.ShowErrorMessage("An unexpected error has occurred.  No data was requested.", MessageBoxButton.OK);
			win.Close();
		}

		public void bounds_too_large(string param) {
			string message = "The selected surface is too large for this import.  Please select a smaller surface.";
            // The provider's message is appended only when it is non-empty.
            if (param != null && param != "") {
				message += "\n\nMessage from Data Provider: " + param;
            }
            PMMessages.ShowErrorMessage(message, MessageBoxButton.OK);
			win.Close();
		}
		public void service_unavailable() 
		{
			PMMessages.ShowErrorMessage("Sorry, this import type or source is not currently available. " +
				"Please ensure you are using the latest WelraDex version.", MessageBoxButton.OK);
			win.Close();
		}

		// set the transaction data into html hidden fields
		private void SetTxnDataHiddenFields()
		{
			SetValue("options", txnData["options"]);
			SetValue("computerName", txnData["computer_name"]);
			SetValue("pmVersion", txnData["pm_version"]);
		}
		private void DataTransactionResult(string body)
		{
			dynamic result = GF.JsonParse(body);
			// A body that parses to a plain boolean ends processing without any message.
			if(result.GetType().Equals(typeof(bool)))
			{
				return;
			}
			string token = result["token"];
			// A null verification result aborts with ImportErrorException, which confirmed reports
			// to the user.
			IDictionary<string, object> verifiedToken = dataProvider.VerifyToken(token);
			if(verifiedToken == null)
			{
				Logger.Log("Invalid Token", Logger.Type.DEBUG);
				throw new ImportErrorException("Invalid Token");
			}
			else
			{
				string reason = result["message"];
				if(reason == "SUCCESS")
				{
					object data = verifiedToken["data"];
					Dictionary<string, object> verifiedData;
					try
					{
						// The token's data field is itself JSON; if it fails to parse, the error
						// is logged and nothing is shown to the user.
						verifiedData = GF.JsonParse(data.ToString());
					}
					catch(Exception e)
					{
						Logger.Log(e.Message + " --- " + e.StackTrace, Logger.Type.DEBUG);
						return;
					}
					Int32 creditsUsed = Convert.ToInt32(verifiedData["credits_used"]);
					Int32 txnId = Convert.ToInt32(verifiedData["txn_id"]);
					Int32 licenseId = Convert.ToInt32(verifiedData["license_id"]);
					double data_used = Convert.ToDouble(verifiedData["data_used"]);
					// All four checks must pass: for example, credits_used 0 with every other
					// value valid still ends as a zero-credit error and the callback is not
					// called.
					if (creditsUsed != 0 && txnId != 0 && licenseId != 0 && data_used > 0)
					{
						callback.Invoke(token, data_used);
					}
					else
					{
						ZeroCreditTransaction();
					}
				}
				else if (reason == "ZERO_CREDITS_TRANSACTION")
				{
					ZeroCreditTransaction();
				}
				else if (reason == "INSUFFICIENT_CREDITS")
				{
					NotifyInsufficientCredits();
				}
				else if (reason == "MYSQL_ERROR")
				{
					NotifyErrorOccured();
				}
				else
				{
					// Any message not matched above falls through to a generic error.
					PMMessages.ShowErrorMessage("Unexpected Response", MessageBoxButton.OK);
				}

			}
		}
		private void NotifyErrorOccured()
		{
			PMMessages.ShowErrorMessage();
			
		}
		private void NotifyInsufficientCredits()
		{
			MessageBoxResult result = MessageBox.Show("Sorry, you do not have enough credits.  Would you like to purchase credits now?", 
				"Purchase Credits", MessageBoxButton.YesNo);
			// Answering Yes calls GF.OpenBuyCredits; any other answer does nothing.
			if(result == MessageBoxResult.Yes)
			{
				GF.OpenBuyCredits();
			}
		}
		private void ZeroCreditTransaction()
		{
			PMMessages.ShowErrorMessage("Error: zero credit transaction.", MessageBoxButton.OK);
		}
		private void DataTransactionFail()
		{
			PMMessages.ShowErrorMessage("WelraDex server error.  Please try again later or contact customer support.", MessageBoxButton.OK);
			win.Close();
		}
	}
}
