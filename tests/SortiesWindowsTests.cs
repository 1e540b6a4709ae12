/*
 * Runs the companion through CompagnonTests.Traiter with command-line options and an input stream,
 * then checks the effects outside the process. These are the CUPS PDF queue, new files in the
 * user's PDF folder read with pdfinfo, rows in a SQLite database, and the log read through
 * Outils.LireJournal. xUnit creates a new instance for each test, so each test gets its own
 * temporary folder from the field initialiser.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using CALRITRA.Compagnons.ImpressionsVersCR;
using Mono.Data.Sqlite;
using Xunit;

namespace CALRITRA.Tests
{
    /// <summary>
    /// Impression brute, documents imprimés et instructions SQL du compagnon, par le stand-in natif
    /// et le stand-in OleDb, derrière la vérification de licence.
    /// </summary>
    public class SortiesWindowsTests
    {
        private string dossier = Outils.DossierTemporaire();

        /// <summary>
        /// Counts the PDF queue's jobs in all states, including completed ones, by counting lines
        /// that start with "PDF-". A submitted job therefore keeps raising the count after it
        /// finishes.
        /// </summary>
        private static int TravauxPdf()
        {
            return Regex.Matches(Outils.Executer("lpstat", "-W all -o PDF"), "^PDF-", RegexOptions.Multiline).Count;
        }

        [Fact]
        public void FluxBrutDevientUnTravailCups()
        {
            int avant = TravauxPdf();
            // With "-iPDF" the raw PostScript goes to the PDF printer, which must add exactly one
            // job.
            CompagnonTests.Traiter(new Compagnon(new[] { "-iPDF", "-s" }), "%!PS\nshowpage\n");
            Assert.Equal(avant + 1, TravauxPdf());
            // Le travail fini, son PDF ne se mêle pas à ceux des tests suivants.
            for (int essai = 0; essai < 120 && Outils.Executer("lpstat", "-o PDF").Trim() != ""; essai++)
                System.Threading.Thread.Sleep(250);
            // With an unknown printer name, the redirigerVersImprimante error must reach the log.
            CompagnonTests.Traiter(new Compagnon(new[] { "-iInconnue", "-s" }), "brut");
            Assert.Contains("Méthode redirigerVersImprimante\nLe nom de l'imprimante n'est pas valide.", Outils.LireJournal());
        }

        [Fact]
        public void DocumentImprimeOuErreurAuJournal()
        {
            string etat = Path.Combine(dossier, "Vide.rpt"), document = Path.Combine(dossier, "joint.txt");
            File.WriteAllText(etat, "Vide\n");
            File.WriteAllText(document, "Document joint imprime");
            string pdf = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            Directory.CreateDirectory(pdf);
            string[] avant = Directory.GetFiles(pdf);
            // One request with zero copies of the report and two documents: the first file exists,
            // the second does not.
            CompagnonTests.Traiter(new Compagnon(new[] { "-s" }), "@@IVCR @@Etat(" + etat + ") @@Copies(0) @@ImprimerDocument(" + document + ") @@ImprimerDocument(" + dossier + "/absent.txt)\r\n");
            // Waits for a new file matching *joint* that was not in the earlier listing, then
            // checks that its PDF title is the printed document's path.
            Assert.Contains("Title:           (" + document + ")", Outils.Executer("pdfinfo", "\"" + Outils.AttendreNouveauFichier(pdf, avant, "*joint*") + "\""));
            // The missing file is logged with error code 2 and its path in backslash form, so
            // /tmp/x becomes \tmp\x.
            Assert.Contains("Méthode ImprimerDocuments - Erreur (2)\n" + dossier.Replace("/", "\\") + "\\absent.txt", Outils.LireJournal());
        }

        [Fact]
        public void InstructionSqlSurSqliteEtConnexionEnEchecMasquee()
        {
            string bd = Path.Combine(dossier, "ventes.db"), etat = Path.Combine(dossier, "Vide.rpt");
            File.WriteAllText(etat, "Vide\n");
            SqliteConnection.CreateFile(bd);
            using (SqliteConnection c = new SqliteConnection("Data Source=" + bd))
            {
                c.Open();
                new SqliteCommand("CREATE TABLE Clients (Id INTEGER, Nom TEXT); INSERT INTO Clients VALUES (1, 'A'), (2, 'A');", c).ExecuteNonQuery();
            }
            // The first connection string names SQLOLEDB but points at the SQLite file. The
            // expected "B" shows that upper{'b'} runs as upper('b'). The second points at a
            // missing database, so its DELETE must not touch Clients.
            CompagnonTests.Traiter(new Compagnon(new[] { "-s" }), "@@IVCR @@Etat(" + etat + ") @@Copies(0) @@InstructionSQL(Provider=SQLOLEDB;Data Source=" + bd + ";Password=pw,UPDATE Clients SET Nom = upper{'b'} WHERE Id = 2)\r\n"
                + "@@IVCR @@Etat(" + etat + ") @@Copies(0) @@InstructionSQL(Data Source=" + dossier + "/absente.db;Password=secret,DELETE FROM Clients)\r\n");
            using (SqliteConnection c = new SqliteConnection("Data Source=" + bd))
            {
                c.Open();
                // Ordering by Id gives "A|B": row 1 is unchanged, row 2 is updated, and no row is
                // deleted.
                Assert.Equal("A|B", Convert.ToString(new SqliteCommand("SELECT group_concat(Nom, '|') FROM (SELECT Nom FROM Clients ORDER BY Id)", c).ExecuteScalar()));
            }
            string traces = Outils.LireJournal();
            Assert.Contains("Méthode ExecuterInstructionsSQL", traces);
            // The failed connection is logged with its password replaced by four asterisks.
            Assert.Contains("absente.db;Password=****,DELETE FROM Clients", traces);
            Assert.DoesNotContain("secret", traces);
        }
    }
}
