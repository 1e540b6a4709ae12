/*
 * Collects print options in a modal dialog: the printer, all pages or a page range, the number of
 * copies and the paper source. The constructor fills the printer list from
 * PrinterSettings.InstalledPrinters. The OK and Cancel buttons carry the dialog result, and OK and
 * Cancel also answer Enter and Escape. After ShowDialog returns, the caller reads the public
 * properties, which turn the control contents into plain values. Typing in either page box
 * switches the range to "Pages".
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Printing;

using CALRITRA.Compagnons.Partagees;

namespace CALRITRA.Compagnons.ImpressionsVersCR
{
    /// <summary> 
	/// Summary description for Imprimer.
	/// </summary>
	public class Imprimer : System.Windows.Forms.Form
	{
		internal System.Windows.Forms.GroupBox gbxCopies;
		internal System.Windows.Forms.NumericUpDown nudCopies;
		internal System.Windows.Forms.Label lblCopies;
		internal System.Windows.Forms.GroupBox gbxZoneImpression;
		internal System.Windows.Forms.TextBox txtA;
		internal System.Windows.Forms.Label lblA;
		internal System.Windows.Forms.TextBox txtDe;
		internal System.Windows.Forms.Label lblDe;
		internal System.Windows.Forms.RadioButton rbnPages;
		internal System.Windows.Forms.RadioButton rbnTout;
		internal System.Windows.Forms.Button btnAnnuler;
		internal System.Windows.Forms.Button btnOk;
		internal System.Windows.Forms.Label lblImprimante;
		internal System.Windows.Forms.ComboBox cboImprimante;
		private System.Windows.Forms.GroupBox gbxSourcePapier;
		private System.Windows.Forms.ComboBox cboSourcePapier;
		/// <summary>
		/// InitializeComponent never assigns this, so it stays null and Dispose skips it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Imprimer()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Lists printers installed when the dialog is built; with none, the list and
			// NomImprimante stay empty.
			foreach(string strNom in PrinterSettings.InstalledPrinters)
			{
				cboImprimante.Items.Add(strNom);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Imprimer));
			this.gbxCopies = new System.Windows.Forms.GroupBox();
			this.nudCopies = new System.Windows.Forms.NumericUpDown();
			this.lblCopies = new System.Windows.Forms.Label();
			this.gbxZoneImpression = new System.Windows.Forms.GroupBox();
			this.txtA = new System.Windows.Forms.TextBox();
			this.lblA = new System.Windows.Forms.Label();
			this.txtDe = new System.Windows.Forms.TextBox();
			this.lblDe = new System.Windows.Forms.Label();
			this.rbnPages = new System.Windows.Forms.RadioButton();
			this.rbnTout = new System.Windows.Forms.RadioButton();
			this.btnAnnuler = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.lblImprimante = new System.Windows.Forms.Label();
			this.cboImprimante = new System.Windows.Forms.ComboBox();
			this.gbxSourcePapier = new System.Windows.Forms.GroupBox();
			this.cboSourcePapier = new System.Windows.Forms.ComboBox();
			this.gbxCopies.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudCopies)).BeginInit();
			this.gbxZoneImpression.SuspendLayout();
			this.gbxSourcePapier.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbxCopies
			// 
			this.gbxCopies.Controls.Add(this.nudCopies);
			this.gbxCopies.Controls.Add(this.lblCopies);
			this.gbxCopies.Location = new System.Drawing.Point(196, 32);
			this.gbxCopies.Name = "gbxCopies";
			this.gbxCopies.Size = new System.Drawing.Size(112, 64);
			this.gbxCopies.TabIndex = 3;
			this.gbxCopies.TabStop = false;
			this.gbxCopies.Text = "Copies";
			// 
			// nudCopies
			// 
			this.nudCopies.Location = new System.Drawing.Point(8, 36);
			this.nudCopies.Minimum = new System.Decimal(new int[] {
																	  1,
																	  0,
																	  0,
																	  0});
			this.nudCopies.Name = "nudCopies";
			this.nudCopies.Size = new System.Drawing.Size(40, 20);
			this.nudCopies.TabIndex = 1;
			this.nudCopies.Value = new System.Decimal(new int[] {
																	1,
																	0,
																	0,
																	0});
			// 
			// lblCopies
			// 
			this.lblCopies.AutoSize = true;
			this.lblCopies.Location = new System.Drawing.Point(8, 20);
			this.lblCopies.Name = "lblCopies";
			this.lblCopies.Size = new System.Drawing.Size(102, 16);
			this.lblCopies.TabIndex = 0;
			this.lblCopies.Text = "Nombre de &copies :";
			// 
			// gbxZoneImpression
			// 
			this.gbxZoneImpression.Controls.Add(this.txtA);
			this.gbxZoneImpression.Controls.Add(this.lblA);
			this.gbxZoneImpression.Controls.Add(this.txtDe);
			this.gbxZoneImpression.Controls.Add(this.lblDe);
			this.gbxZoneImpression.Controls.Add(this.rbnPages);
			this.gbxZoneImpression.Controls.Add(this.rbnTout);
			this.gbxZoneImpression.Location = new System.Drawing.Point(4, 32);
			this.gbxZoneImpression.Name = "gbxZoneImpression";
			this.gbxZoneImpression.Size = new System.Drawing.Size(188, 64);
			this.gbxZoneImpression.TabIndex = 2;
			this.gbxZoneImpression.TabStop = false;
			this.gbxZoneImpression.Text = "Zone d\'impression";
			// 
			// txtA
			// 
			this.txtA.Location = new System.Drawing.Point(148, 36);
			this.txtA.Name = "txtA";
			this.txtA.Size = new System.Drawing.Size(32, 20);
			this.txtA.TabIndex = 5;
			this.txtA.Text = "";
			this.txtA.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtDe_KeyPress);
			// 
			// lblA
			// 
			this.lblA.AutoSize = true;
			this.lblA.Location = new System.Drawing.Point(132, 40);
			this.lblA.Name = "lblA";
			this.lblA.Size = new System.Drawing.Size(10, 16);
			this.lblA.TabIndex = 4;
			this.lblA.Text = "&à";
			// 
			// txtDe
			// 
			this.txtDe.Location = new System.Drawing.Point(92, 36);
			this.txtDe.Name = "txtDe";
			this.txtDe.Size = new System.Drawing.Size(32, 20);
			this.txtDe.TabIndex = 3;
			this.txtDe.Text = "";
			this.txtDe.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtDe_KeyPress);
			// 
			// lblDe
			// 
			this.lblDe.AutoSize = true;
			this.lblDe.Location = new System.Drawing.Point(72, 40);
			this.lblDe.Name = "lblDe";
			this.lblDe.Size = new System.Drawing.Size(17, 16);
			this.lblDe.TabIndex = 2;
			this.lblDe.Text = "&de";
			// 
			// rbnPages
			// 
			this.rbnPages.Location = new System.Drawing.Point(8, 40);
			this.rbnPages.Name = "rbnPages";
			this.rbnPages.Size = new System.Drawing.Size(60, 16);
			this.rbnPages.TabIndex = 1;
			this.rbnPages.Text = "&Pages";
			// 
			// rbnTout
			// 
			this.rbnTout.Checked = true;
			this.rbnTout.Location = new System.Drawing.Point(8, 20);
			this.rbnTout.Name = "rbnTout";
			this.rbnTout.Size = new System.Drawing.Size(60, 16);
			this.rbnTout.TabIndex = 0;
			this.rbnTout.TabStop = true;
			this.rbnTout.Text = "&Tout";
			// 
			// btnAnnuler
			// 
			this.btnAnnuler.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnAnnuler.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnAnnuler.Image = ((System.Drawing.Image)(resources.GetObject("btnAnnuler.Image")));
			this.btnAnnuler.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnAnnuler.Location = new System.Drawing.Point(317, 64);
			this.btnAnnuler.Name = "btnAnnuler";
			this.btnAnnuler.Size = new System.Drawing.Size(68, 24);
			this.btnAnnuler.TabIndex = 5;
			this.btnAnnuler.Text = "Annuler";
			this.btnAnnuler.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnOk.Image = ((System.Drawing.Image)(resources.GetObject("btnOk.Image")));
			this.btnOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnOk.Location = new System.Drawing.Point(317, 36);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(68, 24);
			this.btnOk.TabIndex = 4;
			this.btnOk.Text = "Ok";
			this.btnOk.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblImprimante
			// 
			this.lblImprimante.AutoSize = true;
			this.lblImprimante.Location = new System.Drawing.Point(5, 8);
			this.lblImprimante.Name = "lblImprimante";
			this.lblImprimante.Size = new System.Drawing.Size(67, 16);
			this.lblImprimante.TabIndex = 0;
			this.lblImprimante.Text = "&Imprimante :";
			// 
			// cboImprimante
			// 
			this.cboImprimante.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboImprimante.Location = new System.Drawing.Point(77, 4);
			this.cboImprimante.Name = "cboImprimante";
			this.cboImprimante.Size = new System.Drawing.Size(308, 21);
			this.cboImprimante.TabIndex = 1;
			// 
			// gbxSourcePapier
			// 
			this.gbxSourcePapier.Controls.Add(this.cboSourcePapier);
			this.gbxSourcePapier.Location = new System.Drawing.Point(4, 100);
			this.gbxSourcePapier.Name = "gbxSourcePapier";
			this.gbxSourcePapier.Size = new System.Drawing.Size(304, 44);
			this.gbxSourcePapier.TabIndex = 6;
			this.gbxSourcePapier.TabStop = false;
			this.gbxSourcePapier.Text = "Source papier";
			// 
			// cboSourcePapier
			// 
			this.cboSourcePapier.Items.AddRange(new object[] {
																 "Bac d\'alimentation supérieur",
																 "Bac d\'alimentation inférieur",
																 "Bac d\'alimentation central",
																 "Bac d\'alimentation manuelle",
																 "Cassette à enveloppes",
																 "Bac d\'alimentation manuelle d\'enveloppes",
																 "Réceptacle sélectionné automatiquement l\'imprimante",
																 "Entraînement par picots",
																 "Bac d\'alimentation petit format",
																 "Bac d\'alimentation grand format",
																 "Bac d\'alimentation de grande capacité",
																 "",
																 "",
																 "Cassette papier",
																 "Bac d\'alimentation de papier"});
			this.cboSourcePapier.Location = new System.Drawing.Point(8, 16);
			this.cboSourcePapier.Name = "cboSourcePapier";
			this.cboSourcePapier.Size = new System.Drawing.Size(288, 21);
			this.cboSourcePapier.TabIndex = 0;
			this.cboSourcePapier.Text = "Réceptacle sélectionné automatiquement l\'imprimante";
			// 
			// Imprimer
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnAnnuler;
			this.ClientSize = new System.Drawing.Size(390, 148);
			this.ControlBox = false;
			this.Controls.Add(this.gbxSourcePapier);
			this.Controls.Add(this.gbxCopies);
			this.Controls.Add(this.gbxZoneImpression);
			this.Controls.Add(this.btnAnnuler);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.lblImprimante);
			this.Controls.Add(this.cboImprimante);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "Imprimer";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Imprimer";
			this.Load += new System.EventHandler(this.Imprimer_Load);
			this.gbxCopies.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.nudCopies)).EndInit();
			this.gbxZoneImpression.ResumeLayout(false);
			this.gbxSourcePapier.ResumeLayout(false);
			this.ResumeLayout(false);

		}	
		#endregion

		private void Imprimer_Load(object sender, EventArgs e)
		{
			// Exact type check, so an owner derived from Compagnon keeps the "Imprimer" title.
			if(this.Owner != null && this.Owner.GetType() == typeof(Compagnon))
			{
				this.Text = Application.ProductName;
			}
			// Paints the form and drains pending messages before bringing it forward.
			this.Refresh();
			Application.DoEvents();
			Formulaires.MettreAuPremierPlan(this.Handle);
		}

		#region Méthodes publiques

		public string NomImprimante
		{
			// Text of the selected entry in the drop-down list, empty when nothing is selected.
			get{ return this.cboImprimante.Text; }
			set{ this.cboImprimante.Text = value; }
		}

		/// <summary>
		/// 0 when "Tout" is checked or the box holds no valid int, e.g. empty, "1a" or beyond int
		/// range.
		/// </summary>
		public int PageDe
		{
			get
			{
				if(this.rbnTout.Checked)
				{
					return 0;
				}

				try
				{
					return int.Parse(this.txtDe.Text);
				}

				catch
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Same rules as PageDe, read from txtA. The two values are returned independently, so "5"
		/// and "2" come back as 5 and 2.
		/// </summary>
		public int PageA
		{
			get
			{
				if(this.rbnTout.Checked)
				{
					return 0;
				}

				try
				{
					return int.Parse(this.txtA.Text);
				}

				catch
				{
					return 0;
				}
			}
		}

		/// <summary>
		/// Minimum is 1; Maximum keeps the NumericUpDown default of 100.
		/// </summary>
		public int Copies
		{
			get{ return (int)this.nudCopies.Value; }
		}

		/// <summary>
		/// 1-based position in the tray list: the seventh entry gives 7, no selection or typed text
		/// gives 0. Items must keep their order, blanks included.
		/// </summary>
		public int SourcePapier
		{
			get{ return this.cboSourcePapier.SelectedIndex + 1; }
			// The setter maps back to a zero-based index: 7 selects the seventh entry, and 0 gives
			// -1, which clears the selection. Values below 0 or above the 15 entries fall outside
			// the list, and the combo box throws ArgumentOutOfRangeException.
			set{ this.cboSourcePapier.SelectedIndex = value - 1; }
		}
		#endregion

		/// <summary>
		/// Shared by both page boxes: typing in either selects "Pages".
		/// </summary>
		private void txtDe_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Both radio buttons share gbxZoneImpression, so checking rbnPages unchecks rbnTout.
			// From then on, PageDe and PageA parse the boxes instead of returning 0.
			this.rbnPages.Checked = true;
		}

	}
}
