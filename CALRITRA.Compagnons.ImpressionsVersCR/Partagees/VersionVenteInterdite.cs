/*
 * Notice dialog that appends Compagnon.TexteVersionEvaluation to its evaluation text. OK is only
 * the accept button: no CancelButton is set, so Escape is not mapped to it.
 */
using System.Windows.Forms;
using CALRITRA.Compagnons.ImpressionsVersCR;

namespace CALRITRA.Compagnons.Partagees
{
	/// <summary>
	/// Avis : cette copie d'évaluation n'est pas destinée à la vente.
	/// </summary>
	public class VersionVenteInterdite : Form
	{
		private Label lblAvis;
		private Button btnOk;

		public VersionVenteInterdite()
		{
			InitializeComponent();
			this.Text = Application.ProductName;
			this.lblAvis.Text = "Version d'évaluation, vente interdite : " + Compagnon.TexteVersionEvaluation;
		}

		private void InitializeComponent()
		{
			this.lblAvis = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblAvis
			// 
			this.lblAvis.Location = new System.Drawing.Point(12, 12);
			this.lblAvis.Name = "lblAvis";
			this.lblAvis.Size = new System.Drawing.Size(296, 56);
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(232, 76);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(76, 26);
			this.btnOk.Text = "OK";
			// 
			// VersionVenteInterdite
			// 
			this.AcceptButton = this.btnOk;
			this.ClientSize = new System.Drawing.Size(320, 110);
			this.Controls.Add(this.lblAvis);
			this.Controls.Add(this.btnOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "VersionVenteInterdite";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}
	}
}
