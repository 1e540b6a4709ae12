/*
 * Sample window for ContexteUtilisateur. On Load it passes the form, the splitter, the text box,
 * the checkbox, the Janus grid and panel manager, and the DotNetBar manager to Restaurer. On
 * FormClosing it passes the same objects in the same order to Sauver, then saves the current time
 * under the name "DerniereFermeture". The console line printed after restoring shows the values
 * that came back, including that saved time.
 */
using System;
using System.Windows.Forms;
using CALRITRA.IU;

namespace CALRITRA.Exemples
{
    /// <summary>
    /// Exemple de ContexteUtilisateur : les contrôles sont restaurés au chargement et sauvés à la
    /// fermeture (Echap ou le bouton Fermer) ; une valeur garde la date de la dernière fermeture.
    /// </summary>
    public class FenetreExemple : Form
    {
        /// <summary>
        /// A single context instance serves both Load and FormClosing, so restoring and saving go
        /// through the same "Exemple" context.
        /// </summary>
        private ContexteUtilisateur contexte = new ContexteUtilisateur("Exemple");
        private TextBox txtNote = new TextBox();
        private CheckBox chkOption = new CheckBox();
        private Panel pnlGauche = new Panel();
        private Splitter splGauche = new Splitter();
        private Janus.Windows.GridEX.GridEX gexListe = new Janus.Windows.GridEX.GridEX();
        private Janus.Windows.UI.Dock.UIPanelManager uipmPanneaux = new Janus.Windows.UI.Dock.UIPanelManager();
        private DevComponents.DotNetBar.DotNetBarManager dnbBarres = new DevComponents.DotNetBar.DotNetBarManager();
        private Button btnFermer = new Button();

        public FenetreExemple()
        {
            Name = "FenetreExemple";
            Text = "Exemple CALRITRA.IU";
            txtNote.Name = "txtNote";
            txtNote.SetBounds(180, 10, 200, 20);
            chkOption.Name = "chkOption";
            chkOption.Text = "Option";
            chkOption.SetBounds(180, 40, 200, 20);
            pnlGauche.Dock = DockStyle.Left;
            pnlGauche.Width = 120;
            splGauche.Name = "splGauche";
            splGauche.Dock = DockStyle.Left;
            gexListe.Name = "gexListe";
            gexListe.SetBounds(180, 70, 200, 80);
            btnFermer.Text = "Fermer";
            btnFermer.SetBounds(180, 160, 80, 25);
            // Close raises FormClosing, which saves the context; Escape triggers this too, through
            // CancelButton.
            btnFermer.Click += delegate { Close(); };
            CancelButton = btnFermer;
            // The splitter comes before the left panel because the last control in the collection
            // docks first: the panel takes the left edge and the splitter sits against its right
            // side.
            Controls.AddRange(new Control[] { txtNote, chkOption, gexListe, btnFermer, splGauche, pnlGauche });
            // The panel manager gets the form as its container before Load, when it is passed to
            // Restaurer.
            uipmPanneaux.ContainerControl = this;
            // These are only starting values; the console line prints Style after Restaurer, so
            // any change the restore makes shows there.
            dnbBarres.DefinitionName = "Barres.xml";
            dnbBarres.Style = "Office2003";
            Load += delegate
            {
                foreach (object o in new object[] { this, splGauche, txtNote, chkOption, gexListe, uipmPanneaux, dnbBarres })
                    contexte.Restaurer(o);
                // Restaurer called with the name "DerniereFermeture" reads back the text Sauver
                // stored under that name at the previous closing.
                Console.WriteLine("Restauré : texte <" + txtNote.Text + ">, option " + chkOption.Checked + ", séparateur " + splGauche.SplitPosition
                    + ", grille " + gexListe.Size + ", barres " + dnbBarres.Style + ", dernière fermeture <" + contexte.Restaurer("DerniereFermeture") + ">");
            };
            FormClosing += delegate
            {
                foreach (object o in new object[] { this, splGauche, txtNote, chkOption, gexListe, uipmPanneaux, dnbBarres })
                    contexte.Sauver(o);
                // DateTime.Now.ToString follows the current culture's format, so the saved text
                // depends on the culture of the machine.
                contexte.Sauver(DateTime.Now.ToString(), "DerniereFermeture");
            };
        }

        /// <summary>
        /// The Windows Forms UI thread must run in a single-threaded apartment for COM-based
        /// features such as the clipboard and common dialogs.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Application.Run shows the window and runs its message loop until the window closes,
            // after FormClosing has saved the context.
            Application.Run(new FenetreExemple());
        }
    }
}
