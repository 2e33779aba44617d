/*
 * Keeps one shared license object that reads, checks, writes, renews and removes a local license
 * file bound to this machine. Host IDs come from hashing each accepted network adapter address
 * together with a key and the processor ID. A license passes only when its host ID is 32
 * characters long, is among those IDs, equals the entry in a JSON plist file, and its signature
 * matches one recomputed from its fields and an adapter address. GetState reads the file and
 * classifies it. CreateLicense and RenewLicense write a new file from the loaded fields, and
 * RemoveLicense calls the deactivation endpoint. Most file and network failures are logged and
 * swallowed, and writes and deletions end in Refresh, which replaces the shared instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using System.Windows.Controls;
using System.Management;
using System.Diagnostics;
using System.Net.Http;
using System.Net;
using System.Linq;

namespace WelraDex
{
    /// <summary>
    /// Only the Instance property creates objects, because the constructor is private; Refresh
    /// swaps in a new one, so callers should read Instance again rather than keep an old reference.
    /// </summary>
    public class License
    {
        #region Properties
        public string customer; //Business Name
        public string email; //Customer email address
        public string type; // License type (i.e. Node Locked)
        public string licFor;// License for (i.e. Perpetual, Trial, Monthly, Quarterly, Yearly)
        public string expires; // Expires date ('permanent' for non-expiring license, or format YYYY-MM-DD)
        public string product; //Product Name
        public string key; // Customer required key
        /// <summary>
        /// numLicenses, numActivations and entitledActivations are filled only by LoadJsonLicense
        /// from a server reply; they are never written to or read from the license file.
        /// </summary>
        public int numLicenses;
        public int numActivations; // Current number of activations
        public int entitledActivations;
        public string hostId; //Hash code of the unique MAC address
        public string serial; //This licese serial number
        public string sig;//Verification signature
        public string licensor;
        /// <summary>
        /// Set by GetState; a permanent license gets a fixed 10, and an unparseable expiry date
        /// gets -1.
        /// </summary>
        public int daysRemaining;
        /// <summary>
        /// Refresh copies these handlers onto the replacement instance, so subscribers keep
        /// receiving events across refreshes.
        /// </summary>
        public event EventHandler OnRefresh;

        #endregion

        #region Private  
        /// <summary>
        /// Mixed into every host ID, and MAGIC_NUMBER into every signature; changing either value
        /// makes all existing license files and plist entries fail validation.
        /// </summary>
        private const string HOST_KEY = "HOST_KEY_PLACEHOLDER";
        private const string MAGIC_NUMBER = "MAGIC_NUMBER_PLACEHOLDER";
        private const string ONLINE_VALIDATION_URL = "https://tellerastudios.com/lic2/validate.php";
        private const string DEACTIVATE_URL = "https://tellerastudios.com/lic2/deactivate.php";
        private const string RENEW_URL = "https://tellerastudios.com/lic2/renew.php";

        /// <summary>
        /// Static, so it survives Refresh replacing the instance: the expiry popup appears at most
        /// once per process.
        /// </summary>
        private static bool expMsgShown = false;//SECTION: Singleton Pattern Implementation (to avoid more than one license className)
        private static License _Instance = null;
        /// <summary>
        /// The license file has four lines: a header, the semicolon-separated data line, the serial
        /// and the signature.
        /// </summary>
        private readonly string FILE = @"C:\ProgramData\WelraDex Revit\WelraDexRevit.lic";
        /// <summary>
        /// A JSON string dictionary that may hold other keys; this class reads and writes only its
        /// own key and rewrites the rest unchanged.
        /// </summary>
        private readonly string PLIST_FILE = @"C:\ProgramData\LORREVEX\active.plist";
        private readonly string COMPANY = "TelleRa Studios Inc.";

        /// <summary>
        /// Parallel to globalHostIds: the host ID at index i is built from the address at index i.
        /// CreateLicenseFile relies on this to find the address for a host ID.
        /// </summary>
        private List<string> globalMacAddressArray = new List<string>();
        public List<string> globalHostIds = new List<string>();

        private static DateTime LastSuccessCheck = DateTime.Now.AddMinutes(-minOnlineDelay);
        private static readonly int minOnlineDelay = 10;

        /// <summary>
        /// Set by Register, run once after CreateLicense succeeds validation, then cleared.
        /// </summary>
        private Action callback = null;
        #endregion

        #region Public Static
        public static License Instance
        {
            get
            {
                if (_Instance == null)
                    _Instance = new License();
                return _Instance;
            }
        }

        // Local License check before activating. It throws an error if it is not a valid license.
        public License LocalLicenseCheck()
        {
            // Trial and expired licenses are still returned for use; an expired paid license also
            // shows a one-time warning. Any other state, such as NOT_LICENSED or LICENSE_ERROR,
            // throws.
            State state = GetState();
            switch (state)
            {
                case State.LICENSED:
                case State.TRIAL:
                case State.TRIAL_EXPIRED:
                    return this;
                case State.LICENSE_EXPIRED:
                    ShowLicenseExpiredMessage();
                    return this;
                default:
                    throw new InvalidLicenseException();
            }
        }

        private void ShowLicenseExpiredMessage()
        {
            // This makes sure we don't keep opening the popup.
            if (!expMsgShown)
            {
                PMMessages.ShowErrorMessage(LICENSE_EXPIRED_MESSAGE);
                expMsgShown = true;
            }
        }


        public static readonly string SERVER_ERROR_MESSAGE = "Unable to validate license. Please try again later or contact customer support for plugin: WelraDex";
        public static readonly string ACTIVATIONS_EXCEEDED_MESSAGE = "You have exceeded the allowable number of activations for this license. Please remove a previously activated license from another computer and then try again.";
        private static readonly string LOG_FILES = "C:\\ProgramData\\WelraDex Revit\\Logs";
        /// <summary>
        /// Built once with the log folder path embedded, so the dialog tells the user where the log
        /// files are.
        /// </summary>
        public static readonly string VALIDATION_MESSAGE = $"There was an issue validating your license. Please try reactivating. If the issue continues, contact support and send your log files: {LOG_FILES}";
        public static readonly string LICENSE_FOUND_MESSAGE = "License found. Thank you for purchasing!";
        public static readonly string TRIAL_FOUND_MESSAGE = "WelraDex Pay-As-You-Go license found!";

        public static readonly string ONLINE_LICENSE_CHECK_FAILED = "There was a problem validating your plugin license. Please re-activate your license for: WelraDex";
        public static readonly string OFFLINE_REMOVE_LIC_MESSAGE = "You must be connected to the internet to remove your license.";
        public static readonly string OFFLINE_RENEW_LIC_MESSAGE = "You must be connected to the internet to renew your license.";
        public static readonly string TRIAL_EXPIRED_MESSAGE = "Your trial has expired for plugin: WelraDex";
        public static readonly string LICENSE_EXPIRED_MESSAGE = "Your license has expired. You can keep using WelraDex but the imports will cost more credits.";


        public static readonly string TRIAL_ABUSE_MESSAGE = "Sorry, you have exceeded the allowable number of trial activations. Please purchase a license to keep using this product.";
        #endregion

        #region Constructors

        /// <summary>
        /// To prevent being initialized
        /// </summary>
        private License()
        {
            // Order matters: SetHostIds returns early when no adapter addresses were collected,
            // which leaves globalHostIds empty so every host ID check fails.
            SetMacAddressArray();
            SetHostIds();
            product = "WelraDex";
            customer = "Unregistered User";
            daysRemaining = 0;
        }

        /// <summary>
        /// Works on fields already loaded into this instance and checks only the host ID. A trial
        /// is accepted only when it never expires; a dated trial shows the abuse message and writes
        /// nothing.
        /// </summary>
        public void CreateLicense()
        {
            bool valid = ValidateLicense();
            if (valid)
            {
                if (licFor == "Trial")
                {
                    if (expires == "permanent")
                    {
                        PMMessages.ShowSuccess(TRIAL_FOUND_MESSAGE);
                    }
                    else
                    {
                        PMMessages.ShowErrorMessage(TRIAL_ABUSE_MESSAGE);
                        return;
                    }
                }
                else
                {
                    PMMessages.ShowSuccess(LICENSE_FOUND_MESSAGE);
                }
                bool success = CreateLicenseFile();
                // Logs every host ID this machine produced, so a mismatch after hardware or
                // adapter changes can be traced.
                var msg = $"User is activating. Info for possible changing host id. HostIds found: {JsonConvert.SerializeObject(globalHostIds)}";
                Logger.Log(msg);
                if (!success)
                {
                    ErrorMessageAndOpenLogs();
                }

                if (callback != null)
                    callback();
                callback = null;
            }
        }

        /// <summary>
        /// Returns NOT_LICENSED when the file is missing or read-only, and LICENSE_ERROR when the
        /// host ID or signature checks fail. Otherwise the expiry decides. For example, a paid
        /// license ending two days from today gives 2 and LICENSED, one that ended yesterday gives
        /// -1 and LICENSE_EXPIRED, and a trial at 0 days is TRIAL_EXPIRED.
        /// </summary>
        public State GetState()
        {
            State status = State.NOT_LICENSED;
            bool read = ReadLicenseFile();
            if (read)
            {
                // The true argument skips the server, so GetState works offline; showMessage keeps
                // its default, so a failed check still opens the validation dialog.
                if (HasValidLicense(true))
                {
                    licensor = COMPANY;
                    daysRemaining = GetDaysRemaining();
                    if (licFor == "Trial")
                    {
                        status = daysRemaining > 0 ? State.TRIAL : State.TRIAL_EXPIRED;
                    }
                    else
                    {
                        if (expires == "permanent" || daysRemaining > 0)
                        {
                            status = State.LICENSED;
                        }
                        else if (daysRemaining <= 0)
                        {
                            status = State.LICENSE_EXPIRED;
                        }
                        else
                        {
                            status = State.LICENSE_ERROR;
                        }
                    }
                }
                else
                {
                    status = State.LICENSE_ERROR;
                }
            }
            return status;
        }

        /// <summary>
        /// Captures the current handlers, builds a fresh instance that enumerates adapters again,
        /// reattaches the handlers and reloads the file. The handlers are then invoked through this
        /// old instance's event, with the new instance as sender.
        /// </summary>
        public void Refresh()
        {
            EventHandler h = OnRefresh;
            _Instance = new License();
            Instance.OnRefresh += h;
            Instance.GetLicenseData();
            OnRefresh?.Invoke(Instance, new EventArgs());
            return;
        }

        /// <summary>
        /// The result of ReadLicenseFile is ignored; if the read fails, the fields keep their
        /// constructor defaults.
        /// </summary>
        private License GetLicenseData()
        {
            ReadLicenseFile();
            return this;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Validity here means only the host ID check; the signature and plist are not consulted.
        /// </summary>
        private bool ValidateLicense()
        {
            bool valid = true;

            valid = ValidateHostId();

            return valid;
        }

        /// <summary>
        /// Looks up the adapter address at the same index as hostId and signs the license with it.
        /// It then writes the file, records hostId in the plist and refreshes. Any exception,
        /// including one from Refresh, is logged and returns false.
        /// </summary>
        private bool CreateLicenseFile()
        {
            try
            {
                bool containsId = globalHostIds.Contains(hostId);
                if (!containsId)
                {
                    Logger.Log("Unable to find mathcing hostId");
                    return false;
                }
                string mac = globalMacAddressArray[globalHostIds.IndexOf(hostId)];
                if (!ValidMacAddress(mac))
                {
                    Logger.Log($"Mac address found to be invalid: {mac}");
                    return false;
                }
                // The field order must match ParseDataLine: product, customer, email, type,
                // licFor, expires, hostId. A semicolon inside any field would shift every field
                // after it when the file is read back.
                var lineData = product + ";" + customer + ";" + email + ";" + type + ";" + licFor + ";" + expires + ";" + hostId;
                Directory.CreateDirectory(Path.GetDirectoryName(FILE));
                string[] lines = {
                    "LICENSE",
                    lineData,
                    serial,
                    GetSig(mac)
                };
                File.WriteAllLines(FILE, lines);
                AddHostIdToPlist();
                Refresh();
            }
            catch
            {
                Logger.Log("License file could not be created.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Read-modify-write: other plist keys are kept, and this class's key is added or
        /// overwritten with the current hostId.
        /// </summary>
        private void AddHostIdToPlist()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(PLIST_FILE));
                var plist = ReadPlistFile();
                plist["WelraDex Revit"] = hostId;
                var json = JsonConvert.SerializeObject(plist);
                File.WriteAllText(PLIST_FILE, json);
            }
            catch
            {
                // Do nothing. Not sure how this would fail.
            }
        }

        /// <summary>
        /// Accepts only 12-character strings that are not one of the two listed placeholder values.
        /// For example, an adapter reporting an empty address fails the first test, and a
        /// 16-character one fails the length test.
        /// </summary>
        bool ValidMacAddress(string mac)
        {
            string valid6 = "000000000000";
            string valid16 = "0000000000E0";
            List<string> invalidMacs = new List<string>() { valid16, valid6 };

            if (mac.Length == 0)
            {
                return false;
            }
            if (mac.Length != valid16.Length)
            {
                Logger.Log($"Mac address should be length: {valid16.Length} but is {mac}");
                return false;
            }
            if (invalidMacs.Contains(mac))
            {
                Logger.Log($"Mac address: {mac} was an invalid one : {JsonConvert.SerializeObject(invalidMacs)}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs at most once per instance, since a non-empty list returns at once; adapters whose
        /// address fails ValidMacAddress are left out.
        /// </summary>
        void SetMacAddressArray()
        {
            if (globalMacAddressArray.Count > 0)
            {
                return;
            }

            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adapter in nics)
            {
                string mac = adapter.GetPhysicalAddress().ToString();
                if (ValidMacAddress(mac))
                {
                    globalMacAddressArray.Add(mac);
                }
            }
        }

        /// <summary>
        /// Queries WMI for Win32_Processor; with several processors the last ProcessorID seen wins,
        /// and with none the result is an empty string.
        /// </summary>
        private string GetCPUHash()
        {
            ManagementObjectCollection mbsList = null;

            ManagementObjectSearcher mbs = new ManagementObjectSearcher("Select * From Win32_processor");
            mbsList = mbs.Get();
            string id = "";
            foreach (ManagementObject mo in mbsList)
            {
                id = mo["ProcessorID"].ToString();
            }
            return id;
        }

        /// <summary>
        /// For example, two accepted adapters give two host IDs in the same order, each GF.MD5Hash
        /// of address + HOST_KEY + processor ID. The list is built separately and assigned at the
        /// end.
        /// </summary>
        void SetHostIds()
        {
            if (globalHostIds.Count != 0)
            {
                return;
            }

            if (globalMacAddressArray.Count <= 0)
            {
                return;
            }

            var globalHostIdset = new List<string>();
            string cpu_hash = GetCPUHash();
            foreach (string mac in globalMacAddressArray)
            {
                string temp = mac + HOST_KEY + cpu_hash;
                string hostId = GF.MD5Hash(temp);
                globalHostIdset.Add(hostId);
            }
            globalHostIds = globalHostIdset;
        }

        /// <summary>
        /// A missing or unparseable file yields an empty dictionary instead of an exception.
        /// </summary>
        private Dictionary<string, string> ReadPlistFile()
        {
            var json = new Dictionary<string, string>();
            try
            {
                var jsonString = File.ReadAllText(PLIST_FILE);
                json = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
            }
            catch
            {
                // do nothing.
            }
            return json;
        }

        /// <summary>
        /// A missing file is only logged; the read then returns an empty dictionary, so the method
        /// returns null, which never equals a loaded hostId.
        /// </summary>
        private string GetHostIdFromPlist()
        {
            string hostId = "";
            if (!File.Exists(PLIST_FILE))
            {
                Logger.Log($"Plist file: {PLIST_FILE} does not exist. Cannot get a valid plsit hostId.");
            }
            var json = ReadPlistFile();
            if (!json.ContainsKey("WelraDex Revit"))
                return null;
            hostId = json["WelraDex Revit"];
            return hostId;
        }

        /// <summary>
        /// Only shows the validation message, which names the log folder; nothing is opened.
        /// </summary>
        private void ErrorMessageAndOpenLogs()
        {
            PMMessages.ShowErrorMessage(VALIDATION_MESSAGE);
        }

        private bool ValidateHostId()
        {
            bool valid = true;

            // Host IDs are expected to be 32 characters; a wrong length is rejected before the
            // list lookup.
            if (hostId.Length != 32)
            {
                var message = $"HostId has an unexpected length: {hostId}";
                Logger.Log(message);
                valid = false;
            }
            else if (!globalHostIds.Contains(hostId))
            {
                var message = $"Host ID does not match one we generated: {hostId}";
                Logger.Log(message);
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Three gates in order: plist host ID equals the file's, host ID is valid for this
        /// machine, then signature. Each failure falls through to the final log and returns false.
        /// </summary>
        bool HasValidLicense(bool notOnline = false, bool showMessage = true)
        {
            SetMacAddressArray();
            // check that host ID in .lic file is in plist with a valid hostId. That hostId is equal 
            // to the one we can generate even if multiple computers share a mac address.
            string hostId2 = GetHostIdFromPlist();
            if (hostId2 != hostId)
            {
                var message = $"Problem with confirming host id. Found: {hostId2}, expected: {hostId}";
                Logger.Log(message);
                if (showMessage)
                {
                    ErrorMessageAndOpenLogs();
                }
            }
            else if (!ValidateHostId())
            {
                if (showMessage)
                {
                    ErrorMessageAndOpenLogs();
                }
            }
            else
            {
                // Tries every current adapter address, so a license still passes when adapter
                // order changes, as long as the signing address is still present.
                foreach (var mac in globalMacAddressArray)
                {
                    if (sig == GetSig(mac))
                    {
                        // Return success if not checking online
                        if (notOnline)
                        {
                            return true;
                        }
                        var success = LicenseValidOnlineCheck();
                        if (success)
                        {
                            return true;
                        }
                    }
                }
            }
            var message2 = $"Problem with validating license. Possible changing host id. Host_ids found: {JsonConvert.SerializeObject(globalMacAddressArray)}";
            Logger.Log(message2);
            return false;
        }

        /// <summary>
        /// An exception during the online check counts as valid, so an unreachable server does not
        /// stop a license that passed the local checks.
        /// </summary>
        private bool LicenseValidOnlineCheck()
        {
            bool success = false;
            try
            {
                success = OnlineLicenseCheck();
            }
            catch
            {
                var msg = "Error validating license online";
                Logger.Log(msg);
                return true;
            }
            return success;
        }

        /// <summary>
        /// A status of 0 (no response) and any non-OK status both count as success; only an OK
        /// reply can reject. TRIAL_EXPIRED and LICENSE_ERROR delete the local license, while
        /// LICENSE_EXPIRED and LICENSE_RENEWED only warn and open activation.
        /// </summary>
        private bool OnlineLicenseCheck()
        {
            bool success = false;
            string url = ONLINE_VALIDATION_URL + "?serial=" + serial + "&host=" + hostId;
            HttpResponseMessage response = GF.DataResponse(url);
            switch (response.StatusCode)
            {
                // no response
                case 0:
                    success = true;
                    break;
                case HttpStatusCode.OK:
                    var list = response.Content.ReadAsStringAsync().Result;
                    if (list == "TRIAL" || list == "LICENSED")
                    {
                        success = true;
                    }
                    else if (list == "TRIAL_EXPIRED")
                    {
                        InvalidateLocalLicense(TRIAL_EXPIRED_MESSAGE);
                        success = false;
                    }
                    else if (list == "LICENSE_EXPIRED")
                    {
                        OnLicenseExpired();
                        success = false;
                    }
                    else if (list == "LICENSE_RENEWED")
                    {
                        OnLicenseExpired();
                        success = false;
                    }
                    else if (list == "LICENSE_ERROR")
                    {
                        InvalidateLocalLicense(ONLINE_LICENSE_CHECK_FAILED);
                        success = false;
                    }
                    else
                    {
                        success = false;
                    }
                    break;
                default:
                    var msg = "Error validating license online (server down)";
                    Logger.Log(msg);
                    success = true;
                    break;
            }
            return success;
        }

        /// <summary>
        /// Shows the expiry warning and then the modal activation window; any exception from either
        /// is ignored.
        /// </summary>
        private void OnLicenseExpired()
        {
            try
            {
                PMMessages.ShowWarning(LICENSE_EXPIRED_MESSAGE);
                ShowActivationWindow();
            }
            catch
            {
                // pass
            }
        }

        /// <summary>
        /// Removes the plist entry first, then the file, whose removal triggers Refresh, then shows
        /// the message.
        /// </summary>
        public void InvalidateLocalLicense(string message)
        {
            try
            {
                RemoveHostIdFromPlist();
                RemoveLicenseFile();
                PMMessages.ShowErrorMessage(message);
            }
            catch
            {
                // pass
            }
        }

        /// <summary>
        /// File.Delete does not throw for a missing file, so the catch handles cases such as a
        /// locked file; Refresh runs either way.
        /// </summary>
        public void RemoveLicenseFile()
        {
            try
            {
                File.Delete(FILE);
            }
            catch
            {
                Logger.Log("The file could not be deleted (possible it was already deleted): " + FILE);
            }
            Refresh();
        }

        /// <summary>
        /// When the dictionary is empty, including when it could not be read, the file is deleted.
        /// Otherwise only this class's key is removed, so a plist holding just that key is
        /// rewritten as "{}" rather than deleted.
        /// </summary>
        private void RemoveHostIdFromPlist()
        {
            try
            {
                if (File.Exists(PLIST_FILE))
                {
                    var plist = ReadPlistFile();
                    if (plist.Count == 0)
                    {
                        File.Delete(PLIST_FILE);
                    }
                    else
                    {
                        plist.Remove("WelraDex Revit");
                        File.WriteAllText(PLIST_FILE, JsonConvert.SerializeObject(plist));
                    }
                }
            }
            catch
            {
                Logger.Log("Problem when removing: WelraDex Revit entry from plist");
            }
        }

        /// <summary>
        /// Fields are joined with no separator in a fixed order; changing any field, or signing
        /// with a different adapter address, yields a different signature.
        /// </summary>
        private string GetSig(string mac)
        {
            string temp = product + serial + customer + email + type + licFor + expires + hostId + mac + MAGIC_NUMBER;
            string sig = GF.MD5Hash(temp);
            return sig;
        }

        /// <summary>
        /// Expects expires as year-month-day. Both dates are at midnight, so the difference is
        /// whole days; an end date three days ahead gives 3, and today gives 0, which callers treat
        /// as expired. Any parse error returns -1.
        /// </summary>
        private int GetDaysRemaining()
        {
            try
            {
                if (expires == "permanent")
                {
                    return 10;
                }

                DateTime date = DateTime.Today;

                string[] endDate = expires.Split('-');
                DateTime endDateF = new DateTime(Convert.ToInt32(endDate[0]), Convert.ToInt32(endDate[1]), Convert.ToInt32(endDate[2]));

                TimeSpan difference = endDateF - date;
                return ((int)Math.Ceiling(difference.TotalDays));
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// Proceeds only from LICENSE_EXPIRED; any other state reports "Unknown Error". An OK reply
        /// that is not one of the three status words is treated as license JSON, which replaces the
        /// fields, is checked and then written to the file.
        /// </summary>
        public void RenewLicense(Action onValid, Action<string> onInvalid, Action makeSure)
        {
            State status = GetState();
            if (status != State.LICENSE_EXPIRED)
            {
                onInvalid("Unknown Error");
                return;
            }
            try
            {
                string url = $"{RENEW_URL}";
                url = $"{url}?serial={serial}&host={hostId}";
                HttpResponseMessage response = GF.DataResponse(url);
                switch (response.StatusCode)
                {
                    // no response
                    case 0:
                        PMMessages.ShowErrorMessage(OFFLINE_RENEW_LIC_MESSAGE);
                        break;
                    case HttpStatusCode.OK:
                        var list = response.Content.ReadAsStringAsync().Result;
                        // expired or found
                        switch (list)
                        {
                            case "INVALID":
                                onInvalid("Could not find matching serial");
                                makeSure?.Invoke();
                                break;
                            case "FAILED":
                                Logger.Log("Renewal failed to update license record");
                                PMMessages.ShowErrorMessage(SERVER_ERROR_MESSAGE);
                                makeSure?.Invoke();
                                break;
                            case "ENTITLEMENT_EXCEEDED":
                                PMMessages.ShowErrorMessage(ACTIVATIONS_EXCEEDED_MESSAGE);
                                makeSure?.Invoke();
                                break;
                            default:
                                // Missing JSON keys throw here and end in the outer catch, which
                                // shows the reactivate message.
                                LoadJsonLicense(list);
                                if (ValidateLicense())
                                {
                                    bool success = CreateLicenseFile();
                                    Logger.Log($"User is renewing license. Info for possible changing host ids: {JsonConvert.SerializeObject(globalHostIds)}");
                                    if (success)
                                    {
                                        onValid();
                                    }
                                    else
                                    {
                                        ErrorMessageAndOpenLogs();
                                    }
                                }
                                break;
                        }
                        break;
                    default:
                        PMMessages.ShowErrorMessage(SERVER_ERROR_MESSAGE);
                        makeSure?.Invoke();
                        break;
                }
            }
            catch
            {
                Logger.Log("Something went wrong renewing the license.");
                PMMessages.ShowErrorMessage("There was an issue automatically updating your license. Please remove your expired license and reactivate.");
            }
        }

        /// <summary>
        /// Opens the validation URL with renew=1 through the shell, which normally means the
        /// default browser; nothing happens if the license file cannot be read.
        /// </summary>
        public void RenewSubscription()
        {
            var success = ReadLicenseFile();
            if (!success)
            {
                return;
            }
            string url = $"{ONLINE_VALIDATION_URL}";
            url = $"{url}?serial={serial}&host={hostId}&renew=1";
            Process.Start(url);
        }

        /// <summary>
        /// Only LICENSED and TRIAL contact the server; any other state calls onValid straight away.
        /// The plist entry is removed before the request and restored on no response or a non-OK
        /// status. After an OK reply it stays removed whatever the body says.
        /// </summary>
        public void RemoveLicense(Action onValid, Action<string> onInvalid, Action makeSure)
        {
            State status = GetState();
            if (status == State.LICENSED || status == State.TRIAL)
            {
                // remove the private key before contacting the server just in case.
                try
                {
                    RemoveHostIdFromPlist();
                    string url = $"{DEACTIVATE_URL}";
                    url = $"{url}?serial={serial}&host={hostId}";
                    HttpResponseMessage response = GF.DataResponse(url);
                    switch (response.StatusCode)
                    {
                        // Failed to remove license when server's down.
                        case 0:
                            AddHostIdToPlist();
                            PMMessages.ShowErrorMessage(OFFLINE_REMOVE_LIC_MESSAGE);
                            makeSure?.Invoke();
                            break;
                        case HttpStatusCode.OK:
                            var list = response.Content.ReadAsStringAsync().Result;
                            switch (list)
                            {
                                case "VALID":
                                    onValid();
                                    break;
                                case "INVALID":
                                    onInvalid("Could not find matching activation");
                                    break;
                                case "FAILED":
                                    onInvalid("Failed to update license record");
                                    break;
                                default:
                                    break;
                            }
                            // Runs after any OK reply, including unrecognized bodies that fire no
                            // callback.
                            ResetOnlineCheck();
                            break;
                        default:
                            AddHostIdToPlist();
                            PMMessages.ShowErrorMessage(SERVER_ERROR_MESSAGE);
                            makeSure?.Invoke();
                            break;
                    }
                }
                catch
                {
                    Logger.Log("Something went wrong when trying to remove the license!");
                }
            }
            else
            {
                onValid();
            }
        }

        /// <summary>Avoid online checks right after remove license.</summary>
        private void ResetOnlineCheck()
        {
            LastSuccessCheck = DateTime.Now.AddMinutes(-minOnlineDelay);
        }

        /// <summary>
        /// Expects every listed key to be present and throws otherwise. The server's "licensee"
        /// maps to customer; sig is not read here, because CreateLicenseFile computes it.
        /// </summary>
        void LoadJsonLicense(string json)
        {
            Dictionary<string, string> jlicense = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            product = jlicense["product"];
            customer = jlicense["licensee"];
            email = jlicense["email"];
            type = jlicense["lic_type"];
            licFor = jlicense["lic_for"];
            expires = jlicense["expires"];
            numLicenses = Convert.ToInt32(jlicense["num_licenses"]);
            numActivations = Convert.ToInt32(jlicense["num_activations"]);
            entitledActivations = Convert.ToInt32(jlicense["entitled_activations"]);
            hostId = jlicense["host_id"];
            serial = jlicense["serial"];
        }

        /// <summary>
        /// For example, "p;c;e;t;f;x;h" sets the six fields in order and leaves "h" as hostId. With
        /// fewer separators the later fields keep their old values; extra segments before the last
        /// are dropped.
        /// </summary>
        void ParseDataLine(string line)
        {
            string delimiter = ";";

            int index = 0;
            int i = 0;

            while ((index = line.IndexOf(delimiter)) != -1)
            {
                string part = line.Substring(0, index);
                switch (i)
                {
                    case 0:
                        product = part;
                        break;
                    case 1:
                        customer = part;
                        break;
                    case 2:
                        email = part;
                        break;
                    case 3:
                        type = part;
                        break;
                    case 4:
                        licFor = part;
                        break;
                    case 5:
                        expires = part;
                        break;
                    default:
                        break;
                }

                line = line.Remove(0, index + delimiter.Length);
                i++;
            }

            hostId = line;
        }
        #endregion

        public bool ReadLicenseFile()
        {
            bool success = false;
            if (File.Exists(FILE) && FileModifiable(FILE))
            {
                var lines = File.ReadAllLines(FILE);
                var i = 0;
                foreach (var line in lines)
                {
                    switch (i)
                    {
                        case 0:
                            break;
                        case 1:
                            ParseDataLine(line);
                            break;
                        case 2:
                            serial = line;
                            break;
                        case 3:
                            sig = line;
                            break;
                        default:
                            break;
                    }
                    i++;
                }
                success = true;
            }
            else
            {
                Logger.Log("License file does not exist or has been modified.");
            }

            return success;
        }

        /// <summary>
        /// Returns true whenever the file is not marked read-only; it checks nothing else about the
        /// file.
        /// </summary>
        public bool FileModifiable(string filePath)
        {
            FileInfo fInfo = new FileInfo(filePath);
            return (!fInfo.IsReadOnly);
        }

        /// <summary>
        /// Stores the callback for CreateLicense and opens the modal activation window; any
        /// exception is reported as a missing internet connection.
        /// </summary>
        public void Register(Action callback)
        {
            try
            {
                this.callback = callback;

                ShowActivationWindow();
            }
            catch(Exception e)
            {
                Logger.Log("Register Failed user might be offline.." + e.Message);
                PMMessages.ShowErrorMessage("No internet connection can be found.  You must be connected to the internet to activate your license.");
            }
        }

        public void ShowActivationWindow()
        {
            // ShowDialog blocks until the activation window closes, so callers resume only after
            // the user is done.
            Window activateWin = GF.GetWindow(null);
            activateWin.Title = "WelraDex: Activation Window";
            ActivationDLG activationDLG = new ActivationDLG(activateWin);
            activateWin.Content = activationDLG;
            activateWin.ShowDialog();
        }
    }
}
