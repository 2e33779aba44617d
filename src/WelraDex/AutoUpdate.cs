using System;
using System.Net.Http;

namespace WelraDex
{
    /// <summary>
    /// Checks whether a newer WelraDex version is published.
    /// </summary>
    public static class AutoUpdate
    {
        /// <summary>
        /// The file on the update server that holds the latest published version, e.g. "1.2.7".
        /// </summary>
        internal const string VERSION_URL = Constants.REMOTE_DIST + "welradex-revit-" + Constants.REVIT_VERSION + "-version.txt";

        /// <summary>
        /// The page the newer version is downloaded from.
        /// </summary>
        internal const string DOWNLOAD_URL = Constants.REMOTE_DIST;

        /// <summary>
        /// Whether the version published on the update server is newer than this one (Constants.VERSION).
        /// False when offline or when the check fails in any way.
        /// </summary>
        public static bool AutoCheckForUpdate()
        {
            try
            {
                HttpResponseMessage response = GF.DataResponse(VERSION_URL);
                if (!response.IsSuccessStatusCode) return false;

                string published = response.Content.ReadAsStringAsync().Result.Trim();
                return new Version(published) > new Version(Constants.VERSION);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
