/*
 * Information panel with two logo boxes and four read-only fields, filled by the caller through
 * the public members; rows sit 32 pixels apart, so row 2 puts its label at y 76 and its field at y
 * 72. It has no button or control box, so closing it is up to the code that shows it.
 */
using System.Windows.Forms;

namespace CALRITRA.Utilities
{
	/// <summary>
	/// Panneau d'information sur la licence du module de base, affiché au démarrage.
	/// </summary>
	public class fShowLicensesInfo : Form
	{
		public TextBox tbBaseProduct;
		public TextBox tbVersion;
		public TextBox tbLicenseType;
		public TextBox tbActivationMode;
		public PictureBox pbEditorLogo;
		public PictureBox pbLineLogo;

		public fShowLicensesInfo()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.pbEditorLogo = new System.Windows.Forms.PictureBox();
			this.pbLineLogo = new System.Windows.Forms.PictureBox();
			this.tbBaseProduct = new System.Windows.Forms.TextBox();
			this.tbVersion = new System.Windows.Forms.TextBox();
			this.tbLicenseType = new System.Windows.Forms.TextBox();
			this.tbActivationMode = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// pbEditorLogo, pbLineLogo
			// 
			this.pbEditorLogo.Location = new System.Drawing.Point(8, 8);
			this.pbEditorLogo.Size = new System.Drawing.Size(64, 64);
			this.pbEditorLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pbLineLogo.Location = new System.Drawing.Point(8, 80);
			this.pbLineLogo.Size = new System.Drawing.Size(64, 64);
			this.pbLineLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.Controls.Add(this.pbEditorLogo);
			this.Controls.Add(this.pbLineLogo);
			// 
			// tbBaseProduct, tbVersion, tbLicenseType, tbActivationMode et leurs libellés
			// 
			string[] libelles = { "Produit :", "Version :", "Type de licence :", "Mode d'activation :" };
			TextBox[] zones = { this.tbBaseProduct, this.tbVersion, this.tbLicenseType, this.tbActivationMode };
			for (int i = 0; i < zones.Length; i++)
			{
				Label lbl = new Label();
				lbl.Location = new System.Drawing.Point(80, 12 + i * 32);
				lbl.Size = new System.Drawing.Size(110, 16);
				lbl.Text = libelles[i];
				zones[i].Location = new System.Drawing.Point(192, 8 + i * 32);
				zones[i].ReadOnly = true;
				zones[i].Size = new System.Drawing.Size(220, 20);
				this.Controls.Add(lbl);
				this.Controls.Add(zones[i]);
			}
			// 
			// fShowLicensesInfo
			// 
			this.ClientSize = new System.Drawing.Size(420, 152);
			this.ControlBox = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "fShowLicensesInfo";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Information sur la licence";
			this.ResumeLayout(false);
		}
	}
}
