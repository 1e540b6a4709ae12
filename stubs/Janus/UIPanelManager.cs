// Stand-in de Janus.Windows.UI.Dock.UIPanelManager : la disposition est la position et la taille
// de chaque contrôle du conteneur, écrites et relues en texte brut (Nom=x;y;largeur;hauteur).
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace Janus.Windows.UI.Dock
{
    public class UIPanelManager : Component
    {
        public ContainerControl ContainerControl { get; set; }

        public void SaveLayoutFile(Stream flux)
        {
            StreamWriter sw = new StreamWriter(flux);
            foreach (Control c in ContainerControl.Controls)
                sw.WriteLine(c.Name + "=" + c.Left + ";" + c.Top + ";" + c.Width + ";" + c.Height);
            sw.Flush();
        }

        public void LoadLayoutFile(Stream flux)
        {
            StreamReader sr = new StreamReader(flux);
            string ligne;
            while ((ligne = sr.ReadLine()) != null)
            {
                string[] nomValeur = ligne.Split('=');
                string[] b = nomValeur[1].Split(';');
                Control[] c = ContainerControl.Controls.Find(nomValeur[0], false);
                if (c.Length > 0)
                    c[0].SetBounds(int.Parse(b[0]), int.Parse(b[1]), int.Parse(b[2]), int.Parse(b[3]));
            }
        }
    }
}
