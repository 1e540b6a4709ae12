using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CALRITRA.Utilities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CALRITRA.Tests
{
    /// <summary>
    /// Outils partagés des tests : les modules de licence des tests, la réponse aux dialogues
    /// modaux et le lancement d'un programme sous Mono.
    /// </summary>
    static class Outils
    {
        /// <summary>
        /// Les modules déclarés par les ressources .alr. de ce projet de tests. Le lanceur de tests
        /// n'a pas d'assembly d'entrée qui situe le contexte utilisateur : les certificats vont
        /// dans le contexte de l'application.
        /// </summary>
        static Outils()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Journal);
            ProductModules.LicenceFilePathStrategy = eLicenseFilePathStrategy.ApplicationContext;
            ProductModules.CreateInstanceForAssembly(typeof(Outils).Assembly);
        }

        public static ProductModules Modules { get { return ProductModules.Instance; } }

        /// <summary>Le dossier du journal d'événements de ce processus de tests (mode silencieux).</summary>
        public static readonly string Journal = DossierTemporaire();

        public static string LireJournal(string dossier = null)
        {
            return string.Join("\n", Directory.GetFiles(dossier ?? Journal, "*", SearchOption.AllDirectories).Select(File.ReadAllText));
        }

        /// <summary>
        /// Répond aux dialogues modaux qui s'ouvriront sur ce fil : chaque réponse ferme la fenêtre
        /// active avec ce résultat, et son titre est noté dans titres.
        /// </summary>
        public static System.Windows.Forms.Timer Repondre(System.Collections.Generic.List<string> titres, params DialogResult[] reponses)
        {
            return Repondre(titres, null, reponses);
        }

        /// <summary>Comme Repondre, action étant faite sur chaque fenêtre avant sa réponse.</summary>
        public static System.Windows.Forms.Timer Repondre(System.Collections.Generic.List<string> titres, Action<Form> action, params DialogResult[] reponses)
        {
            int i = 0;
            System.Windows.Forms.Timer t = new System.Windows.Forms.Timer { Interval = 300 };
            t.Tick += delegate
            {
                Form f = Form.ActiveForm;
                if (f == null && Application.OpenForms.Count > 0)
                    f = Application.OpenForms[Application.OpenForms.Count - 1];
                if (f != null && f.Modal && i < reponses.Length)
                {
                    titres.Add(f.Text);
                    if (action != null)
                        action(f);
                    f.DialogResult = reponses[i++];
                }
            };
            t.Start();
            return t;
        }

        /// <summary>Lance un programme sous Mono, avec MONO_IOMAP et l'affichage de ce processus ;
        /// home donne un dossier personnel (donc un registre Mono) à part.</summary>
        public static Process Lancer(string exe, string arguments, string journal = null, string home = null)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (journal != null)
                psi.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + journal;
            if (home != null)
                psi.EnvironmentVariables["HOME"] = home;
            return Process.Start(psi);
        }

        /// <summary>Attend la fenêtre de ce titre (xdotool), y tape texte puis ces touches.</summary>
        public static void Touches(string titre, string texte, params string[] touches)
        {
            for (int essai = 0; essai < 120; essai++)
            {
                string fenetre = Executer("xdotool", "search --name \"^" + titre + "$\"").Split('\n')[0].Trim();
                if (fenetre != "")
                {
                    Thread.Sleep(500);
                    Executer("xdotool", "windowfocus --sync " + fenetre);
                    if (texte != null)
                        Executer("xdotool", "type \"" + texte + "\"");
                    Executer("xdotool", "key " + string.Join(" ", touches));
                    Thread.Sleep(500);
                    return;
                }
                Thread.Sleep(250);
            }
            throw new TimeoutException("Fenêtre <" + titre + "> jamais ouverte.");
        }

        public static string Executer(string programme, string arguments)
        {
            Process p = Process.Start(new ProcessStartInfo(programme, arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            string sortie = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return sortie;
        }

        /// <summary>Attend un fichier de ce dossier (ce motif) absent de la liste avant.</summary>
        public static string AttendreNouveauFichier(string dossier, string[] avant, string motif = "*")
        {
            for (int essai = 0; essai < 120; essai++)
            {
                string nouveau = Directory.GetFiles(dossier, motif).Except(avant).FirstOrDefault();
                if (nouveau != null && new FileInfo(nouveau).Length > 0)
                {
                    Thread.Sleep(500);
                    return nouveau;
                }
                Thread.Sleep(250);
            }
            throw new TimeoutException("Aucun nouveau fichier dans " + dossier);
        }

        /// <summary>Un port TCP libre de cette machine, donné par le système.</summary>
        public static int PortLibre()
        {
            System.Net.Sockets.TcpListener libre = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            libre.Start();
            int port = ((System.Net.IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            return port;
        }

        public static string DossierTemporaire()
        {
            string d = Path.Combine(Path.GetTempPath(), "calritra-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }
    }
}
