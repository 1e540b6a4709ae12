// Stand-in de CrystalDecisions.Windows.Forms.CrystalReportViewer : affiche le rendu texte de l'état.
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;

namespace CrystalDecisions.Windows.Forms
{
    public class CrystalReportViewer : UserControl
    {
        private TextBox texte = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 10) };
        private object reportSource;

        public CrystalReportViewer()
        {
            Controls.Add(texte);
        }

        public object ReportSource
        {
            get { return reportSource; }
            set
            {
                reportSource = value;
                ReportDocument etat = value as ReportDocument;
                // A report path given as a string shows nothing here, while the real viewer opens
                // it.
                texte.Text = etat == null ? "" : etat.Rendu().Replace("\f", "\n---\n").Replace("\r\n", "\n").Replace("\n", "\r\n");
            }
        }
    }
}
