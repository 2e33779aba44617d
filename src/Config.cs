/*
 * Holds the plugin's fixed settings: paths worked out from the running assembly and the user
 * profile, lists of way and role labels, user-facing messages, server paths and a degree-to-radian
 * factor.
 */
using System.IO;
using System.Reflection;


namespace WelraDex
{
    public class Constants
    {
        /// <summary>
        /// Recomputed on every access from the executing assembly's location, so it follows
        /// wherever the DLL was loaded from.
        /// </summary>
        public static string DEFAULT_WELRADEX_REVIT_DIR => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// Goes up one folder from the assembly directory and then into Resources\2024; that year
        /// is written into the path literally and is not taken from REVIT_VERSION.
        /// </summary>
        public static string FAMILY_TEMPLATE_FILE => $"{DEFAULT_WELRADEX_REVIT_DIR}\\..\\Resources\\2024\\GenericFamilyModel.rft";
        /// <summary>
        /// Resolved once when the type is initialized, as LocalApplicationData\Temp\PMCache;
        /// nothing here creates the folder.
        /// </summary>
        public static readonly string CACHE_DIR = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Temp", "PMCache");
        public static readonly string[] BAD_INNER_ROLES = { "main_stream", "outline" };
        /// <summary>
        /// Holds the same two strings as INNER_PART and OUTER_PART below, but as an array.
        /// </summary>
        public static readonly string[] INNER_OUTER = { "inner", "outer" };
        public static readonly string[] ROAD_TYPES = {
            "motorway",
            "trunk",
            "primary",
            "secondary",
            "tertiary",
            "unclassified",
            "road",
            "residential",
            "service",
            "motorway_link",
            "trunk_link",
            "primary_link",
            "secondary_link",
            "tertiary_link",
            "living_street",
            "track"
        };
        public static readonly string[] PATH_TYPES = {
            "pedestrian",
            "footway",
            "bridleway",
            "path",
            "cycleway"
        };

        // update the version in the .addin too!
        public const string VERSION = "1.2.6";
        /// <summary>
        /// Unlike its neighbours this is a mutable static string rather than a const, so any code
        /// can reassign it at runtime.
        /// </summary>
        public static string DEFAULT_ROW_HEIGHT = "30";
        public const string PLUGIN_NAME = "WelraDex";
        public const string PRODUCT_NAME = "WelraDex Revit";

        public const string REVIT_VERSION = "2024";

        public const string F1HELP = "https://support.tellerastudios.com/hc/en-us/categories/360001306054-WelraDex";
        public const string UNAUTHORIZED_MESSAGE = "Unauthorized. Please contact customer support.";

        public const string COST_REQUEST_FAIL_MESSAGE = "Unable to get credit cost. Please try again later or contact customer support.";
        public const string SERVICE_UNAVAILABLE_MESSAGE = "Sorry, this import type or source is not currently available. Please ensure you are using the latest WelraDex version.";

        public const string PROXY_SERVER = "tellerastudios.com";
        public const string STG_OR_LIVE = "pm";
        public const string LIC_STG_OR_LIVE = "lic2";
        public const string API_PATH = "/api/v3";

        /// <summary>
        /// These four are relative paths with no scheme or host; for example DATA_ORDER_URL becomes
        /// "pm/api/v3/order". DATA_ATTRIBUTES_URL below is absolute instead.
        /// </summary>
        public const string DATA_ORDER_URL = STG_OR_LIVE + API_PATH + "/order";
        public const string COVERAGE_URL = STG_OR_LIVE + API_PATH + "/coverage";
        public const string STATIC_MAP_URL = STG_OR_LIVE + API_PATH + "/staticmap";
        public const string FEATURES_URL = STG_OR_LIVE + API_PATH + "/feature";
        public const string DATA_ATTRIBUTES_URL = "https://tellerastudios.com/pm/api/v3/data";
        public const string PORTAL_SUBDOMAIN = "welradex";
        public const string USER_PORTAL = "https://welradex.tellerastudios.com/";
        public const string CONFIRM_URL = $"https://tellerastudios.com/pm/api/v3/confirm_dlg.php";

        public const string REMOTE_DIST = "https://tellerastudios.com/dist/";
        public const string REMOTE_LIC = "https://tellerastudios.com/lic2/";

        #region Math constants
        /// <summary>
        /// Radians per degree (pi / 180); multiplying degrees by it converts them, e.g. 90 *
        /// RADIAN_DEGREE is about 1.5708.
        /// </summary>
        public const double RADIAN_DEGREE = 0.017453292519943295;
        #endregion

        #region Element constants
        /// <summary>
        /// Element type and role strings; INNER_PART and OUTER_PART repeat the values held in
        /// INNER_OUTER.
        /// </summary>
        public const string WAY = "way";
        public const string RELATION = "relation";
        public const string OUTLINE = "outline";
        public const string INNER_PART = "inner";
        public const string OUTER_PART = "outer";
        #endregion
    }
}
