/*
 * Wait window, kept on top, without a control box or taskbar entry, whose only content is a
 * centered label that callers change through the Message property while work runs.
 */
using System.Windows.Forms;

namespace CALRITRA.Compagnons.Partagees
{
	/// <summary>
	/// Fenêtre d'attente non modale, affichant le message du traitement en cours.
	/// </summary>
	public class Patienter : Form
	{
		private Label lblMessage;

		public Patienter()
		{
			InitializeComponent();
		}

		public string Message
		{
			get { return lblMessage.Text; }
			set { lblMessage.Text = value; }
		}

		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// Patienter
			// 
			this.ClientSize = new System.Drawing.Size(300, 60);
			this.ControlBox = false;
			this.Controls.Add(this.lblMessage);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "Patienter";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Veuillez patienter...";
			this.TopMost = true;
			this.ResumeLayout(false);
		}
	}
}
