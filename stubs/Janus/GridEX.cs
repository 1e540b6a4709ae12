// Stand-in de Janus.Windows.GridEX.GridEX : une grille réduite à sa disposition (sa taille),
// écrite et relue en texte brut par SaveLayoutFile / LoadLayoutFile.
using System.IO;
using System.Windows.Forms;

namespace Janus.Windows.GridEX
{
    public class GridEX : Control
    {
        public void SaveLayoutFile(Stream flux)
        {
            StreamWriter sw = new StreamWriter(flux);
            sw.WriteLine(Width + ";" + Height);
            sw.Flush();
        }

        public void LoadLayoutFile(Stream flux)
        {
            string[] taille = new StreamReader(flux).ReadLine().Split(';');
            Size = new System.Drawing.Size(int.Parse(taille[0]), int.Parse(taille[1]));
        }
    }
}
