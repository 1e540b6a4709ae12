/*
 * Exercises the licensing layer through the test project's own modules, which the Outils static
 * constructor registers with certificates kept in the application context. The tests look modules
 * up and verify a missing, then a malformed, certificate. They compare station identifiers in
 * clear and hashed form, read a proxy password stored encrypted in the registry, and check
 * translations, messages and the summary forms. The last test drives the example program's dialogs
 * with keystrokes while a local HTTP listener records each request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CALRITRA.Utilities;
using Desaware.MachineLicense20;
using Microsoft.Win32;
using Xunit;

namespace CALRITRA.Tests
{
    public class LicencesTests
    {
        private static LicensingClient Base { get { return Outils.Modules.GetModuleByCode("BASE").ApplicationLicensingClient; } }

        [Fact]
        public void ModulesTrouvesDansLesRessourcesAlr()
        {
            ProductModules pm = Outils.Modules;
            Assert.Equal(2, pm.Count);
            // The lower-case code "opt1" finds the module whose full code carries "OPT1", so
            // lookup by code is expected to ignore case.
            Assert.Equal("ALIARC_TEST_TST_OPT1_01", pm.GetModuleByCode("opt1").ApplicationCode);
            Assert.Same(pm.GetModuleByCode("BASE"), pm["ALIARC_TEST_TST_BASE_01"]);
            Assert.Equal("Module BASE des tests", pm.GetModuleByCode("BASE").ApplicationDescription);
            Assert.NotNull(pm.GetModuleByCode("BASE").EditorLogo);
            Assert.Null(pm.GetModuleByCode("XXXX"));
            Assert.Null(pm["ALIARC_TEST_TST_XXXX_01"]);
            Assert.Null(pm[2]);
            int n = 0;
            foreach (ModuleLicense m in pm)
                n++;
            Assert.Equal(2, n);
        }

        [Fact]
        public void StrategieFigeeEtCheminReserveAUserDefined()
        {
            ProductModules pm = Outils.Modules;
            // xUnit's Assert.Throws needs the exact type Exception, not a derived one. Setting the
            // strategy again must throw and leave ApplicationContext in place, a path can be set
            // only under UserDefined, and a second instance cannot be built.
            Assert.Throws<Exception>(() => ProductModules.LicenceFilePathStrategy = eLicenseFilePathStrategy.UserDefined);
            Assert.Equal(eLicenseFilePathStrategy.ApplicationContext, ProductModules.LicenceFilePathStrategy);
            Assert.Throws<Exception>(() => pm.SetLicenseFilePath("/tmp"));
            Assert.Throws<Exception>(() => new ProductModules());
        }

        [Fact]
        public void VerificationSansFichierPuisAvecUnFichierInvalide()
        {
            LicensingClient lc = Base;
            // Starting without a certificate gives a known state; File.Delete does nothing when
            // the file is already absent.
            File.Delete(lc.LicenseFilePath);
            lc.VerifyLicense();
            Assert.Equal(eLicensingErrors.NoCertificateFile, lc.LastError);
            Assert.Equal(eLicenseType.Undefined, lc.LicenseType);
            // This certificate names the current user but has empty server data. Its identifiers
            // are still read back, yet the protection check fails and the licence is disabled.
            File.WriteAllText(lc.LicenseFilePath, "User=" + new MoreLicensingIdentifiersId().Values[0] + "\nServerData=\n");
            try
            {
                lc.VerifyLicense();
                Assert.Equal(eLicensingErrors.ProtectionError, lc.LastError);
                Assert.Equal(eLicenseStatus.Disabled, lc.Status);
                Assert.Equal("User", lc.GetExistingSystemIdentifiers()[0].Name);
            }
            finally
            {
                File.Delete(lc.LicenseFilePath);
            }
        }

        [Fact]
        public void CheckAllReponduNonRendFaux()
        {
            List<string> titres = new List<string>();
            // Disposing the timer at the end of using stops further answers; the single No closes
            // the one dialog, titled "Erreur de protection", and CheckAll then returns false.
            using (Outils.Repondre(titres, DialogResult.No))
                Assert.False(Outils.Modules.CheckAll(false, false));
            Assert.Equal(new[] { "Erreur de protection" }, titres);
            Assert.Equal(eLicensingErrors.NoCertificateFile, Base.LastError);
        }

        [Fact]
        public void IdentifiantsDuPosteEnClairEtHaches()
        {
            SystemIdentifiers[] clair = Base.GetSystemData();
            SystemIdentifiers[] haches = Base.GetSystemData(true);
            string utilisateur = WindowsIdentity.GetCurrent().Name;
            Assert.Equal(utilisateur, clair.First(s => s.Name == "User").Value);
            Assert.Equal(Environment.MachineName, clair.First(s => s.Name == "MachineName").Value);
            using (SHA256 sha = SHA256.Create())
                Assert.Equal(Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(utilisateur))), haches.First(s => s.Name == "User").Value);
            Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes(utilisateur)), new MoreLicensingIdentifiersId().Values[0]);
        }

        [Fact]
        public void CorrespondanceParUtilisateur()
        {
            ALSSystemMatch m = new ALSSystemMatch();
            string moi = new MoreLicensingIdentifiersId().Values[0];
            Assert.True(m.Match(new[] { new SystemIdentifiers { Name = "User", Value = moi } }));
            Assert.False(m.Match(new[] { new SystemIdentifiers { Name = "User", Value = "autre" } }));
            Assert.False(m.Match(null));
        }

        [Fact]
        public void MotDePasseDuProxyGardeChiffreDansLeRegistre()
        {
            RegistryKey cle = Registry.CurrentUser.CreateSubKey("Desaware");
            ClientLicense cl = new ClientLicense("CALRITRA.Tests.alr.BASE", typeof(Outils).Assembly);
            // The password is encrypted as the client does it for PROXY_PASSPHRASE, then stored in
            // Base64 next to the user name.
            string chiffre = Convert.ToBase64String(cl.EncryptServerData("PROXY_PASSPHRASE", new byte[16], "secret"));
            Assert.NotEqual("secret", chiffre);
            cle.SetValue("ProxyUserName", "jean");
            cle.SetValue("ProxyPassword", chiffre);
            try
            {
                // Merely constructing a client is expected to read both registry values, decrypt
                // the password and set the credentials of the process-wide default proxy.
                new LicensingClient("CALRITRA.Tests.alr.BASE", typeof(Outils).Assembly, eLicenseFilePathStrategy.ApplicationContext);
                NetworkCredential nc = (NetworkCredential)WebRequest.DefaultWebProxy.Credentials;
                Assert.Equal("jean", nc.UserName);
                Assert.Equal("secret", nc.Password);
            }
            finally
            {
                // Both registry values and the default proxy credentials are cleared, or they
                // would carry over into later tests.
                cle.DeleteValue("ProxyUserName");
                cle.DeleteValue("ProxyPassword");
                WebRequest.DefaultWebProxy.Credentials = null;
            }
        }

        [Fact]
        public void TraductionEtMessagesDErreur()
        {
            // The language name matches regardless of case, an unknown word gives "..." and
            // English returns the word unchanged.
            Assert.Equal("Temporaire", LicensingClient.WordTranslation("french", "Temporary"));
            Assert.Equal("...", LicensingClient.WordTranslation("French", "Inconnu"));
            Assert.Equal("Temporary", LicensingClient.WordTranslation("English", "Temporary"));
            Assert.Equal("", Base.GetErrorMessage(eLicensingErrors.Ok));
            Assert.Equal("La licence n'est pas valide pour ce poste.", Base.GetErrorMessage(eLicensingErrors.ProtectionError));
            Assert.Equal("Aucun fichier certificat de licence n'a été trouvé.", Base.GetErrorMessage(eLicensingErrors.NoCertificateFile));
            Assert.Equal("Erreur inconnue du système de licences.", Base.GetErrorMessage((eLicensingErrors)99));
        }

        [Fact]
        public void ResumeDesLicencesEtAssistantDActivationManuelle()
        {
            ListView lv = new fLicensesSummary().Controls.OfType<ListView>().Single();
            Assert.Equal(2, lv.Items.Count);
            // One row per module; the first row lists description, version, two "Aucun" columns
            // and the disabled status.
            Assert.Equal(new[] { "Module BASE des tests", "1.0", "Aucun", "Aucun", "Désactivée" }, lv.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(si => si.Text));
            string donnees = new fManualActivationAssistant().Controls.OfType<TextBox>().Single().Text;
            Assert.Contains("User : " + WindowsIdentity.GetCurrent().Name, donnees);
        }

        [Fact]
        public void ServeurDeLicencesQuiNeRepondPas()
        {
            // No activation server answers here: the server date falls back to DateTime.MinValue
            // and deactivation fails.
            Assert.Equal(DateTime.MinValue, Base.GetCurrentDate());
            Assert.False(Base.DeactivateLicense());
        }

        /// <summary>
        /// Le premier essai passe par un autre serveur d'activation (l'adresse offerte, un port en
        /// plus) : un écouteur local note les chemins demandés, puis la désactivation y va aussi.
        /// </summary>
        [Fact]
        public void ExempleActivationRefuseeAnnuleePuisFinAvecTrace()
        {
            string journal = Outils.DossierTemporaire();
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExempleUtilities.exe");
            int port = Outils.PortLibre();
            HttpListener serveur = new HttpListener();
            serveur.Prefixes.Add("http://localhost:" + port + "/");
            serveur.Start();
            List<string> chemins = new List<string>();
            // The background thread records each requested path under lock and answers 500, so
            // every server call fails; GetContext throws once the listener is closed, which ends
            // the loop and the thread.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext c = serveur.GetContext();
                        lock (chemins)
                            chemins.Add(c.Request.Url.AbsolutePath);
                        c.Response.StatusCode = 500;
                        c.Response.Close();
                    }
                }
                catch (Exception)
                {
                    // écouteur fermé
                }
            }) { IsBackground = true }.Start();
            // The child writes its traces to its own journal folder and gets a separate home
            // folder, hence its own registry, so this process's proxy values do not reach it.
            System.Diagnostics.Process p = Outils.Lancer(exe, "/LC_LOG", journal, Outils.DossierTemporaire());
            try
            {
                Outils.Touches("Erreur de protection", null, "Return");
                // Types a rejected code; Tab, space and Tab then reach the server address field,
                // and End places the cursor after its text so the next call appends the port.
                Outils.Touches("Activation de la licence - Application.*", "CODE-REFUSE", "Tab", "space", "Tab", "End");
                Outils.Touches("Activation de la licence - Application.*", ":" + port, "Return");
                // The failed activation reports an error, the protection error comes back, and
                // Escape cancels the second activation attempt.
                Outils.Touches("Erreur", null, "Return");
                Outils.Touches("Erreur de protection", null, "Return");
                Outils.Touches("Activation de la licence - Application.*", null, "Escape");
                Outils.Touches("Fin du programme", null, "Return");
                // Standard output is read to its end before waiting, so a full pipe cannot block
                // the child before it exits.
                string sortie = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(30000));
                Assert.Contains("Licence valide : False", sortie);
                Assert.Contains("Identifiant User = " + WindowsIdentity.GetCurrent().Name, sortie);
                Assert.Contains("Date courante du serveur : " + DateTime.MinValue, sortie);
                Assert.Contains("Désactivation : False", sortie);
                lock (chemins)
                    Assert.Equal(new[] { "/Activator.asmx", "/Desinstall.asmx" }, chemins);
            }
            finally
            {
                if (!p.HasExited)
                    p.Kill();
                serveur.Close();
            }
            // The journal is read only after the child has exited or been killed, and must hold
            // both trace lines.
            string traces = Outils.LireJournal(journal);
            Assert.Contains("Licensing Client trace - NoCertificateFile", traces);
            Assert.Contains("Licensing Client trace - InstallationNoLicense", traces);
        }
    }
}
