using System;
using System.Security.Principal;
using System.Management;
using System.Text;

namespace CALRITRA.Utilities
{
	/// <summary>
	/// Supplies the current Windows user as a license identifier.
	/// </summary>
	public class MoreLicensingIdentifiersId : Desaware.MachineLicense20.ISystemIdentifier
	{
		/// <summary>
		/// Static constructor for MoreLicensingIdentifiersId
		/// </summary>
		static MoreLicensingIdentifiersId()
		{
			// Policy is loaded once per AppDomain.  Therefore, it should be set before 
			// extracting any principal
			AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
		}

		/// <summary>
		/// Get the Name of the identifier
		/// This is typically User or Machine depending on what type of data is used
		/// It corresponds with a license probe defined using LicenseIdentifierSet
		/// </summary>
		public string Name
		{
			// This name must match the identifier set name used in the licence definition.
			get
			{
				return "User";
			}
		}

		/// <summary>
		/// Get the values for the identifier.
		/// In this example, a single principal is always returned
		/// This corresponds with the license probe of Item "0" in the LicenseIdentifierSet defined name User
		/// </summary>
		public string[] Values
		{
			get
			{
				string[] values = new string[1];

				// The value depends on the signed-in Windows account, so a licence bound to it
				// fails for any other user.
				string userName = WindowsIdentity.GetCurrent().Name;

				// You could obfuscate the username so that reading the file would not allow
				// accurate discovery of what is in the file. Not particularly critical,
				// because a license file can be moved between users anyway. 
				values[0] = unHumanize(userName);
				return values;
			}
		}
		private string unHumanize(string source)
		{
			// Base64 of the UTF-8 name, e.g. "ab" gives "YWI="; this only encodes the name, it
			// does not hide it.
			string temp = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(source));
			return temp;
		}
	}
}
