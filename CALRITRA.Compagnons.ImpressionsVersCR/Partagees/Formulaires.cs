using System;
using System.Windows.Forms;

namespace CALRITRA.Compagnons.Partagees
{
	/// <summary>
	/// Outils communs aux formulaires des compagnons.
	/// </summary>
	public static class Formulaires
	{
		/// <summary>
		/// Amène au premier plan la fenêtre de ce handle (appels managés, sans user32).
		/// </summary>
		public static void MettreAuPremierPlan(IntPtr handle)
		{
			Control c = Control.FromHandle(handle);
			if (c == null)
				return;
			c.BringToFront();
			Form f = c as Form;
			if (f != null)
				f.Activate();
		}
	}
}
