/*
 * Read-only window listing the activation code of the BASE module's licensing client, followed by
 * one "Name : Value" line for each non-null identifier from GetSystemData. CRLF separators put
 * each entry on its own line in the multiline box, for the user to copy before closing with
 * Terminer.
 */
using System.Windows.Forms;
using Desaware.MachineLicense20;

namespace CALRITRA.Utilities
{
	/// <summary>
	/// Assistant d'activation manuelle d'une licence temporaire : le code d'activation du module de
	/// base et les identifiants de ce poste, à transmettre pour obtenir la licence.
	/// </summary>
	public class fManualActivationAssistant : Form
	{
		private Label lblExplication;
		private TextBox tbDonnees;
		private Button btnTerminer;

		public fManualActivationAssistant()
		{
			InitializeComponent();
			LicensingClient lc = ProductModules.Instance.GetModuleByCode("BASE").ApplicationLicensingClient;
			string donnees = "Code d'activation : " + lc.ActivationCode + "\r\n";
			foreach (SystemIdentifiers si in lc.GetSystemData())
				if (si != null)
					donnees += si.Name + " : " + si.Value + "\r\n";
			tbDonnees.Text = donnees;
		}

		private void InitializeComponent()
		{
			this.lblExplication = new System.Windows.Forms.Label();
			this.tbDonnees = new System.Windows.Forms.TextBox();
			this.btnTerminer = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblExplication
			// 
			this.lblExplication.Location = new System.Drawing.Point(8, 8);
			this.lblExplication.Name = "lblExplication";
			this.lblExplication.Size = new System.Drawing.Size(420, 32);
			this.lblExplication.Text = "Transmettez ces informations au service d'activation pour recevoir votre licence :";
			// 
			// tbDonnees
			// 
			this.tbDonnees.Location = new System.Drawing.Point(8, 44);
			this.tbDonnees.Multiline = true;
			this.tbDonnees.Name = "tbDonnees";
			this.tbDonnees.ReadOnly = true;
			this.tbDonnees.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbDonnees.Size = new System.Drawing.Size(420, 150);
			// 
			// btnTerminer
			// 
			this.btnTerminer.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnTerminer.Image = Properties.Resources.Green_Forward;
			this.btnTerminer.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnTerminer.Location = new System.Drawing.Point(340, 202);
			this.btnTerminer.Name = "btnTerminer";
			this.btnTerminer.Size = new System.Drawing.Size(88, 26);
			this.btnTerminer.Text = "Terminer";
			// 
			// fManualActivationAssistant
			// 
			this.AcceptButton = this.btnTerminer;
			this.ClientSize = new System.Drawing.Size(436, 236);
			this.Controls.Add(this.lblExplication);
			this.Controls.Add(this.tbDonnees);
			this.Controls.Add(this.btnTerminer);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "fManualActivationAssistant";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Assistant d'activation manuelle";
			this.ResumeLayout(false);
		}
	}
}
