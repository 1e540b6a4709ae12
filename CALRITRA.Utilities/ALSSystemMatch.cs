using System;
using Desaware.MachineLicense20;

namespace CALRITRA.Utilities
{
	/// <summary>
	/// Une licence correspond à ce poste quand son identifiant "User" est celui de l'utilisateur
	/// courant, tel que MoreLicensingIdentifiersId le fournit.
	/// </summary>
	public class ALSSystemMatch : ISystemMatch
	{
		public bool Match(SystemIdentifiers[] identifiantsLicence)
		{
			MoreLicensingIdentifiersId utilisateur = new MoreLicensingIdentifiersId();
			if (identifiantsLicence != null)
				foreach (SystemIdentifiers si in identifiantsLicence)
					if (si != null && si.Name == utilisateur.Name && si.Value == utilisateur.Values[0])
						return true;
			return false;
		}
	}
}
