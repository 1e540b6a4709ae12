// Stand-in de CrystalDecisions.CrystalReports.Engine : un moteur d'états en texte brut.
// Format d'un état, un fichier texte lu ligne à ligne :
//   PARAMETRE Nom Type Défaut   déclare un paramètre, Type Texte ou Nombre, et sa valeur par défaut ;
//   TABLE Emplacement           déclare une table, rendue avec son serveur, sa base et son utilisateur ;
//   SOUSETAT Nom Fichier        déclare un sous-état (chemin relatif au dossier de l'état), rendu à sa place ;
//   toute autre ligne est du texte, où {?Nom} marque la valeur d'un paramètre, à valeur unique : la
//   dernière de ses valeurs courantes (un paramètre non déclaré est du texte sans défaut) ; le caractère saut de page (\f) sépare les pages.
// Le rendu est ce texte, paramètres, tables et sous-états remplis ; ExportToDisk l'écrit dans le
// fichier demandé, PrintToPrinter l'imprime par System.Drawing.Printing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using CrystalDecisions.Shared;
using PaperSource = CrystalDecisions.Shared.PaperSource;
using PaperSize = CrystalDecisions.Shared.PaperSize;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ParameterFieldDefinition
    {
        internal bool Nombre;

        public string Name { get; internal set; }
        public ParameterValues CurrentValues { get; internal set; } = new ParameterValues();
        public ParameterValues DefaultValues { get; } = new ParameterValues();
    }

    public class ParameterFieldDefinitions : List<ParameterFieldDefinition>
    {
        public ParameterFieldDefinition this[string nom]
        {
            get
            {
                ParameterFieldDefinition p = Find(x => x.Name.Equals(nom, StringComparison.OrdinalIgnoreCase));
                if (p == null)
                    throw new ArgumentException("Paramètre <" + nom + "> inconnu de l'état.");
                return p;
            }
        }
    }

    public class DataDefinition
    {
        public ParameterFieldDefinitions ParameterFields { get; } = new ParameterFieldDefinitions();
    }

    public class Table
    {
        private TableLogOnInfo logOnInfo = new TableLogOnInfo();

        public string Location { get; set; }
        public TableLogOnInfo LogOnInfo { get { return logOnInfo; } }

        public void ApplyLogOnInfo(TableLogOnInfo info)
        {
            logOnInfo = info;
        }
    }

    public class Database
    {
        public List<Table> Tables { get; } = new List<Table>();
    }

    public class ReportObject
    {
    }

    public class SubreportObject : ReportObject
    {
        internal ReportDocument Etat;

        public string SubreportName { get; internal set; }

        public ReportDocument OpenSubreport(string nom)
        {
            return Etat.SousEtats[nom];
        }
    }

    public class ReportDefinition
    {
        public List<ReportObject> ReportObjects { get; } = new List<ReportObject>();
    }

    public class PrintOptions
    {
        public string PrinterName { get; set; }
        public PaperSource PaperSource { get; set; } = PaperSource.Auto;
        public PaperSize PaperSize { get; set; }
        public PrinterDuplex PrinterDuplex { get; set; }
    }

    public class ReportDocument : IDisposable
    {
        private string[] lignes;
        internal Dictionary<string, ReportDocument> SousEtats = new Dictionary<string, ReportDocument>(StringComparer.OrdinalIgnoreCase);

        public string FilePath { get; private set; }
        /// <summary>
        /// Always false in this stub, whatever the file holds; in Crystal Reports it tells whether
        /// the loaded report carries saved data.
        /// </summary>
        public bool HasSavedData { get { return false; } }
        public DataDefinition DataDefinition { get; private set; } = new DataDefinition();
        public Database Database { get; private set; } = new Database();
        public ReportDefinition ReportDefinition { get; private set; } = new ReportDefinition();
        public PrintOptions PrintOptions { get; } = new PrintOptions();

        /// <summary>Le mot-clé d'une ligne qui déclare un paramètre, une table ou un sous-état ; sinon null.</summary>
        private static string Declaration(string[] mots)
        {
            int minimum = mots[0] == "TABLE" ? 2 : mots[0] == "PARAMETRE" || mots[0] == "SOUSETAT" ? 3 : int.MaxValue;
            return mots.Length >= minimum ? mots[0] : null;
        }

        public void Load(string chemin)
        {
            lignes = File.ReadAllLines(chemin);
            FilePath = chemin;
            foreach (string ligne in lignes)
            {
                string[] mots = ligne.Split(new[] { ' ' }, 4);
                string declaration = Declaration(mots);
                if (declaration == "PARAMETRE")
                {
                    ParameterFieldDefinition p = new ParameterFieldDefinition { Name = mots[1], Nombre = mots[2] == "Nombre" };
                    p.DefaultValues.Add(new ParameterDiscreteValue { Value = mots.Length > 3 ? mots[3] : "" });
                    DataDefinition.ParameterFields.Add(p);
                }
                else if (declaration == "TABLE")
                    Database.Tables.Add(new Table { Location = ligne.Substring(6) });
                else if (declaration == "SOUSETAT")
                {
                    ReportDocument sousEtat = new ReportDocument();
                    sousEtat.Load(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(chemin)), ligne.Substring(10 + mots[1].Length)));
                    SousEtats[mots[1]] = sousEtat;
                    ReportDefinition.ReportObjects.Add(new SubreportObject { SubreportName = mots[1], Etat = this });
                }
                else
                    foreach (Match m in Regex.Matches(ligne, "\\{\\?([^}]+)\\}"))
                        if (!DataDefinition.ParameterFields.Exists(x => x.Name.Equals(m.Groups[1].Value, StringComparison.OrdinalIgnoreCase)))
                            DataDefinition.ParameterFields.Add(new ParameterFieldDefinition { Name = m.Groups[1].Value });
            }
        }

        /// <summary>
        /// Only the text lines are read again here: the parameters, tables and subreports found by
        /// Load stay, and no data is fetched. In Crystal Reports, Refresh retrieves the report's
        /// data anew.
        /// </summary>
        public void Refresh()
        {
            lignes = File.ReadAllLines(FilePath);
        }

        public void SetParameterValue(string nom, object valeur)
        {
            ParameterFieldDefinition p = DataDefinition.ParameterFields[nom];
            ParameterValues valeurs = valeur as ParameterValues;
            if (valeurs == null)
                valeurs = new ParameterValues { valeur as ParameterValue ?? new ParameterDiscreteValue { Value = valeur } };
            if (p.Nombre)
                foreach (ParameterDiscreteValue v in valeurs)
                    double.Parse(Convert.ToString(v.Value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            p.CurrentValues = valeurs;
        }

        /// <summary>Le texte de l'état, paramètres, tables et sous-états remplis.</summary>
        internal string Rendu()
        {
            StringBuilder sb = new StringBuilder();
            int table = 0;
            foreach (string ligne in lignes)
            {
                string[] mots = ligne.Split(new[] { ' ' }, 4);
                string declaration = Declaration(mots);
                if (declaration == "PARAMETRE")
                    continue;
                if (declaration == "TABLE")
                {
                    Table t = Database.Tables[table++];
                    ConnectionInfo ci = t.LogOnInfo.ConnectionInfo;
                    sb.AppendLine("Table " + t.Location + " : serveur " + ci.ServerName + ", base " + ci.DatabaseName + ", utilisateur " + ci.UserID);
                }
                else if (declaration == "SOUSETAT")
                    sb.Append(SousEtats[mots[1]].Rendu());
                else
                    sb.AppendLine(Regex.Replace(ligne, "\\{\\?([^}]+)\\}", m =>
                    {
                        ParameterValues v = DataDefinition.ParameterFields[m.Groups[1].Value].CurrentValues;
                        return v.Count == 0 ? "" : Convert.ToString(((ParameterDiscreteValue)v[v.Count - 1]).Value);
                    }));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The format argument is ignored in this stub, which always writes the plain-text render;
        /// Crystal Reports writes the file in the requested format, such as PDF, Word or Excel.
        /// </summary>
        public void ExportToDisk(ExportFormatType format, string fichier)
        {
            File.WriteAllText(fichier, Rendu());
        }

        /// <summary>
        /// Pages here are the pieces of the text render between form feeds, drawn in a 10-point
        /// monospace font on the margin area, while Crystal Reports prints the report's own layout.
        /// As in Crystal Reports, 0 for the first or last page means from the start or to the end.
        /// </summary>
        public void PrintToPrinter(int copies, bool assemblees, int pageDe, int pageA)
        {
            string[] pages = Rendu().Split('\f');
            int page = pageDe > 0 ? pageDe : 1;
            int derniere = pageA > 0 ? Math.Min(pageA, pages.Length) : pages.Length;
            PrintDocument pd = new PrintDocument();
            pd.DocumentName = Path.GetFileName(FilePath);
            if (!string.IsNullOrEmpty(PrintOptions.PrinterName))
                pd.PrinterSettings.PrinterName = PrintOptions.PrinterName;
            if (!pd.PrinterSettings.IsValid)
                throw new InvalidPrinterException(pd.PrinterSettings);
            pd.PrinterSettings.Copies = (short)copies;
            pd.PrinterSettings.Collate = assemblees;
            foreach (System.Drawing.Printing.PaperSource s in pd.PrinterSettings.PaperSources)
                if (s.RawKind == (int)PrintOptions.PaperSource)
                    pd.DefaultPageSettings.PaperSource = s;
            foreach (System.Drawing.Printing.PaperSize s in pd.PrinterSettings.PaperSizes)
                if (PrintOptions.PaperSize != PaperSize.DefaultPaperSize && s.RawKind == (int)PrintOptions.PaperSize)
                    pd.DefaultPageSettings.PaperSize = s;
            if (PrintOptions.PrinterDuplex != PrinterDuplex.Default)
                pd.PrinterSettings.Duplex = PrintOptions.PrinterDuplex == PrinterDuplex.Simplex ? Duplex.Simplex : PrintOptions.PrinterDuplex == PrinterDuplex.Vertical ? Duplex.Vertical : Duplex.Horizontal;
            using (Font police = new Font(FontFamily.GenericMonospace, 10))
            {
                pd.PrintPage += delegate (object o, PrintPageEventArgs e)
                {
                    e.Graphics.DrawString(pages[page - 1], police, Brushes.Black, e.MarginBounds);
                    page++;
                    e.HasMorePages = page <= derniere;
                };
                pd.Print();
            }
        }

        public void Close()
        {
            lignes = new string[0];
            FilePath = null;
            SousEtats.Clear();
            DataDefinition = new DataDefinition();
            Database = new Database();
            ReportDefinition = new ReportDefinition();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
