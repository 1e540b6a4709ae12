/*
 * About box whose label shows the application's product name, version and company on three lines;
 * its single OK button is both accept and cancel button, so Enter and Escape both close it.
 */
using System.Windows.Forms;

namespace CALRITRA.Compagnons.Partagees
{
	/// <summary>
	/// Boîte "A propos de" : produit, version et société du programme.
	/// </summary>
	public class AProposDe : Form
	{
		private Label lblProduit;
		private Button btnOk;

		public AProposDe()
		{
			InitializeComponent();
			this.Text = "A propos de " + Application.ProductName;
			this.lblProduit.Text = Application.ProductName + "\nVersion " + Application.ProductVersion + "\n" + Application.CompanyName;
		}

		private void InitializeComponent()
		{
			this.lblProduit = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblProduit
			// 
			this.lblProduit.Location = new System.Drawing.Point(12, 12);
			this.lblProduit.Name = "lblProduit";
			this.lblProduit.Size = new System.Drawing.Size(296, 56);
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(232, 76);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(76, 26);
			this.btnOk.Text = "OK";
			// 
			// AProposDe
			// 
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnOk;
			this.ClientSize = new System.Drawing.Size(320, 110);
			this.Controls.Add(this.lblProduit);
			this.Controls.Add(this.btnOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AProposDe";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}
	}
}
