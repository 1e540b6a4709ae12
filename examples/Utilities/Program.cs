using System;
using CALRITRA.Utilities;
using Desaware.MachineLicense20;

namespace CALRITRA.Exemples
{
    /// <summary>
    /// Exemple de CALRITRA.Utilities : la vérification des licences au démarrage, puis les
    /// identifiants du poste et les appels au serveur de licences du module de base.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            bool licenceValide = ProductModules.Instance.CheckAll();
            Console.WriteLine("Licence valide : " + licenceValide);
            LicensingClient client = ProductModules.Instance.GetModuleByCode("BASE").ApplicationLicensingClient;
            foreach (bool hache in new bool[] { false, true })
                foreach (SystemIdentifiers si in client.GetSystemData(hache))
                    if (si != null)
                        Console.WriteLine((hache ? "Identifiant haché " : "Identifiant ") + si.Name + " = " + si.Value);
            Console.WriteLine("Date courante du serveur : " + client.GetCurrentDate());
            Console.WriteLine("Dernière erreur : " + client.GetErrorMessage(client.LastError));
            Console.WriteLine("Désactivation : " + client.DeactivateLicense());
        }
    }
}
