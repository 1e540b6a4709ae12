/*
 * Wraps a machine-license library object so an application can locate, install, check and remove
 * its license file and read what the license's encrypted server data says. Construction works out
 * the license file path, points the web-service clients at URLs read from the per-user registry
 * (falling back to application settings) and sets up the default web proxy. ActivateLicense shows
 * the activation dialog, stores machine identifiers as custom data, installs a license or demo and
 * then calls VerifyLicense. VerifyLicense decrypts the server data into serverData and derives
 * status and lastError, so most properties reflect the last verification. Pay-per-use licenses
 * also keep an encrypted registry marker that must agree with the server data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Forms;
using Desaware.MachineLicense20;
using System.Resources;
using System.Globalization;
using System.IO;
using System.Net;
using System.Management;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using Microsoft.Win32;
using CALRITRA.Utilities.Calritra.Utilities.ManageBusinessDataBaseRights;
using CALRITRA.Utilities.Calritra.Utilities.SWGetDate;
using System.Diagnostics;
using CALRITRA.Utilities.Calritra.Utilities.Desinstall;

namespace CALRITRA.Utilities
{
    public class LicensingClient
    {
        /// <summary>
        /// Outcome of the last verify, install or pay-per-use step; reset to NoError at the start
        /// of VerifyLicense and read through LastError.
        /// </summary>
        private eLicensingErrors lastError;
        /// <summary>
        /// Library object that owns the license file path, custom data, server URLs and the install
        /// and verify calls; every public member goes through it.
        /// </summary>
        private ClientLicense clientLicense;
        /// <summary>
        /// Parsed license file, reloaded by getDLSCFile; it is null when the file could not be
        /// read, which getServerData and GetExistingSystemIdentifiers both treat as "no data".
        /// </summary>
        private DLSCFile dlscFile;
        /// <summary>
        /// Lookup used by WordTranslation for French; keys are the English status and type words,
        /// matched case-sensitively.
        /// </summary>
        private static Hashtable frenchWordTranslationTable = new Hashtable
           {
               {"None","Aucun"},
               {"Temporary","Temporaire"},
               {"Evaluation","Evaluation"},
               {"Standard","Standard"},
               {"NFR","NFR"},
               {"Tmp","Tmp"},
               {"Permanent","Permanente"},
               {"PayPerUse","Paiement à l'usage"},
               {"TimeBased","Basée sur l'heure"},
               {"Expired","Expirée"},
               {"Canceled","Annulée"},
               {"Failed","Echouée"},
               {"Ok","Ok"},
               {"Pending","En cours"},
               {"Disabled","Désactivée"},
               {"Activated","Activée"}
           };
        /// <summary>
        /// Maps the settings property names to the shorter value names used both as registry value
        /// names and as keys in the Hashtable built by getLicensingServerURL.
        /// </summary>
        private static Hashtable PropertySettingNameTranslationTable = new Hashtable
            {
                {"CALRITRA_Utilities_LicensingClient_Calritra_Utilities_Activator", "Utilities_URL__Activator"},
                {"CALRITRA_Utilities_LicensingClient_Calritra_Utilities_Deactivator", "Utilities_URL__Deactivator"},
                {"CALRITRA_Utilities_LicensingClient_Calritra_Utilities_SWGetDate_SWGetDate", "Utilities_URL_SWGetDate"},
                {"CALRITRA_Utilities_LicensingClient_Calritra_Utilities_ManageBusinessDataBaseRights_ManageBusinessDataBaseRights", "Utilities_URL_ManageBusinessDataBaseRights"}
            };
        /// <summary>
        /// Fixed initialization vector shared by every encrypt and decrypt call in this class, so
        /// data written by encryptString can be read back by decryptString with the same
        /// passphrase.
        /// </summary>
        private static byte[] encryptionInitializationVector = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        /// <summary>
        /// Base name of the resource set that GetLicensingRessources opens from the entry assembly.
        /// </summary>
        private string resourceName = "";
        /// <summary>
        /// Chooses how initialize builds the license file folder; changing it after construction
        /// does not move the file, it only affects what the LicenseFilePath setter accepts.
        /// </summary>
        private eLicenseFilePathStrategy licenseFilePathStrategy = eLicenseFilePathStrategy.UserContext;
        /// <summary>
        /// Key/value pairs decrypted from the license file's server data; null until VerifyLicense
        /// succeeds, and the source for LicenseType, ActivationMode, PayPerUseStatus,
        /// PermanentUsersCount and the business database calls.
        /// </summary>
        private StringDictionary serverData;
        /// <summary>
        /// Set to Disabled at the start of VerifyLicense and raised to Evaluation or Activated only
        /// when every check passes.
        /// </summary>
        private eLicenseStatus status;
        /// <summary>
        /// Web-service client for business database rights; stays null if setup in initialize
        /// fails, and the four business database methods then throw.
        /// </summary>
        private ManageBusinessDataBaseRights mbdbr;
        /// <summary>
        /// Web-service client for the reference date; when it is null GetCurrentDate falls back to
        /// the local clock.
        /// </summary>
        private SWGetDate swgd;
        /// <summary>
        /// Deactivation service client, created fresh on each DeactivateLicense call.
        /// </summary>
        private Desinstall desinstall;

        /// <summary>
        /// Uses the per-user folder strategy.
        /// </summary>
        public LicensingClient(string resourceName, Assembly assembly)
        {
            initialize(resourceName, assembly, eLicenseFilePathStrategy.UserContext);
        }

        public LicensingClient(string resourceName, Assembly assembly, eLicenseFilePathStrategy licenseFilePathStrategy)
        {
            initialize(resourceName, assembly, licenseFilePathStrategy);
        }
        /// <summary>
        /// The steps run in order: the library object is created first because both the server URL
        /// and the path logic read from it, and the proxy is set last because it tests against the
        /// activator URL set here.
        /// </summary>
        private void initialize(string resourceName, Assembly assembly, eLicenseFilePathStrategy licenseFilePathStrategy)
        {
            clientLicense = new ClientLicense(resourceName, assembly);
            Hashtable licServersUrl = getLicensingServerURL();
            // The activator URL becomes the first license server, which the library uses for
            // installs.
            clientLicense.LicenseServers[0] = licServersUrl[PropertySettingNameTranslationTable["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_Activator"]].ToString();
            // Swget date and ManageBusinessDataBaseRights initialized
            try
            {
                // Setup errors here are swallowed, leaving mbdbr or swgd null; GetCurrentDate
                // handles a null swgd, but the business database methods do not.
                mbdbr = new ManageBusinessDataBaseRights();
                mbdbr.Url = licServersUrl[PropertySettingNameTranslationTable["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_ManageBusinessDataBaseRights_ManageBusinessDataBaseRights"]].ToString();
                swgd = new SWGetDate();
                swgd.Url = licServersUrl[PropertySettingNameTranslationTable["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_SWGetDate_SWGetDate"]].ToString();
            }
            catch
            {
                ;
            }

            // Specific initialization related to UserDataPath mode
            this.licenseFilePathStrategy = licenseFilePathStrategy;
            // An empty folder means no known strategy matched and the library's own
            // LicenseFilePath is left untouched.
            string licenseFileDir = "";
            string licenseFileName = "";
            switch (this.licenseFilePathStrategy)
            {
                case eLicenseFilePathStrategy.UserContext:
                    // This will sometimes bring a version number, and some other times not:
                    licenseFileDir = Application.LocalUserAppDataPath;
                    // When the path ends with a version number, we need to remove it
                    licenseFileDir = licenseFileDir.Substring(0, licenseFileDir.LastIndexOf(Application.ProductVersion));
                    // When the path ends with a product name, we need to remove it
                    licenseFileDir = licenseFileDir.Substring(0, licenseFileDir.LastIndexOf(Application.ProductName));
                    // When the path ends with a company name, we need to remove it
                    licenseFileDir = licenseFileDir.Substring(0, licenseFileDir.LastIndexOf(Application.CompanyName));
                    // The trailing backslash lets the file name be appended directly below.
                    licenseFileDir = licenseFileDir + Application.ProductName + "\\";
                    break;
                // Both strategies start from the machine-wide common application data folder, so
                // every user of the machine shares one license file.
                case eLicenseFilePathStrategy.ApplicationContext:
                case eLicenseFilePathStrategy.UserDefined:
                    licenseFileDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\";
                    // When Application.ProductName is not available, the product name is taken
                    // from the calling assembly's product attribute instead; if that attribute is
                    // absent the folder stays the common data root.
                    try
                    {
                        licenseFileDir = licenseFileDir + Application.ProductName + "\\";
                    }
                    catch (NullReferenceException)
                    {
                        object[] t = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), true);
                        if (t.Length > 0 && t[0] is AssemblyProductAttribute)
                        {
                            licenseFileDir = licenseFileDir + (t[0] as AssemblyProductAttribute).Product + "\\";
                        }
                    }
                    break;
            }
            // The folder is created before the path is assigned so that the library can later
            // write the file there.
            if (licenseFileDir != "")
            {
                if (!Directory.Exists(licenseFileDir))
                {
                    Directory.CreateDirectory(licenseFileDir);
                }
                // Keeps only the file name part of any path the library already had, so only the
                // folder changes; otherwise the name is the application name plus ".dlsc".
                if (clientLicense.LicenseFilePath != null)
                {
                    licenseFileName = clientLicense.LicenseFilePath.Substring(clientLicense.LicenseFilePath.LastIndexOf('\\') + 1);
                }
                else
                {
                    licenseFileName = clientLicense.ApplicationName + ".dlsc";
                }
                clientLicense.LicenseFilePath = licenseFileDir + licenseFileName;
            }

            switch (this.licenseFilePathStrategy)
            {
                // Only the per-user strategy adds an extra system identifier and registers a
                // custom match routine under the application name, so the license is bound to that
                // extra identifier as well as the library's default ones.
                case eLicenseFilePathStrategy.UserContext:
                    clientLicense.AdditionalSystemIdentifiers = new ISystemIdentifier[1] {
                        new MoreLicensingIdentifiersId()
                    };
                    SystemMatch.RegisterMatchProcess(clientLicense.ApplicationName, new ALSSystemMatch());
                    break;
                default:
                    break;
            }
            this.resourceName = resourceName;
            #region Proxy Settings

            // An empty stored proxy address leaves the default proxy as it is.
            if (licServersUrl["ProxyAddress"].ToString() != "")
            {
                // The stored proxy replaces the default when there is no default proxy, when the
                // default bypasses the activator URL (GetProxy hands back the same address), or
                // when it routes that URL through a different proxy.
                if (
                    System.Net.WebRequest.DefaultWebProxy == null
                    ||
                    System.Net.WebRequest.DefaultWebProxy.GetProxy(new Uri(clientLicense.LicenseServers[0])).OriginalString == clientLicense.LicenseServers[0]
                    ||
                    (
                        System.Net.WebRequest.DefaultWebProxy.GetProxy(new Uri(clientLicense.LicenseServers[0])).AbsoluteUri != licServersUrl["ProxyAddress"].ToString()
                    )
                    )
                {
                    System.Net.WebRequest.DefaultWebProxy = new System.Net.WebProxy(licServersUrl["ProxyAddress"].ToString());
                }
            }

            // Credentials are attached only when a user name is stored; the stored password is
            // encrypted, and an empty one is passed through as empty rather than decrypted.
            if (System.Net.WebRequest.DefaultWebProxy != null && licServersUrl["ProxyUserName"].ToString().Trim() != "")
            {
                System.Net.WebRequest.DefaultWebProxy.Credentials = new NetworkCredential(licServersUrl["ProxyUserName"].ToString(), licServersUrl["ProxyPassword"].ToString().Trim() == "" ? "" : decryptString(licServersUrl["ProxyPassword"].ToString(), "PROXY_PASSPHRASE"),licServersUrl["ProxyDomain"].ToString());
            }
            #endregion
        }

        /// <summary>
        /// Language is matched without case; for French an unknown word gives "...", and any other
        /// language returns the word unchanged, e.g. ("french","Expired") gives "Expirée" and
        /// ("english","Expired") gives "Expired".
        /// </summary>
        public static string WordTranslation(string language, string word)
        {
            string ret = "...";
            switch (language.ToUpper())
            {
                case "FRENCH":
                    ret = frenchWordTranslationTable[word] != null ? (string)frenchWordTranslationTable[word] : "...";
                    break;
                default:
                    ret = word;
                    break;
            }
            return ret;
        }
        #region Private methods
        /// <summary>
        /// Encrypts with the library's server-data cipher using the passphrase and the shared
        /// vector, then Base64-encodes the bytes so the result can be stored as a registry string.
        /// </summary>
        private string encryptString(string Message, string Passphrase)
        {
            string Results = "";
            Results = Convert.ToBase64String( clientLicense.EncryptServerData(Passphrase,encryptionInitializationVector,Message));
            return Results;
        }
        /// <summary>
        /// Reverses encryptString: the library call takes the Base64 text and returns plain text,
        /// so a value decrypted with a different passphrase will not round-trip.
        /// </summary>
        private string decryptString(string Message, string Passphrase)
        {
            string decString = "";
            decString = clientLicense.GetEncryptedServerData(Passphrase, encryptionInitializationVector, Message);
            return decString;
        }

        /// <summary>
        /// Logs the library status name, then reduces it to this class's error set: all validation
        /// failures become ProtectionError, the two demo cases keep their meaning and any other
        /// status counts as NoError.
        /// </summary>
        private void setLastError(ValidationStatus vs)
        {
            logError(Enum.GetName(typeof(ValidationStatus), vs));
            switch (vs)
            {
                case ValidationStatus.ValidationFailed:
                case ValidationStatus.ExpectingLicense:
                case ValidationStatus.ValidationIncorrect:
                case ValidationStatus.ValidationMismatch:
                case ValidationStatus.ValidationNotSupported:
                    lastError = eLicensingErrors.ProtectionError;
                    break;
                case ValidationStatus.DemoExpired:
                    lastError = eLicensingErrors.DemoExpired;
                    break;
                case ValidationStatus.DemoNoInternetDate:
                    lastError = eLicensingErrors.DemoNoInternetDate;
                    break;
                default:
                    lastError = eLicensingErrors.NoError;
                    break;
            }
        }
        /// <summary>
        /// Logs the install result name; every failing install result maps to ProtectionError and
        /// anything else to NoError.
        /// </summary>
        private void setLastError(InstallErrorResults ier)
        {
            logError(Enum.GetName(typeof(InstallErrorResults), ier));
            switch (ier)
            {
                case InstallErrorResults.InstallationNoLicense:
                case InstallErrorResults.InstallationInvalidLicense:
                case InstallErrorResults.InstallationUpgrade:
                case InstallErrorResults.InstallationDowngrade:
                case InstallErrorResults.InstallationInvalidMachine:
                case InstallErrorResults.InstallationWrongCustomData:
                case InstallErrorResults.InstallationWrongServerData:
                case InstallErrorResults.DemoErrorNoInternetTime:
                case InstallErrorResults.DemoNoInternetDateAndDemoExpired:
                    lastError = eLicensingErrors.ProtectionError;
                    break;
                default:
                    lastError = eLicensingErrors.NoError;
                    break;
            }
        }
        
        /// <summary>
        /// Used for errors that this class detects itself, so the value is stored unchanged after
        /// logging.
        /// </summary>
        private void setLastError(eLicensingErrors ier)
        {
            logError(Enum.GetName(typeof(eLicensingErrors), ier));
            lastError = ier;
        }

        /// <summary>
        /// Rereads the license file from disk on every call; a failed read clears dlscFile rather
        /// than keeping a stale copy.
        /// </summary>
        private void getDLSCFile()
        {
            dlscFile = new DLSCFile(clientLicense.LicenseFilePath);
            if (!dlscFile.SuccessfulRead)
            {
                dlscFile = null;
            }
        }
        /// <summary>
        /// Returns the identifiers recorded in the license file, or null when the file cannot be
        /// read; it also replaces the shared dlscFile.
        /// </summary>
        public SystemIdentifiers[] GetExistingSystemIdentifiers()
        {
            SystemIdentifiers[] si = null;
            getDLSCFile();
            if (dlscFile != null)
            {
                si = dlscFile.SystemID;
            }
            return si;
        }
        
        /// <summary>
        /// Hashes the ASCII bytes of the text with SHA-256 and returns Base64, so the output is
        /// always 44 characters; characters outside ASCII are encoded as '?' first and so do not
        /// change the hash.
        /// </summary>
        private string getHash256OfString(string source)
        {
            SHA256Managed sha = new SHA256Managed();
            sha.ComputeHash(Encoding.ASCII.GetBytes(source));
            byte[] hash = sha.Hash;
            sha.Clear();
            return Convert.ToBase64String(hash);

        }
        public SystemIdentifiers[] GetSystemData()
        {
            return GetSystemData(false);
        }
        /// <summary>
        /// Collects user name, machine name, every network adapter MAC address and the serial
        /// number of drive C (or of the last ready drive checked if C is not found), each
        /// optionally hashed. Lookup failures are ignored and the entry is left out.
        /// </summary>
        public SystemIdentifiers[] GetSystemData(bool hashed)
        {
            SystemIdentifiers[] si = null;
            Hashtable systemData = new Hashtable();
            int index = 0;

            // User Name
            systemData["User"] = (hashed ? getHash256OfString(WindowsIdentity.GetCurrent().Name) : WindowsIdentity.GetCurrent().Name);

            // MachineName
            systemData["MachineName"] = (hashed ? getHash256OfString(Environment.MachineName) : Environment.MachineName);

            // All NIC MAC addresses
            systemData["NICMAC"] = null;
            // WMI errors are swallowed, so a machine where the query fails simply reports no MAC
            // addresses.
            List<string> macAddresses = new List<string>();
            try
            {
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if (mo.Properties["MacAddress"] != null && mo.Properties["MacAddress"].Value != null)
                    {
                        macAddresses.Add(mo.Properties["MacAddress"].Value.ToString());
                    }
                }
            }
            catch (Exception)
            {
                ;
            }
            if (macAddresses.Count > 0)
            {
                string[] data = new string[macAddresses.Count];
                index = 0;
                foreach (string m in macAddresses)
                {
                    data[index++] = (hashed ? getHash256OfString(m) : m);
                }
                systemData["NICMAC"] = data;
            }

            // Root Volume ID assumed to be "C"
            systemData["RootVolumeID"] = null;
            // Walks ready drives, stripping ":\" to get the letter, and stops at C; if C is never
            // found, root keeps the last ready drive's letter.
            string root = "";
            foreach (DriveInfo d in DriveInfo.GetDrives())
            {
                if (d.IsReady)
                {
                    root = d.RootDirectory.ToString();
                    if (root.EndsWith(":\\"))
                    {
                        root = root.Substring(0, root.Length - 2);
                    }
                    if (root == "C")
                    {
                        break;
                    }
                }
            }
            if (root != "")
            {
                try
                {
                    // Reads the volume serial number through WMI for that drive letter; any
                    // failure leaves RootVolumeID null.
                    ManagementObject mo = new ManagementObject("win32_logicaldisk.deviceid=\"" + root + ":\"");
                    mo.Get();
                    systemData["RootVolumeID"] = (hashed ? getHash256OfString(mo["VolumeSerialNumber"].ToString()) : mo["VolumeSerialNumber"].ToString());
                    mo.Dispose();
                }
                catch (Exception)
                {
                    ;
                }
            }

            // The NICMAC key is always in the table (possibly with a null value), so Count is 4
            // and the array holds the 3 single entries plus one slot per MAC. With 2 MACs that is
            // 4+2-1 = 5 slots; with 0 MACs it is 3. If RootVolumeID is null its slot stays null,
            // which is why callers skip null elements.
            si = new SystemIdentifiers[systemData.Count + macAddresses.Count - 1];
            index = 0;
            foreach (DictionaryEntry x in systemData)
            {
                if (x.Value != null)
                {
                    // The MAC array is flattened into one identifier per address, all named
                    // NICMAC.
                    if (x.Key == "NICMAC")
                    {
                        string[] values = (string[])x.Value;
                        foreach (string v in values)
                        {
                            si[index] = new SystemIdentifiers();
                            si[index].Name = "NICMAC";
                            si[index++].Value = v;
                        }
                    }
                    else
                    {
                        si[index] = new SystemIdentifiers();
                        si[index].Name = x.Key.ToString();
                        si[index++].Value = x.Value.ToString();
                    }
                }
            }

            return si;
        }
        /// <summary>
        /// Decrypts the license file's server data with the application name as passphrase and
        /// splits it into pairs, e.g. "LicenseType=Standard;ActivationMode=TimeBased;" gives two
        /// entries. Blank pairs are skipped, a value keeps only the text between the first and
        /// second '=', and serverData stays null when there is no file or no server data.
        /// </summary>
        private void getServerData()
        {
            serverData = null;
            if (dlscFile != null)
            {
                if (dlscFile.ServerData != null)
                {
                    if (dlscFile.ServerData.Trim() != "")
                    {
                        serverData = new StringDictionary();
                        string sd = clientLicense.GetEncryptedServerData(clientLicense.ApplicationName, encryptionInitializationVector, dlscFile.ServerData);
                        string[] tmpPair;
                        string[] allPairs = sd.Split(';');
                        foreach (string p in allPairs)
                        {
                            if (p.Trim() != "")
                            {
                                tmpPair = p.Split('=');
                                serverData[tmpPair[0].Trim()] = tmpPair[1].Trim();
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Resets status, serverData and lastError first so a failed check never leaves results
        /// from an earlier call. On success it loads the server data and applies the activation
        /// mode rules; on failure it maps the library status through setLastError.
        /// </summary>
        public void VerifyLicense()
        {
            this.status = eLicenseStatus.Disabled;
            serverData = null;
            this.lastError = eLicensingErrors.NoError;
            // A missing license file stops here with NoCertificateFile and no library call.
            if (!File.Exists(clientLicense.LicenseFilePath))
            {
                setLastError(eLicensingErrors.NoCertificateFile);
                return;
            }
            if (LicenseType == eLicenseType.Evaluation)
            {
                clientLicense.DemoRequireInternet = true;
            }
            ValidationStatus vs = clientLicense.VerifyLicense(false);
            // Deferred licenses are not accepted here even when Licensed is true; only a full
            // license or a demo continues.
            if ((clientLicense.Licensed && !clientLicense.DeferredLicense) || clientLicense.DemoVersion)
            {
                getDLSCFile();
                getServerData();
                DateTime currentDate = DateTime.MinValue;
                switch (ActivationMode)
                {
                    // Time-based licenses need a reference date; MinValue means the date service
                    // failed.
                    case eLicenseActivationMode.TimeBased:
                        currentDate = GetCurrentDate();
                        if (currentDate == DateTime.MinValue)
                        {
                            setLastError(eLicensingErrors.TimeBasedNoInternetDate);
                            return;
                        }
                        DateTime expirationDate = DateTime.MinValue;
                        try
                        {
                            // Expiration is read as day/month/year, e.g. "31/12/2030"; a missing
                            // or malformed value leaves MinValue, so any valid current date is
                            // later and the subscription is reported as expired.
                            expirationDate = DateTime.ParseExact(serverData["ExpirationDate"].ToString(), "dd/MM/yyyy", CultureInfo.InvariantCulture);
                        }
                        catch { ;}
                        
                        if (currentDate > expirationDate)
                        {
                            setLastError(eLicensingErrors.ExpiredSubscription);
                            return;
                        }
                        if (clientLicense.DemoVersion)
                        {
                            status = eLicenseStatus.Evaluation;
                        }
                        else
                        {
                            status = eLicenseStatus.Activated;
                        }
                        break;
                    // Pay-per-use also needs a reference date, then checks the server-side status
                    // against the registry marker.
                    case eLicenseActivationMode.PayPerUse:
                        currentDate = GetCurrentDate();
                        if (currentDate == DateTime.MinValue)
                        {
                            setLastError(eLicensingErrors.TimeBasedNoInternetDate);
                            return;
                        }
                        // Read before the switch because the Pending case compares the server
                        // status with this decrypted registry value.
                        string regLinePayPerUse = getRegistryPayPerUseStatus();
                        switch (PayPerUseStatus)
                        {
                            case eLicensePayPerUseActivationgStatus.None:
                                // First use starts the pay-per-use period by reinstalling the
                                // license with pending custom data; status is set to Activated or
                                // Evaluation whatever payPerUseInitiate returns, while a failed
                                // install sets lastError.
                                payPerUseInitiate();
                                if (clientLicense.DemoVersion)
                                {
                                    status = eLicenseStatus.Evaluation;
                                }
                                else
                                {
                                    status = eLicenseStatus.Activated;
                                }
                                break;
                            case eLicensePayPerUseActivationgStatus.Pending:
                                // Server data saying pending must be matched by a pending registry
                                // marker on this machine; any other marker value, including "none"
                                // after a failed read, is a ProtectionError.
                                if (regLinePayPerUse != "pending")
                                {
                                    setLastError(eLicensingErrors.ProtectionError);
                                }
                                else
                                {
                                    if (clientLicense.DemoVersion)
                                    {
                                        status = eLicenseStatus.Evaluation;
                                    }
                                    else
                                    {
                                        status = eLicenseStatus.Activated;
                                    }
                                }
                                break;
                            case eLicensePayPerUseActivationgStatus.Expired:
                                setLastError(eLicensingErrors.PayPerUseExpired);
                                break;
                        }
                        break;
                    // Permanent, Tmp and None modes need no further checks.
                    default:
                        if (clientLicense.DemoVersion)
                        {
                            status = eLicenseStatus.Evaluation;
                        }
                        else
                        {
                            status = eLicenseStatus.Activated;
                        }
                        break;
                }
            }
            else
            {
                setLastError(vs);
            }
        }

        /// <summary>
        /// The registry key is named after the encrypted initiation date and the value name is
        /// "PayPerUseStatus" encrypted with the installation code; the stored value is decrypted
        /// with the same code. Without an initiation date, or when the key or value is missing
        /// (GetValue then returns null and ToString throws), the result is "none".
        /// </summary>
        private string getRegistryPayPerUseStatus()
        {
            string regLine = "none";
            RegistryKey rk = Application.UserAppDataRegistry;
            string encDateInitiated = "";
            if (clientLicense.CustomData["payperuse_initiation_date"] != null)
            {
                encDateInitiated = clientLicense.CustomData["payperuse_initiation_date"];
                string encKey = rk.Name + "\\" + encryptString(encDateInitiated, clientLicense.ApplicationName);
                string valuename = encryptString("PayPerUseStatus", CustomData["installation_code"]);
                try
                {
                    regLine = Registry.GetValue(encKey, valuename, "none").ToString();
                    regLine = decryptString(regLine, CustomData["installation_code"]);
                }
                catch (Exception)
                {
                    regLine = "none";
                }
            }
            return regLine;

        }
        /// <summary>
        /// Writes the status word encrypted with the installation code, under the same key and
        /// value names that getRegistryPayPerUseStatus reads; nothing is written until an
        /// initiation date exists in the custom data.
        /// </summary>
        private void setRegistryPayPerUseStatus(eLicensePayPerUseActivationgStatus status)
        {
            string encDateInitiated = "";
            if (clientLicense.CustomData["payperuse_initiation_date"] != null)
            {
                encDateInitiated = clientLicense.CustomData["payperuse_initiation_date"];
                RegistryKey rk = Application.UserAppDataRegistry;
                string encKey = encryptString(encDateInitiated, clientLicense.ApplicationName);
                string valuename = encryptString("PayPerUseStatus", CustomData["installation_code"]);
                string dsR;
                switch (status)
                {
                    case eLicensePayPerUseActivationgStatus.None:
                        dsR = "none";
                        break;
                    case eLicensePayPerUseActivationgStatus.Pending:
                        dsR = "pending";
                        break;
                    case eLicensePayPerUseActivationgStatus.Expired:
                        dsR = "expired";
                        break;
                    default:
                        dsR = "none";
                        break;
                }
                dsR = encryptString(dsR, CustomData["installation_code"]);
                Registry.SetValue(rk.Name + "\\" + encKey, valuename, dsR);
            }
        }

        /// <summary>
        /// These four calls pass the application name and the CodeGUID from serverData, so
        /// VerifyLicense must have filled serverData first, and mbdbr must have been created in
        /// initialize.
        /// </summary>
        public bool RegisterBusinessDataBase(string bddId)
        {
            return mbdbr.RegisterBusinessDataBase(clientLicense.ApplicationName,serverData["CodeGUID"], bddId);
        }
        public bool UnregisterBusinessDataBase(string bddId) 
        {
            return mbdbr.UnregisterBusinessDataBase(clientLicense.ApplicationName, serverData["CodeGUID"], bddId);
        }
        public int GetBusinessDataBaseMaxCount() 
        {
            return mbdbr.GetBusinessDataBaseMaxCount(clientLicense.ApplicationName, serverData["CodeGUID"]);
        }
        public int GetBusinessDataBaseRegisteredCount() 
        {
            return mbdbr.GetBusinessDataBaseRegisteredCount(clientLicense.ApplicationName, serverData["CodeGUID"]);
        }


        /// <summary>
        /// Returns the date service's answer, or the local date when that client was never created;
        /// any failure of the service returns DateTime.MinValue, which callers treat as "no date".
        /// </summary>
        public DateTime GetCurrentDate()
        {
            DateTime currentDate = DateTime.MinValue;
            try
            {
                if (swgd == null)
                {
                    currentDate = DateTime.Today;
                }
                else
                {
                    currentDate = swgd.GetDate();
                }
            }
            catch (Exception)
            {
                ;
            }

            return currentDate;
        }

        /// <summary>
        /// Resources come from the entry assembly, not this library, so the resource name must
        /// exist in the host application.
        /// </summary>
        public ResourceManager GetLicensingRessources()
        {
            return new ResourceManager(resourceName, System.Reflection.Assembly.GetEntryAssembly());
        }
        /// <summary>
        /// Returns Canceled if the dialog is dismissed, Failed when install or the following
        /// verification fails, and Ok otherwise; lastError carries the reason.
        /// </summary>
        public eLicenseActivatingStatus ActivateLicense(StringDictionary customData)
        {
            eLicenseActivatingStatus ret = eLicenseActivatingStatus.Ok;
            InstallErrorResults ier = InstallErrorResults.Success;
            ResourceManager resman = GetLicensingRessources();
            string appDescr = resman.GetString("ApplicationDescription");
            fActivation f = new fActivation(customData, clientLicense);
            f.Text = f.Text + " - Application: " + appDescr;
            if (f.ShowDialog() == DialogResult.OK)
            {
                #region URL Management
                // An enabled server URL box means the user may redirect all four services; each
                // service gets a fixed .asmx name under the given base URL.
                if (f.tbURLActivationServer.Enabled)
                {
                    string url;
                    url = f.tbURLActivationServer.Text;
                    if (url.ToCharArray(url.Length-1,1)[0] != '/')
                    {
                        url += "/";
                    }
                    Hashtable licServersUrl = getLicensingServerURL();
                    licServersUrl[PropertySettingNameTranslationTable["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_Activator"]] = url + "Activator.asmx";
                    licServersUrl[PropertySettingNameTranslationTable["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_Deactivator"]] = url + "Desinstall.asmx";
                    licServersUrl[PropertySettingNameTranslationTable["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_SWGetDate_SWGetDate"]] = url + "SWGetDate.asmx";
                    licServersUrl[PropertySettingNameTranslationTable["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_ManageBusinessDataBaseRights_ManageBusinessDataBaseRights"]] = url + "ManageBusinessDataBaseRights.asmx";
                    // The new URLs are saved to the registry before the activator is switched
                    // over, so later instances also use them.
                    setLicensingServerURL(licServersUrl);
                    clientLicense.LicenseServers[0] = licServersUrl[PropertySettingNameTranslationTable["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_Activator"]].ToString();
                }
                #endregion
                #region Proxy Management
                // Saves the proxy currently in force for the activator URL, but only when a proxy
                // is used at all for it.
                if (System.Net.WebRequest.DefaultWebProxy!=null)
                {
                    if (System.Net.WebRequest.DefaultWebProxy.GetProxy(new Uri(clientLicense.LicenseServers[0])).OriginalString != clientLicense.LicenseServers[0])
                    {
                        Hashtable licServersUrl = getLicensingServerURL();
                        // A proxy equal to the system proxy is stored as an empty address, so the
                        // next construction keeps the system default instead of forcing a fixed
                        // one.
                        if (System.Net.WebRequest.DefaultWebProxy.GetProxy(new Uri(clientLicense.LicenseServers[0])).AbsoluteUri != System.Net.WebRequest.GetSystemWebProxy().GetProxy(new Uri(clientLicense.LicenseServers[0])).AbsoluteUri)
                        {
                            licServersUrl["ProxyAddress"] = System.Net.WebRequest.DefaultWebProxy.GetProxy(new Uri(clientLicense.LicenseServers[0])).AbsoluteUri;
                        }
                        else
                        {
                            licServersUrl["ProxyAddress"] = "";
                        }
                        NetworkCredential nc = System.Net.WebRequest.DefaultWebProxy.Credentials as NetworkCredential;
                        if (nc != null)
                        {
                            licServersUrl["ProxyDomain"] = nc.Domain;
                            licServersUrl["ProxyUserName"] = nc.UserName;
                            // The proxy password is stored encrypted with the same fixed
                            // passphrase that initialize uses to decrypt it.
                            licServersUrl["ProxyPassword"] = encryptString(nc.Password, "PROXY_PASSPHRASE");
                        }
                        else
                        {
                            licServersUrl["ProxyDomain"] = "";
                            licServersUrl["ProxyUserName"] = "";
                            licServersUrl["ProxyPassword"] = "";
                        }
                        setLicensingServerURL(licServersUrl);
                    }
                }
                #endregion                
                #region Custom Data
                // Custom data is built before install so the library records it in the license
                // file.
                if (clientLicense.CustomData == null) 
                {
                    clientLicense.CustomData = new StringDictionary();
                }
                if (f.cecInstallationCode.InstallCode != null)
                {
                    clientLicense.CustomData["installation_code"] = f.cecInstallationCode.InstallCode.ToString();
                }
                // Existing pay-per-use and control values are kept; only missing ones get "none".
                if (clientLicense.CustomData["payperuse_status"] == null)
                {
                    clientLicense.CustomData["payperuse_status"] = "none";
                }
                if (clientLicense.CustomData["control_info"] == null)
                {
                    clientLicense.CustomData["control_info"] = "none";
                }
                // MAC addresses become numbered keys NICMAC_0, NICMAC_1 and so on; other
                // identifiers use their own name; null slots from GetSystemData are skipped.
                SystemIdentifiers[] systemData = GetSystemData();
                int index = 0;
                foreach (SystemIdentifiers p in systemData)
                {
                    if (p != null)
                    {
                        if (p.Name == "NICMAC")
                        {
                            clientLicense.CustomData[p.Name + "_" + index++] = p.Value;
                        }
                        else
                        {
                            clientLicense.CustomData[p.Name] = p.Value;
                        }
                    }
                }
                #endregion
                // With no installation code a demo is installed, and it requires an internet date;
                // otherwise the code is installed manually.
                if (f.cecInstallationCode.InstallCode == null || f.cecInstallationCode.InstallCode == "")
                {
                    clientLicense.DemoRequireInternet = true;
                    ier = clientLicense.InstallDemo(InstallationModes.Default);
                }
                else
                {
                    ier = clientLicense.InstallLicense(f.cecInstallationCode.InstallCode, InstallationModes.ManualInstall);
                }

                // Treats every install result from InstallationNoLicense onwards as a failure,
                // which depends on the library's enum order.
                if (ier >= InstallErrorResults.InstallationNoLicense)
                {
                    setLastError(ier);
                    ret = eLicenseActivatingStatus.Failed;
                }
                if (ret == eLicenseActivatingStatus.Ok)
                {
                    // Installation is followed by a full verification so that status, serverData
                    // and lastError reflect the new license.
                    VerifyLicense();
                    if (this.lastError != eLicensingErrors.NoError)
                    {
                        ret = eLicenseActivatingStatus.Failed;
                    }
                }

                #region Show licenses summary if available
                if (ret == eLicenseActivatingStatus.Ok)
                {
                    // The summary question is asked only for application names that contain
                    // "_BASE" after the first character and only when more than one product module
                    // is known.
                    if (clientLicense.ApplicationName.IndexOf("_BASE") > 0)
                    {
                        if (ProductModules.Instance.Count > 1)
                        {
                            if (MessageBox.Show(TexteDesMessages.MessageBoxQuestionText_OptionActivation,
                                TexteDesMessages.MessageBoxQuestionCaption_ManualActivation,
                                MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Question) == DialogResult.OK)
                            {
                                fLicensesSummary flb = new fLicensesSummary();
                                flb.ShowDialog();
                                flb.Close();
                            }
                        }
                    }
                }
                #endregion
            }
            else
            {
                // Cancelling is not treated as an error.
                this.lastError = eLicensingErrors.NoError;
                ret = eLicenseActivatingStatus.Canceled;
            }
            // The dialog is closed on both the OK and cancel paths.
            f.Close();
            return ret;
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Reads the four service URLs and the proxy settings from a per-user registry key,
        /// creating the key if needed; each URL falls back to its application setting and each
        /// proxy value to an empty string.
        /// </summary>
        private Hashtable getLicensingServerURL()
        {
            Hashtable urls = new Hashtable();
            RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Desaware");
            urls[PropertySettingNameTranslationTable["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_Activator"].ToString()] = key.GetValue(PropertySettingNameTranslationTable["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_Activator"].ToString(), Properties.Settings.Default.CALRITRA_Utilities_LicensingClient_Calritra_Utilities_Activator);
            urls[PropertySettingNameTranslationTable["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_Deactivator"].ToString()] = key.GetValue(PropertySettingNameTranslationTable["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_Deactivator"].ToString(), Properties.Settings.Default.CALRITRA_Utilities_LicensingClient_Calritra_Utilities_Deactivator);
            urls[PropertySettingNameTranslationTable["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_SWGetDate_SWGetDate"].ToString()] = key.GetValue(PropertySettingNameTranslationTable["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_SWGetDate_SWGetDate"].ToString(), Properties.Settings.Default.CALRITRA_Utilities_LicensingClient_Calritra_Utilities_SWGetDate_SWGetDate);
            urls[PropertySettingNameTranslationTable["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_ManageBusinessDataBaseRights_ManageBusinessDataBaseRights"].ToString()] = key.GetValue(PropertySettingNameTranslationTable["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_ManageBusinessDataBaseRights_ManageBusinessDataBaseRights"].ToString(), Properties.Settings.Default.CALRITRA_Utilities_LicensingClient_Calritra_Utilities_ManageBusinessDataBaseRights_ManageBusinessDataBaseRights);
            urls["ProxyAddress"] = key.GetValue("ProxyAddress", "");
            urls["ProxyDomain"] = key.GetValue("ProxyDomain", "");
            urls["ProxyUserName"] = key.GetValue("ProxyUserName", "");
            urls["ProxyPassword"] = key.GetValue("ProxyPassword", "");
            return urls;
        }
        /// <summary>
        /// Writes back only keys that the read side knows, and only when the new value is non-null
        /// and is not the same object as the one just read; unknown keys in urls are ignored.
        /// </summary>
        private void setLicensingServerURL(Hashtable urls)
        {
            if (urls != null)
            {
                RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Desaware");
                Hashtable currentUrls = getLicensingServerURL();
                foreach (DictionaryEntry d in currentUrls)
                {
                    if (urls[d.Key] != null && urls[d.Key] != d.Value)
                    {
                        key.SetValue(d.Key.ToString(), urls[d.Key]);
                    }
                }
            }
        }
        #endregion
        #region Properties
        public eLicensingErrors LastError 
        {
            get
            {
                return this.lastError;
            }
        }
        /// <summary>
        /// With server data, a missing LicenseType means Evaluation and unrecognized text means
        /// None. Without server data the type is Temporary for a deferred license and None
        /// otherwise.
        /// </summary>
        public eLicenseType LicenseType
        {
            get
            {
                eLicenseType type = eLicenseType.None;
                if (serverData != null)
                {
                    if (serverData["LicenseType"] != null)
                    {
                        switch (serverData["LicenseType"].ToLower())
                        {
                            case "none":
                                type = eLicenseType.None;
                                break;
                            case "evaluation":
                                type = eLicenseType.Evaluation;
                                break;
                            case "nfr":
                                type = eLicenseType.NFR;
                                break;
                            case "standard":
                                type = eLicenseType.Standard;
                                break;
                            default:
                                type = eLicenseType.None;
                                break;
                        }
                    }
                    else
                    {
                        type = eLicenseType.Evaluation;
                    }
                }
                else 
                {
                    if (clientLicense.DeferredLicense)
                    {
                        type = eLicenseType.Temporary;
                    }
                    else
	                {
                        type = eLicenseType.None;
                    }
                }
                
                return type;
            }
        }
        /// <summary>
        /// Matches the server text without case; with no server data or unknown text the mode is
        /// None.
        /// </summary>
        public eLicenseActivationMode ActivationMode
        {
            get
            {
                eLicenseActivationMode val = eLicenseActivationMode.None; ;
                if (serverData != null)
                {
                    if (serverData["ActivationMode"] != null)
                    {
                        switch (serverData["ActivationMode"].ToLower())
                        {
                            case "none":
                                val = eLicenseActivationMode.None;
                                break;
                            case "permanent":
                                val = eLicenseActivationMode.Permanent;
                                break;
                            case "timebased":
                                val = eLicenseActivationMode.TimeBased;
                                break;
                            case "payperuse":
                                val = eLicenseActivationMode.PayPerUse;
                                break;
                            case "tmp":
                                val = eLicenseActivationMode.Tmp;
                                break;
                            default:
                                val = eLicenseActivationMode.None;
                                break;
                        }
                    }
                }
                return val;
            }
        }
        /// <summary>
        /// Returns the stored installation code, or an empty string when there is none.
        /// </summary>
        public string ActivationCode 
        {
            get
            {
                string val = "";
                if (CustomData != null)
                {
                    if (CustomData["installation_code"] != null)
                    {
                        val = CustomData["installation_code"].ToString();
                    }
                }
                return val;
            }
        }
        public DateTime ActivationDate
        {
            get
            {
                return clientLicense.InstallationDate;
            }
        }
        /// <summary>
        /// These two values come straight from the library's demo counters.
        /// </summary>
        public int ValidityDaysRemaining
        {
            get
            {
                return clientLicense.DemoDaysRemaining;
            }
        }
        public int ValidityDaysExpiration 
        {
            get
            {
                return clientLicense.DemoExpiration;
            }
        }
        public StringDictionary ServerData
        {
            get 
            {
                return serverData;
            }
        }
        /// <summary>
        /// Parsed as a 16-bit integer, so values above 32767 throw; a missing entry gives 0.
        /// </summary>
        public int PermanentUsersCount
        {
            get
            {
                int count = 0;
                if (serverData != null)
                {
                    if (serverData["PermanentUsersCount"] != null)
                    {
                        count = Convert.ToInt16(serverData["PermanentUsersCount"].ToString());
                    }
                }
                return count;
            }
        }
        /// <summary>
        /// Missing or unknown values count as None, which VerifyLicense treats as "start
        /// pay-per-use now".
        /// </summary>
        public eLicensePayPerUseActivationgStatus PayPerUseStatus 
        {
            get
            {
                eLicensePayPerUseActivationgStatus eLPPUAS = eLicensePayPerUseActivationgStatus.None;
                if (serverData != null && serverData["PayPerUseStatus"] != null)
                {
                    switch (serverData["PayPerUseStatus"].ToString().ToLower())
                    {
                        case "none":
                            eLPPUAS = eLicensePayPerUseActivationgStatus.None;
                            break;
                        case "pending":
                            eLPPUAS = eLicensePayPerUseActivationgStatus.Pending;
                            break;
                        case "expired":
                            eLPPUAS = eLicensePayPerUseActivationgStatus.Expired;
                            break;
                        default:
                            eLPPUAS = eLicensePayPerUseActivationgStatus.None;
                            break;
                    }
                }
                return eLPPUAS;
            }
        }
        public eLicenseFilePathStrategy LicenseFilePathStrategy
        {
            get
            {
                return licenseFilePathStrategy;
            }
            set
            { 
                licenseFilePathStrategy=value;

            }
        }
        /// <summary>
        /// The setter only takes effect for the user-defined strategy; for the other strategies the
        /// path chosen in initialize is kept.
        /// </summary>
        public string LicenseFilePath
        {
            get
            {
                return clientLicense.LicenseFilePath;
            }
            set
            {
                switch (licenseFilePathStrategy)
                {
                    case eLicenseFilePathStrategy.UserDefined:
                        clientLicense.LicenseFilePath = value;       
                        break;
                    default:
                        break;
                }
            }
        }
        public StringDictionary CustomData 
        {
            get 
            {
                return clientLicense.CustomData;
            }
        }
        
        #endregion

        /// <summary>
        /// Marks the license as expired in custom data and reinstalls it with the stored
        /// installation code. The finally block writes the expired registry marker even when
        /// install fails or throws, so this machine is treated as expired either way; a missing
        /// installation code throws after that write.
        /// </summary>
        public bool PayPerUseTerminate()
        {
            bool ret = false;
            try
            {
                clientLicense.CustomData["payperuse_status"] = "expired";
                InstallErrorResults ier = clientLicense.InstallLicense(clientLicense.CustomData["installation_code"].ToString(), InstallationModes.Default);
                switch (ier)
                {
                    case InstallErrorResults.InstallationNoLicense:
                    case InstallErrorResults.InstallationInvalidLicense:
                    case InstallErrorResults.InstallationUpgrade:
                    case InstallErrorResults.InstallationDowngrade:
                    case InstallErrorResults.InstallationInvalidMachine:
                    case InstallErrorResults.InstallationWrongCustomData:
                    case InstallErrorResults.InstallationWrongServerData:
                    case InstallErrorResults.DemoErrorNoInternetTime:
                    case InstallErrorResults.DemoNoInternetDateAndDemoExpired:
                        lastError = eLicensingErrors.ProtectionError;
                        break;
                    default:
                        lastError = eLicensingErrors.NoError;
                        ret = true;
                        break;
                }
            }
            finally
            {
                setRegistryPayPerUseStatus(eLicensePayPerUseActivationgStatus.Expired);
            }
            return ret;
        }
        /// <summary>
        /// Records pending status and the current local time, formatted by the current culture, as
        /// the initiation date; that text later becomes the encrypted registry key name. The
        /// registry marker is set to pending only when the reinstall succeeds.
        /// </summary>
        private bool payPerUseInitiate()
        {
            bool ret = false;
            clientLicense.CustomData["payperuse_status"] = "pending";
            clientLicense.CustomData["payperuse_initiation_date"] = DateTime.Now.ToString();
            InstallErrorResults ier = clientLicense.InstallLicense(clientLicense.CustomData["installation_code"].ToString(), InstallationModes.Default);
            switch (ier)
            {
                case InstallErrorResults.InstallationNoLicense:
                case InstallErrorResults.InstallationInvalidLicense:
                case InstallErrorResults.InstallationUpgrade:
                case InstallErrorResults.InstallationDowngrade:
                case InstallErrorResults.InstallationInvalidMachine:
                case InstallErrorResults.InstallationWrongCustomData:
                case InstallErrorResults.InstallationWrongServerData:
                case InstallErrorResults.DemoErrorNoInternetTime:
                case InstallErrorResults.DemoNoInternetDateAndDemoExpired:
                    lastError = eLicensingErrors.ProtectionError;
                    break;
                default:
                    lastError = eLicensingErrors.NoError;
                    setRegistryPayPerUseStatus(eLicensePayPerUseActivationgStatus.Pending);
                    ret= true;
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Maps each error to its localized message; NoError gives an empty string and any other
        /// value gives the unknown-error text.
        /// </summary>
        public string GetErrorMessage(eLicensingErrors ier)
        {
            string ret = TexteDesMessages.ErrorStringText_LicensingSystemUnknownError;
            switch (ier)
            {
                case eLicensingErrors.NoError:
                    ret = "";
                    break;
                case eLicensingErrors.DemoExpired:
                    ret = TexteDesMessages.ErrorStringText_LicensingSystemDemoExpiredError;
                    break;
                case eLicensingErrors.DemoNoInternetDate:
                    ret = TexteDesMessages.ErrorStringText_LicensingSystemDemoNoInternetDateError;
                    break;
                case eLicensingErrors.ExpiredSubscription:
                    ret = TexteDesMessages.ErrorStringText_LicensingSystemExpiredSubscriptionError;
                    break;
                case eLicensingErrors.ProtectionError:
                    ret = TexteDesMessages.ErrorStringText_LicensingSystemProtectionError;
                    break;
                case eLicensingErrors.NoCertificateFile:
                    ret = TexteDesMessages.ErrorStringText_LicensingSystemNoCertidicafteFileError;
                    break;
                case eLicensingErrors.TimeBasedNoInternetDate:
                    ret = TexteDesMessages.ErrorStringText_LicensingSystemTimeBasedNoInternetDateError;
                    break;
                case eLicensingErrors.PayPerUseExpired:
                    ret = TexteDesMessages.ErrorStringText_LicensingSystemPayPerUseExpiredError;
                    break;
                default:
                    ret = TexteDesMessages.ErrorStringText_LicensingSystemUnknownError;
                    break;
            }
            return ret;
        }
        public eLicenseStatus Status
        {
            get
            {
                return status;
            }
        }
        /// <summary>
        /// Sends the first five characters of the installation code and the Windows user name to
        /// the deactivation service, and deletes the license file only if that call returns
        /// normally. Any exception, including a missing or short installation code, gives false.
        /// </summary>
        public bool DeactivateLicense()
        {
            bool ret = true;
            Hashtable licServersUrl = getLicensingServerURL();

            desinstall = new Desinstall();
            desinstall.Url = licServersUrl[PropertySettingNameTranslationTable["CALRITRA_Utilities_LicensingClient_Calritra_Utilities_Deactivator"]].ToString();
            try
            {
                desinstall.desinstallation(clientLicense.CustomData["installation_code"].Substring(0,5), WindowsIdentity.GetCurrent().Name, true);
                File.Delete(this.clientLicense.LicenseFilePath);
            }
            catch (Exception)
            {                
                ret = false;
            }
            return ret;

        }

        
        // Specific log function even in release mode -> for investigation purposes
        private void logError(string message)
        {
            // Logging happens only when the process was started with a /LC_LOG argument, matched
            // without case.
            string[] commandLine = System.Environment.GetCommandLineArgs();
            foreach (string a in commandLine)
            {
                if (a.ToUpper() == "/LC_LOG")
                {

                    // If the event source does not yet exist it is registered and the loop ends,
                    // so the call that registers it writes no entry.
                    if (!EventLog.SourceExists("Application"))
                    {
                        EventLog.CreateEventSource("Application", "errorLog");
                        break;
                    }

                    EventLog eventLog = new EventLog();
                    eventLog.Source = "Application";
                    eventLog.WriteEntry("Licensing Client trace - " + message);
                    break;
                }
            }
        }

    }
}
