/*
 * Shows a Crystal Reports document in a maximized viewer with Print and Export buttons, both of
 * which hand the report to the Compagnon given to the constructor. Printing sets the printer
 * output mode and printer name, then prints one copy, and only when that succeeds does it run the
 * companion's SQL statements and then its document printing.
 */
using System;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;

namespace CALRITRA.Compagnons.ImpressionsVersCR
{
	/// <summary>
	/// Aperçu de l'état demandé par @@Apercu, d'où il peut être imprimé ou exporté.
	/// </summary>
	public class Apercu : Form
	{
		private ReportDocument etatCR;
		private Compagnon compagnon;
		private ToolStrip tsBarre;
		private ToolStripButton btnImprimer;
		private ToolStripButton btnExporter;
		private CrystalDecisions.Windows.Forms.CrystalReportViewer crvEtat;

		public Apercu(ReportDocument etatCR, Compagnon compagnon)
		{
			this.etatCR = etatCR;
			this.compagnon = compagnon;
			InitializeComponent();
			// The title joins the product name and the report's FilePath, so the constructor
			// expects a loaded, non-null report.
			this.Text = Application.ProductName + " - " + etatCR.FilePath;
			this.crvEtat.ReportSource = etatCR;
		}

		private void InitializeComponent()
		{
			this.tsBarre = new System.Windows.Forms.ToolStrip();
			this.btnImprimer = new System.Windows.Forms.ToolStripButton();
			this.btnExporter = new System.Windows.Forms.ToolStripButton();
			this.crvEtat = new CrystalDecisions.Windows.Forms.CrystalReportViewer();
			this.tsBarre.SuspendLayout();
			this.SuspendLayout();
			// 
			// tsBarre
			// 
			this.tsBarre.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.btnImprimer, this.btnExporter });
			this.tsBarre.Name = "tsBarre";
			// 
			// btnImprimer
			// 
			this.btnImprimer.Name = "btnImprimer";
			this.btnImprimer.Text = "Imprimer";
			this.btnImprimer.Click += new System.EventHandler(this.btnImprimer_Click);
			// 
			// btnExporter
			// 
			this.btnExporter.Name = "btnExporter";
			this.btnExporter.Text = "Exporter";
			this.btnExporter.Click += new System.EventHandler(this.btnExporter_Click);
			// 
			// crvEtat
			// 
			this.crvEtat.Dock = System.Windows.Forms.DockStyle.Fill;
			this.crvEtat.Name = "crvEtat";
			// 
			// Apercu
			// 
			this.ClientSize = new System.Drawing.Size(640, 480);
			this.Controls.Add(this.crvEtat);
			this.Controls.Add(this.tsBarre);
			this.Name = "Apercu";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.tsBarre.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void btnImprimer_Click(object sender, EventArgs e)
		{
			try
			{
				compagnon.DefinirModeSortie(etatCR, Compagnon.IVCRModeSortie.Imprimante);
				etatCR.PrintOptions.PrinterName = compagnon.NomImprimante;
				etatCR.PrintToPrinter(1, false, 0, 0);
			}
			catch (Exception excep)
			{
				MessageBox.Show(excep.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Returning here skips ExecuterInstructionsSQL and ImprimerDocuments, so they run
				// only after a print call that did not throw.
				return;
			}
			compagnon.ExecuterInstructionsSQL();
			compagnon.ImprimerDocuments();
		}

		private void btnExporter_Click(object sender, EventArgs e)
		{
			compagnon.Exporter(etatCR);
		}
	}
}
