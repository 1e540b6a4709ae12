/*
 * Fills one list row per module in ProductModules.Instance with its description and version, plus
 * the license type, activation mode and status of its licensing client, each enum name translated
 * to French by LicensingClient.WordTranslation.
 */
using System.Windows.Forms;

namespace CALRITRA.Utilities
{
	/// <summary>
	/// Résumé des licences de chaque module du produit.
	/// </summary>
	public class fLicensesSummary : Form
	{
		private ListView lvModules;
		private Button btnFermer;

		public fLicensesSummary()
		{
			InitializeComponent();
			foreach (ModuleLicense m in ProductModules.Instance)
			{
				LicensingClient lc = m.ApplicationLicensingClient;
				lvModules.Items.Add(new ListViewItem(new string[] {
					m.ApplicationDescription,
					m.ApplicationVersion,
					LicensingClient.WordTranslation("French", lc.LicenseType.ToString()),
					LicensingClient.WordTranslation("French", lc.ActivationMode.ToString()),
					LicensingClient.WordTranslation("French", lc.Status.ToString()) }));
			}
		}

		private void InitializeComponent()
		{
			this.lvModules = new System.Windows.Forms.ListView();
			this.btnFermer = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lvModules
			// 
			this.lvModules.Columns.Add("Module", 180);
			this.lvModules.Columns.Add("Version", 70);
			this.lvModules.Columns.Add("Type de licence", 100);
			this.lvModules.Columns.Add("Mode d'activation", 110);
			this.lvModules.Columns.Add("Statut", 80);
			this.lvModules.FullRowSelect = true;
			this.lvModules.Location = new System.Drawing.Point(8, 8);
			this.lvModules.Name = "lvModules";
			this.lvModules.Size = new System.Drawing.Size(548, 180);
			this.lvModules.View = System.Windows.Forms.View.Details;
			// 
			// btnFermer
			// 
			this.btnFermer.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnFermer.Location = new System.Drawing.Point(476, 196);
			this.btnFermer.Name = "btnFermer";
			this.btnFermer.Size = new System.Drawing.Size(80, 26);
			this.btnFermer.Text = "Fermer";
			// 
			// fLicensesSummary
			// 
			this.AcceptButton = this.btnFermer;
			this.CancelButton = this.btnFermer;
			this.ClientSize = new System.Drawing.Size(564, 230);
			this.Controls.Add(this.lvModules);
			this.Controls.Add(this.btnFermer);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "fLicensesSummary";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Résumé des licences";
			this.ResumeLayout(false);
		}
	}
}
