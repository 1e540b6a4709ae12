// Stand-in de Desaware.MachineLicense20 (licences par fichier et serveur de licences), seuls les
// membres appelés. Ses règles : InstallLicense et InstallDemo envoient leur demande au serveur
// LicenseServers[0] et finissent toujours refusées ; aucun fichier licence n'est écrit ;
// VerifyLicense répond ExpectingLicense sans fichier et un échec pour tout fichier présent, rien
// ici ne pouvant en vérifier un ; Licensed, DeferredLicense et DemoVersion restent faux.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;
using System.Text;

namespace Desaware.MachineLicense20
{
    public enum ValidationStatus
    {
        ValidationOk,
        ValidationFailed,
        ExpectingLicense,
        ValidationIncorrect,
        ValidationMismatch,
        ValidationNotSupported,
        DemoExpired,
        DemoNoInternetDate
    }

    public enum InstallErrorResults
    {
        Success,
        InstallationNoLicense,
        InstallationInvalidLicense,
        InstallationUpgrade,
        InstallationDowngrade,
        InstallationInvalidMachine,
        InstallationWrongCustomData,
        InstallationWrongServerData,
        DemoErrorNoInternetTime,
        DemoNoInternetDateAndDemoExpired
    }

    public enum InstallationModes
    {
        Default,
        ManualInstall
    }

    public class SystemIdentifiers
    {
        public string Name;
        public string Value;
    }

    public interface ISystemIdentifier
    {
        string Name { get; }
        string[] Values { get; }
    }

    /// <summary>
    /// Processus de correspondance : dit si les identifiants d'une licence sont ceux de ce poste.
    /// </summary>
    public interface ISystemMatch
    {
        bool Match(SystemIdentifiers[] identifiantsLicence);
    }

    public static class SystemMatch
    {
        private static Dictionary<string, ISystemMatch> processus = new Dictionary<string, ISystemMatch>();

        public static void RegisterMatchProcess(string applicationName, ISystemMatch matcher)
        {
            processus[applicationName ?? ""] = matcher;
        }

        internal static bool Match(string applicationName, SystemIdentifiers[] identifiants)
        {
            ISystemMatch m;
            return !processus.TryGetValue(applicationName ?? "", out m) || m.Match(identifiants);
        }
    }

    /// <summary>
    /// Fichier licence lu en texte brut, une ligne Nom=Valeur par identifiant ; la ligne ServerData
    /// porte les données du serveur.
    /// </summary>
    public class DLSCFile
    {
        public bool SuccessfulRead;
        public SystemIdentifiers[] SystemID;
        public string ServerData;

        public DLSCFile(string path)
        {
            try
            {
                List<SystemIdentifiers> ids = new List<SystemIdentifiers>();
                foreach (string ligne in File.ReadAllLines(path))
                {
                    int i = ligne.IndexOf('=');
                    if (i < 0)
                        continue;
                    if (ligne.Substring(0, i) == "ServerData")
                        ServerData = ligne.Substring(i + 1);
                    else
                        ids.Add(new SystemIdentifiers { Name = ligne.Substring(0, i), Value = ligne.Substring(i + 1) });
                }
                SystemID = ids.ToArray();
                SuccessfulRead = true;
            }
            catch (Exception)
            {
                SuccessfulRead = false;
            }
        }
    }

    public class ClientLicense
    {
        public string ApplicationName;
        public string[] LicenseServers = new string[1];
        public string LicenseFilePath;
        public ISystemIdentifier[] AdditionalSystemIdentifiers;
        public StringDictionary CustomData = new StringDictionary();
        public bool DemoRequireInternet;
        public int DemoDaysRemaining;
        public int DemoExpiration;
        public DateTime InstallationDate = DateTime.MinValue;

        public ClientLicense(string resourceName, Assembly assembly)
        {
            ApplicationName = new ResourceManager(resourceName, assembly).GetString("d");
        }

        public bool Licensed { get { return false; } }
        public bool DeferredLicense { get { return false; } }
        public bool DemoVersion { get { return false; } }

        public ValidationStatus VerifyLicense(bool showDialogs)
        {
            if (LicenseFilePath == null || !File.Exists(LicenseFilePath))
                return ValidationStatus.ExpectingLicense;
            DLSCFile fichier = new DLSCFile(LicenseFilePath);
            if (!fichier.SuccessfulRead)
                return ValidationStatus.ValidationIncorrect;
            if (!SystemMatch.Match(ApplicationName, fichier.SystemID))
                return ValidationStatus.ValidationMismatch;
            return ValidationStatus.ValidationFailed;
        }

        public InstallErrorResults InstallLicense(string installationCode, InstallationModes mode)
        {
            return demanderAuServeur("install", installationCode) ? InstallErrorResults.InstallationInvalidLicense : InstallErrorResults.InstallationNoLicense;
        }

        public InstallErrorResults InstallDemo(InstallationModes mode)
        {
            return demanderAuServeur("demo", "") ? InstallErrorResults.InstallationInvalidLicense : InstallErrorResults.DemoErrorNoInternetTime;
        }

        /// <summary>
        /// Envoie la demande au serveur de licences ; vrai s'il a répondu. Sa réponse n'est pas
        /// une licence que ce stand-in sache vérifier : la demande reste refusée.
        /// </summary>
        private bool demanderAuServeur(string demande, string code)
        {
            try
            {
                StringBuilder corps = new StringBuilder("request=" + demande + "&application=" + Uri.EscapeDataString(ApplicationName ?? "") + "&code=" + Uri.EscapeDataString(code ?? ""));
                foreach (string cle in CustomData.Keys)
                    corps.Append("&" + Uri.EscapeDataString(cle) + "=" + Uri.EscapeDataString(CustomData[cle] ?? ""));
                using (WebClient wc = new WebClient())
                {
                    wc.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                    wc.UploadString(LicenseServers[0], corps.ToString());
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public byte[] EncryptServerData(string passphrase, byte[] iv, string text)
        {
            using (Aes aes = creerChiffrement(passphrase, iv))
            using (ICryptoTransform t = aes.CreateEncryptor())
            {
                byte[] clair = Encoding.UTF8.GetBytes(text);
                return t.TransformFinalBlock(clair, 0, clair.Length);
            }
        }

        public string GetEncryptedServerData(string passphrase, byte[] iv, string base64)
        {
            using (Aes aes = creerChiffrement(passphrase, iv))
            using (ICryptoTransform t = aes.CreateDecryptor())
            {
                byte[] chiffre = Convert.FromBase64String(base64);
                return Encoding.UTF8.GetString(t.TransformFinalBlock(chiffre, 0, chiffre.Length));
            }
        }

        private static Aes creerChiffrement(string passphrase, byte[] iv)
        {
            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(passphrase ?? ""));
            aes.IV = iv;
            return aes;
        }
    }
}
