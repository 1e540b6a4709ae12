/*
 * Exercises the companion's request handling from the input stream to its outputs. Each test
 * writes an invoice report of two pages, with a Lignes subreport, into the folder from
 * Outils.DossierTemporaire, passes one or more request lines of @@ keywords, and checks the
 * exported text, window titles, log, a printed PDF or a TCP exchange. Traiter sets the private
 * fluxEntree field and calls rediriger through reflection, and other tests read etatCR, serveurTCP
 * and iconeNotification or call attendreConnexionTCP the same way. These members are bound only by
 * name strings, so renaming one breaks the tests at run time, not at compile time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CALRITRA.Compagnons.ImpressionsVersCR;
using Xunit;

namespace CALRITRA.Tests
{
    /// <summary>
    /// Le traitement des flux du compagnon, derrière la vérification de licence : le compagnon est
    /// construit avec ses arguments et son flux d'entrée lui est donné directement.
    /// </summary>
    public class CompagnonTests
    {
        /// <summary>
        /// Set per instance, and xUnit builds a new instance for every test, so the constructor
        /// writes both reports again before each one.
        /// </summary>
        private string dossier = Outils.DossierTemporaire();
        private string etat;

        public CompagnonTests()
        {
            etat = Path.Combine(dossier, "Facture.rpt");
            // In ReportDocument's text format, Montant is declared as a Nombre with default 0,
            // while Client and IVCR are declared only by their {?...} markers. The form feed opens
            // the second page, so page 1 holds the invoice lines, the dbo.Factures table and the
            // Lignes subreport, and page 2 holds only "Page 2 de " followed by the client.
            File.WriteAllText(etat, "PARAMETRE Montant Nombre 0\nFacture pour {?Client}\nMontant : {?Montant} EUR\nMode {?IVCR}\nTABLE dbo.Factures\nSOUSETAT Lignes Lignes.rpt\n\fPage 2 de {?Client}\n");
            // Found through the SOUSETAT line, relative to the folder of Facture.rpt; its own
            // table lets a test see that connection details reach subreports too.
            File.WriteAllText(Path.Combine(dossier, "Lignes.rpt"), "Lignes\nTABLE dbo.Lignes\n");
        }

        internal static void Traiter(Compagnon c, string flux)
        {
            // A renamed private member makes GetField or GetMethod return null and this line throw
            // a NullReferenceException; exceptions raised inside rediriger arrive wrapped in a
            // TargetInvocationException.
            typeof(Compagnon).GetField("fluxEntree", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, new StringReader(flux));
            typeof(Compagnon).GetMethod("rediriger", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, null);
        }

        private string Exporter(string demande, params string[] args)
        {
            string fichier = Path.Combine(dossier, "export.txt");
            // The extra keywords go between @@Etat and @@Copies. Every call writes to the same
            // export.txt, which is read back at once.
            Traiter(new Compagnon(args), "@@IVCR @@Etat(" + etat + ") " + demande + " @@Copies(0) @@Exporter(" + fichier + ")\r\n");
            return File.ReadAllText(fichier);
        }

        [Fact]
        public void ExportationDateeEtAncienFichierGarde()
        {
            // The /d segment after rapport_ is expected to turn into twelve digits in the file
            // name, leaving exactly one rapport_ file in the folder.
            Traiter(new Compagnon(new string[0]), "@@IVCR @@Etat(" + etat + ") @@Parametre(Client,A) @@Copies(0) @@Exporter(" + dossier + "/rapport_/d.txt)\r\n");
            string date = Path.GetFileName(Directory.GetFiles(dossier, "rapport_*.txt").Single());
            Assert.Matches("^rapport_\\d{12}\\.txt$", date);
            string fixe = Path.Combine(dossier, "fixe.txt");
            File.WriteAllText(fixe, "ancien");
            // A leading ! is expected to overwrite fixe.txt with the new render, while the old
            // content survives in exactly one fixe_ file.
            Traiter(new Compagnon(new string[0]), "@@IVCR @@Etat(" + etat + ") @@Parametre(Client,B) @@Copies(0) @@Exporter(!" + fixe + ")\r\n");
            Assert.Contains("Facture pour B", File.ReadAllText(fixe));
            Assert.Equal("ancien", File.ReadAllText(Directory.GetFiles(dossier, "fixe_*.txt").Single()));
            // An unknown extension must produce no file at all.
            Traiter(new Compagnon(new string[0]), "@@IVCR @@Etat(" + etat + ") @@Parametre(Client,C) @@Copies(0) @@Exporter(" + dossier + "/inconnu.xyz)\r\n");
            Assert.False(File.Exists(Path.Combine(dossier, "inconnu.xyz")));
            // Un dossier dont le nom commence par d n'est pas une date.
            Traiter(new Compagnon(new string[0]), "@@IVCR @@Etat(" + etat + ") @@Parametre(Client,D) @@Copies(0) @@Exporter(" + dossier + "/donnees/rapport.txt)\r\n");
            Assert.Contains("Facture pour D", File.ReadAllText(Path.Combine(dossier, "donnees", "rapport.txt")));
        }

        [Fact]
        public void ParametresEtConnexionAtteignentLEtatEtSesSousEtats()
        {
            // 12.5 passes the invariant-culture number check that SetParameterValue applies to a
            // Nombre parameter, and prints unchanged. The server, database and user are expected
            // on both the invoice table and the subreport's table.
            string texte = Exporter("@@Parametre(Client,Dupont) @@Parametre(Montant,12.5) @@Serveur(srv) @@Base(ventes) @@Utilisateur(jean) @@MotPasse(secret)");
            Assert.Contains("Facture pour Dupont", texte);
            Assert.Contains("Montant : 12.5 EUR", texte);
            Assert.Contains("Table dbo.Factures : serveur srv, base ventes, utilisateur jean", texte);
            Assert.Contains("Table dbo.Lignes : serveur srv, base ventes, utilisateur jean", texte);
            // abc fails that number check, yet the output is still expected to show Montant's
            // declared default, 0.
            Assert.Contains("Montant : 0 EUR", Exporter("@@Parametre(Client,Dupont) @@Parametre(Montant,abc)"));
        }

        [Fact]
        public void PlusieursDemandesParFluxSequencesImprimanteOtees()
        {
            string a = Path.Combine(dossier, "a.txt"), b = Path.Combine(dossier, "b.txt");
            Compagnon c = new Compagnon(new string[0]);
            // ESC is followed by &, which is not a hex digit, so each \x escape stops after 1B.
            // One sequence sits inside the @@Etat keyword, so the test passes only if the
            // sequences are removed before keywords are read.
            Traiter(c, "\x1B&l1O@@IVCR @@Et\x1B&l0Oat(" + etat + ") @@Parametre(Client,Un) @@Copies(0) @@Exporter(" + a + ")\r\n"
                + "@@IVCR @@Etat(" + etat + ") @@Parametre(Client,Deux) @@Copies(0) @@Exporter(" + b + ")\r\n");
            Assert.Contains("Facture pour Un", File.ReadAllText(a));
            Assert.Contains("Facture pour Deux", File.ReadAllText(b));
            // L'état gardé d'une demande à l'autre ne garde que la dernière valeur, mode de sortie compris.
            CrystalDecisions.CrystalReports.Engine.ReportDocument r = (CrystalDecisions.CrystalReports.Engine.ReportDocument)typeof(Compagnon).GetField("etatCR", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);
            Assert.Equal("Deux", ((CrystalDecisions.Shared.ParameterDiscreteValue)Assert.Single(r.DataDefinition.ParameterFields["Client"].CurrentValues)).Value);
            Assert.Equal("Imprimante", ((CrystalDecisions.Shared.ParameterDiscreteValue)Assert.Single(r.DataDefinition.ParameterFields["IVCR"].CurrentValues)).Value);
        }

        [Fact]
        public void EtatAbsentAverti()
        {
            List<string> titres = new List<string>();
            using (Outils.Repondre(titres, DialogResult.OK))
                Traiter(new Compagnon(new string[0]), "@@IVCR @@Parametre(Client,Dupont) @@Exporter(" + dossier + "/x.txt)\r\n");
            // No @@Etat names a report, so exactly one window with the companion's title is
            // expected, and no export.
            Assert.Equal(new[] { "Compagnon Impressions vers CR" }, titres);
            Assert.False(File.Exists(Path.Combine(dossier, "x.txt")));
        }

        [Fact]
        public void ApercuDemandeEtChoixDeLImprimante()
        {
            List<string> titres = new List<string>();
            Compagnon c = new Compagnon(new string[0]);
            string apercu = Path.Combine(dossier, "apercu.txt");
            // Starts true, so Assert.False can pass only after the preview has really opened and
            // run the check.
            bool exporteAvantLeClic = true;
            Action<Form> exporterDepuisLApercu = f =>
            {
                if (f is Apercu)
                {
                    exporteAvantLeClic = File.Exists(apercu);
                    // Single throws if the preview has no ToolStrip or several, which makes a
                    // changed layout fail loudly.
                    f.Controls.OfType<ToolStrip>().Single().Items["btnExporter"].PerformClick();
                }
            };
            using (Outils.Repondre(titres, exporterDepuisLApercu, DialogResult.Yes, DialogResult.Cancel, DialogResult.Cancel))
                Traiter(c, "@@IVCR @@Etat(" + etat + ") @@Parametre(Client,Vu) @@Apercu(?) @@Exporter(" + dossier + "/apercu.txt)\r\n"
                    + "@@IVCR @@Etat(" + etat + ") @@Parametre(Client,Vu) @@ChoixImprimante\r\n");
            // The first and third titles are the companion's own; the second belongs to the
            // preview and ends with the report path.
            Assert.Equal(new[] { "Compagnon Impressions vers CR", "Compagnon Impressions vers CR - " + etat, "Compagnon Impressions vers CR" }, titres);
            // The export asked for in the first request must happen only on the button click, not
            // when the preview opens.
            Assert.False(exporteAvantLeClic);
            Assert.Contains("Facture pour Vu", File.ReadAllText(apercu));
        }

        [Fact]
        public void ModeSilencieuxJournaliseSansLesMotsDePasse()
        {
            // absent.rpt does not exist, so this request ends on an error, which the -s run is
            // expected to write to the log.
            Traiter(new Compagnon(new[] { "-s" }), "@@IVCR @@Etat(" + dossier + "/absent.rpt) @@MotPasse(secret)\r\n");
            string traces = Outils.LireJournal();
            Assert.Contains("Méthode redirigerVersCrystalReports", traces);
            Assert.Contains(dossier + "/absent.rpt", traces);
            // The password is expected as four asterisks, with its value nowhere in the log.
            Assert.Contains("@@MotPasse(****)", traces);
            Assert.DoesNotContain("secret", traces);
        }

        [Fact]
        public void ImpressionDesPagesDemandeesSurLaFileCups()
        {
            string pdf = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            Directory.CreateDirectory(pdf);
            string[] avant = Directory.GetFiles(pdf);
            // Through ReportDocument.PrintToPrinter, bounds 2 and 2 give: the render splits at the
            // form feed into two pages, printing starts at page 2, the last page is min(2, 2) = 2,
            // so only pages[1] is drawn. 7 is PaperSource.Auto.
            Traiter(new Compagnon(new[] { "-iPDF" }), "@@IVCR @@Etat(" + etat + ") @@Parametre(Client,Imprime) @@PageDe(2) @@PageA(2) @@SourcePapier(7) @@RectoVerso\r\n");
            // With - as its output name, pdftotext writes the extracted text to standard output;
            // the quotes keep a path with spaces whole.
            string texte = Outils.Executer("pdftotext", "\"" + Outils.AttendreNouveauFichier(pdf, avant) + "\" -");
            Assert.Contains("Page 2 de Imprime", texte);
            Assert.DoesNotContain("Facture pour", texte);
        }

        [Fact]
        public void DialogueImprimerPagesCopiesEtSource()
        {
            Imprimer f = new Imprimer();
            // No page range is entered yet, so PageDe reads 0.
            Assert.Equal(0, f.PageDe);
            Control[] de = f.Controls.Find("txtDe", true), a = f.Controls.Find("txtA", true);
            de[0].Text = "2";
            // x is not a number, so PageA is expected to read 0 once the page range is chosen.
            a[0].Text = "x";
            ((RadioButton)f.Controls.Find("rbnPages", true)[0]).Checked = true;
            ((NumericUpDown)f.Controls.Find("nudCopies", true)[0]).Value = 3;
            // 4 is PaperSource.Manual, and the combo box is expected to show its French label.
            f.SourcePapier = 4;
            Assert.Equal(2, f.PageDe);
            Assert.Equal(0, f.PageA);
            Assert.Equal(3, f.Copies);
            Assert.Equal(4, f.SourcePapier);
            Assert.Equal("Bac d'alimentation manuelle", f.Controls.Find("cboSourcePapier", true)[0].Text);
        }

        [Fact]
        public void EcouteTcpUneDemandeParConnexionEtMenuDeLIcone()
        {
            int port = Outils.PortLibre();
            Compagnon c = new Compagnon(new[] { "-p" + port, "-s" });
            // The listening loop runs on its own thread; the test later expects it to end when
            // Quitter is clicked.
            Thread ecoute = new Thread(() => typeof(Compagnon).GetMethod("attendreConnexionTCP", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, null));
            ecoute.Start();
            // Un client qui rompt sa connexion (RST) n'arrête pas l'écoute des suivants.
            foreach (string client in new[] { "Rompu", "Tcp1", "Tcp2" })
            {
                string fichier = Path.Combine(dossier, client + ".txt");
                // The listener may not be up yet. Failures 0 to 19 are caught and each waits 250
                // ms, 5 seconds in all, and the 21st failure escapes the filter and fails the
                // test.
                for (int essai = 0; ; essai++)
                    try
                    {
                        using (TcpClient tcp = new TcpClient("127.0.0.1", port))
                        {
                            byte[] b = System.Text.Encoding.Default.GetBytes("@@IVCR @@Etat(" + etat + ") @@Parametre(Client," + client + ") @@Copies(0) @@Exporter(" + fichier + ")\r\n");
                            // For Rompu, only the first 6 bytes, "@@IVCR", are sent, so that
                            // request is cut short.
                            tcp.GetStream().Write(b, 0, client == "Rompu" ? 6 : b.Length);
                            if (client == "Rompu")
                            {
                                // Lingering with a zero timeout makes Close reset the connection
                                // rather than close it normally.
                                tcp.Client.LingerState = new LingerOption(true, 0);
                                tcp.Client.Close();
                            }
                        }
                        break;
                    }
                    catch (SocketException) when (essai < 20)
                    {
                        Thread.Sleep(250);
                    }
                if (client != "Rompu")
                    Assert.Contains("Facture pour " + client, File.ReadAllText(Outils.AttendreNouveauFichier(dossier, new string[0], client + ".txt")));
            }
            // L'écoute n'est ouverte qu'aux programmes de ce poste.
            TcpListener serveur = (TcpListener)typeof(Compagnon).GetField("serveurTCP", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);
            Assert.Equal(System.Net.IPAddress.Loopback, ((System.Net.IPEndPoint)serveur.LocalEndpoint).Address);
            NotifyIcon icone = (NotifyIcon)typeof(Compagnon).GetField("iconeNotification", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);
            // UICommandManager.EndInit builds this menu, turning the separator command into "-".
            Assert.Equal(new[] { "A propos de", "-", "Quitter" }, icone.ContextMenu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
            List<string> titres = new List<string>();
            using (Outils.Repondre(titres, DialogResult.OK))
                icone.ContextMenu.MenuItems[0].PerformClick();
            // The first item is expected to open one window whose title joins "A propos de" and
            // the companion's name.
            Assert.Equal(new[] { "A propos de Compagnon Impressions vers CR" }, titres);
            icone.ContextMenu.MenuItems[2].PerformClick();
            // Quitter must end the listening loop, so the thread has 10 seconds to finish.
            Assert.True(ecoute.Join(10000));
            Application.DoEvents();
        }
    }
}
