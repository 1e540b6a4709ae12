// Stand-in de DevComponents.DotNetBar.DotNetBarManager : sa définition est réduite à son style,
// écrit et relu en texte brut dans le fichier que SaveDefinition / LoadDefinition reçoivent.
using System.ComponentModel;
using System.IO;

namespace DevComponents.DotNetBar
{
    public class DotNetBarManager : Component
    {
        public string DefinitionName { get; set; }

        public string Style { get; set; }

        public void SaveDefinition(string chemin)
        {
            File.WriteAllText(chemin, Style);
        }

        public void LoadDefinition(string chemin)
        {
            Style = File.ReadAllText(chemin);
        }
    }
}
