/*
 * Activation dialog that prefills the installation code from the license's custom data and the
 * server field from the first license server, trimmed at its last slash. Callers read the public
 * cecInstallationCode and tbURLActivationServer after closing; the server field stays disabled
 * until the checkbox is ticked.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using Desaware.MachineLicense20;

namespace CALRITRA.Utilities
{
	/// <summary>
	/// Zone de saisie du code d'installation.
	/// </summary>
	public class CodeEntryControl : TextBox
	{
		public string InstallCode
		{
			// Trim keeps surrounding spaces out of the code, so a blank field returns "", the
			// evaluation case named by the label.
			get { return this.Text.Trim(); }
			set { this.Text = value; }
		}
	}

	/// <summary>
	/// Dialogue d'activation : code d'installation (vide pour une évaluation) et, au besoin, un
	/// autre serveur d'activation.
	/// </summary>
	public class fActivation : Form
	{
		private Label lblCode;
		public CodeEntryControl cecInstallationCode;
		private CheckBox chkAutreServeur;
		public TextBox tbURLActivationServer;
		private Button btnOk;
		private Button btnAnnuler;

		public fActivation(StringDictionary customData, ClientLicense clientLicense)
		{
			InitializeComponent();
			if (customData != null && customData["installation_code"] != null)
				cecInstallationCode.InstallCode = customData["installation_code"];
			string url = clientLicense.LicenseServers[0];
			// The text after the last '/' is dropped: "a/b/Activator.asmx" becomes "a/b".
			tbURLActivationServer.Text = url.Substring(0, url.LastIndexOf('/'));
		}

		private void InitializeComponent()
		{
			this.lblCode = new System.Windows.Forms.Label();
			this.cecInstallationCode = new CodeEntryControl();
			this.chkAutreServeur = new System.Windows.Forms.CheckBox();
			this.tbURLActivationServer = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnAnnuler = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblCode
			// 
			this.lblCode.Location = new System.Drawing.Point(8, 8);
			this.lblCode.Name = "lblCode";
			this.lblCode.Size = new System.Drawing.Size(380, 16);
			this.lblCode.Text = "Code d'installation (laissez vide pour une évaluation) :";
			// 
			// cecInstallationCode
			// 
			this.cecInstallationCode.Location = new System.Drawing.Point(8, 28);
			this.cecInstallationCode.Name = "cecInstallationCode";
			this.cecInstallationCode.Size = new System.Drawing.Size(380, 20);
			this.cecInstallationCode.TabIndex = 0;
			// 
			// chkAutreServeur
			// 
			this.chkAutreServeur.Location = new System.Drawing.Point(8, 56);
			this.chkAutreServeur.Name = "chkAutreServeur";
			this.chkAutreServeur.Size = new System.Drawing.Size(380, 20);
			this.chkAutreServeur.TabIndex = 1;
			this.chkAutreServeur.Text = "Utiliser un autre serveur d'activation";
			this.chkAutreServeur.CheckedChanged += new System.EventHandler(this.chkAutreServeur_CheckedChanged);
			// 
			// tbURLActivationServer
			// 
			this.tbURLActivationServer.Enabled = false;
			this.tbURLActivationServer.Location = new System.Drawing.Point(8, 80);
			this.tbURLActivationServer.Name = "tbURLActivationServer";
			this.tbURLActivationServer.Size = new System.Drawing.Size(380, 20);
			this.tbURLActivationServer.TabIndex = 2;
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Image = Properties.Resources.Symbol_Check;
			this.btnOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnOk.Location = new System.Drawing.Point(232, 112);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(76, 26);
			this.btnOk.TabIndex = 3;
			this.btnOk.Text = "OK";
			// 
			// btnAnnuler
			// 
			this.btnAnnuler.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnAnnuler.Image = Properties.Resources.Symbol_Delete;
			this.btnAnnuler.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnAnnuler.Location = new System.Drawing.Point(312, 112);
			this.btnAnnuler.Name = "btnAnnuler";
			this.btnAnnuler.Size = new System.Drawing.Size(76, 26);
			this.btnAnnuler.TabIndex = 4;
			this.btnAnnuler.Text = "Annuler";
			// 
			// fActivation
			// 
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnAnnuler;
			this.ClientSize = new System.Drawing.Size(396, 146);
			this.Controls.AddRange(new System.Windows.Forms.Control[] { this.lblCode, this.cecInstallationCode, this.chkAutreServeur, this.tbURLActivationServer, this.btnOk, this.btnAnnuler });
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "fActivation";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Activation de la licence";
			this.ResumeLayout(false);
		}

		private void chkAutreServeur_CheckedChanged(object sender, EventArgs e)
		{
			tbURLActivationServer.Enabled = chkAutreServeur.Checked;
		}
	}
}
