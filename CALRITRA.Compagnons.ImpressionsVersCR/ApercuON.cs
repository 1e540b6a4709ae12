/*
 * Shows a small fixed dialog with no control box that asks whether to preview the print. The
 * caller reads the answer from the value ShowDialog returns, which is the DialogResult of the
 * clicked button. The Load handler takes the title from Application.ProductName and hands the
 * handle to Formulaires.MettreAuPremierPlan.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using CALRITRA.Compagnons.Partagees;

namespace CALRITRA.Compagnons.ImpressionsVersCR
{ 	
	/// <summary>
	/// Description résumée de ApercuON.
	/// </summary>
	public class ApercuON : Form
	{
		private Label lblQuestion;
		private Button btnOui;
		private Button btnNon;
		private ImageList imgLogo;
		private Label lblLogo;
		/// <summary>
		/// Created in InitializeComponent and passed to the image list's constructor, so disposing
		/// it also disposes imgLogo.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public ApercuON()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur Windows Form
		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ApercuON));
			this.lblQuestion = new System.Windows.Forms.Label();
			this.btnOui = new System.Windows.Forms.Button();
			this.btnNon = new System.Windows.Forms.Button();
			this.imgLogo = new System.Windows.Forms.ImageList(this.components);
			this.lblLogo = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblQuestion
			// 
			this.lblQuestion.AutoSize = true;
			this.lblQuestion.Location = new System.Drawing.Point(64, 20);
			this.lblQuestion.Name = "lblQuestion";
			this.lblQuestion.Size = new System.Drawing.Size(223, 16);
			this.lblQuestion.TabIndex = 2;
			this.lblQuestion.Text = "Souhaitez-vous un aperçu de l\'impression ?";
			// 
			// btnOui
			// 
			this.btnOui.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.btnOui.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnOui.Image = ((System.Drawing.Image)(resources.GetObject("btnOui.Image")));
			this.btnOui.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnOui.Location = new System.Drawing.Point(76, 48);
			this.btnOui.Name = "btnOui";
			this.btnOui.Size = new System.Drawing.Size(64, 28);
			this.btnOui.TabIndex = 0;
			this.btnOui.Text = "&Oui";
			this.btnOui.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnOui.Click += new System.EventHandler(this.btnOui_Click);
			// 
			// btnNon
			// 
			this.btnNon.DialogResult = System.Windows.Forms.DialogResult.No;
			this.btnNon.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnNon.Image = ((System.Drawing.Image)(resources.GetObject("btnNon.Image")));
			this.btnNon.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnNon.Location = new System.Drawing.Point(156, 48);
			this.btnNon.Name = "btnNon";
			this.btnNon.Size = new System.Drawing.Size(64, 28);
			this.btnNon.TabIndex = 1;
			this.btnNon.Text = "&Non";
			this.btnNon.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnNon.Click += new System.EventHandler(this.btnNon_Click);
			// 
			// imgLogo
			// 
			this.imgLogo.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
			this.imgLogo.ImageSize = new System.Drawing.Size(32, 32);
			this.imgLogo.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLogo.ImageStream")));
			this.imgLogo.TransparentColor = System.Drawing.Color.White;
			// 
			// lblLogo
			// 
			this.lblLogo.Image = ((System.Drawing.Image)(resources.GetObject("lblLogo.Image")));
			this.lblLogo.Location = new System.Drawing.Point(12, 12);
			this.lblLogo.Name = "lblLogo";
			this.lblLogo.Size = new System.Drawing.Size(32, 32);
			this.lblLogo.TabIndex = 3;
			// 
			// ApercuON
			// 
			this.AcceptButton = this.btnNon;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(298, 88);
			this.ControlBox = false;
			this.Controls.Add(this.lblLogo);
			this.Controls.Add(this.btnNon);
			this.Controls.Add(this.btnOui);
			this.Controls.Add(this.lblQuestion);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "ApercuON";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "...";
			this.Load += new System.EventHandler(this.ApercuON_Load);
			this.ResumeLayout(false);

		}
		#endregion Code généré par le Concepteur Windows Form

		/// <summary>
		/// Runs once the window handle exists, which the call below needs; the title replaces the
		/// designer placeholder.
		/// </summary>
		private void ApercuON_Load(object sender, System.EventArgs e)
		{
			this.Text = Application.ProductName;
			Formulaires.MettreAuPremierPlan(this.Handle);
		}

		/// <summary>
		/// ShowDialog returns the button's DialogResult, Yes here or No for btnNon, and Enter
		/// answers No; these handlers only close.
		/// </summary>
		private void btnOui_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// The button's DialogResult of No already decides the result, so this handler has nothing
		/// else to set.
		/// </summary>
		private void btnNon_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
		

    }
}
