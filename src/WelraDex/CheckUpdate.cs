using System.Windows;

namespace WelraDex
{
    /// <summary>
    /// Tells the user whether a newer WelraDex version is available, and offers its download page.
    /// </summary>
    public static class CheckUpdate
    {
        /// <summary>
        /// Shows the result of the update check.
        /// </summary>
        /// <param name="updatesAvailable">Whether a newer version is published (AutoUpdate.AutoCheckForUpdate).</param>
        public static void Show(bool updatesAvailable)
        {
            if (!updatesAvailable)
            {
                PMMessages.ShowInfo($"You are using the latest version of {Constants.PLUGIN_NAME} ({Constants.VERSION}).", MessageBoxButton.OK);
                return;
            }

            MessageBoxResult result = PMMessages.ShowInfo($"A newer version of {Constants.PLUGIN_NAME} is available. Please update before importing (installed: {Constants.VERSION})." +
                "\n\nWould you like to open the download page?", MessageBoxButton.YesNo);
            if (result == MessageBoxResult.Yes)
            {
                GF.OpenURL(AutoUpdate.DOWNLOAD_URL);
            }
        }
    }
}
