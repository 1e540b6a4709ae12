 using System;
using System.Collections.Generic;
using System.Resources;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.Web.Services.Description;
using System.IO;
using System.Drawing;

namespace CALRITRA.Utilities
{
	/// <summary>
	/// Singleton over the licence modules found in an assembly's embedded resources; a second
	/// construction throws, so reach it through Instance or CreateInstanceForAssembly.
	/// </summary>
	public class ProductModules
	{
		public ProductModules(): this(eLicenseFilePathStrategy.UserContext, Assembly.GetEntryAssembly()) { }
		public ProductModules(eLicenseFilePathStrategy licenseFilePathStrategy) : this(licenseFilePathStrategy, Assembly.GetEntryAssembly()) { }
		public ProductModules(eLicenseFilePathStrategy licenseFilePathStrategy, Assembly assembly)
		{
			initialize(licenseFilePathStrategy, assembly);
		}

		private void initialize(eLicenseFilePathStrategy licenseFilePathStrategy, Assembly assembly)
		{
			// The instance is registered before the modules are loaded, so the path strategy is
			// locked from here on even if loading throws.
			if (instance == null)
			{
				instance = this;
				allModules = getModules(licenseFilePathStrategy, assembly);
			}
			else
				throw new Exception(string.Format(TexteDesMessages.ExceptionCalritra_SingletonClassWrongUsage, "ProductModules"));
		}

		private ModuleLicense getModule(string applicationCode)
		{
			ModuleLicense moduleToBeReturned = null;
			// The loop does not stop at a match, so with duplicate codes the last module wins; no
			// match returns null.
			foreach (ModuleLicense m in allModules)
				if (m.ApplicationCode == applicationCode)
					moduleToBeReturned = m;
			return moduleToBeReturned;
		}

		public ModuleLicense GetModuleByCode(string moduleCode)
		{
			ModuleLicense moduleToBeReturned = null;
			foreach (ModuleLicense m in allModules)
			{
				// The code is split on '_' and part 3 is the module, e.g.
				// "ALIARC_PROD_ABC_BASE_01" gives "BASE". A code with fewer than four parts throws
				// an index error, and the match ignores case.
				string[] ss = m.ApplicationCode.Split('_');
				// A null ApplicationCode, from a resource without the "d" entry, throws here.
				if (ss[3].ToUpper() == moduleCode.ToUpper())
					moduleToBeReturned = m;
			}
			return moduleToBeReturned;
		}

		private static object instance = null;

		private List<ModuleLicense> allModules;

		public ModuleLicense this[string applicationCode]
		{
			get
			{
				return getModule(applicationCode);
			}
		}

		public ModuleLicense this[int i]
		{
			get
			{
				// Only the upper bound is checked: an index past the end gives null, a negative
				// index throws.
				if (i > allModules.Count - 1)
					return null;
				else return allModules[i];
			}
		}

		/// <summary>
		/// This property allows access to the ProductModules instance.
		/// </summary>
		public static ProductModules Instance
		{
			get
			{
				// The first read builds the instance from the current strategy; later reads return
				// that same instance whatever the strategy is.
				if (licenceFilePathStrategy != eLicenseFilePathStrategy.Undefined)
				    if (instance == null)
					    return new ProductModules(licenceFilePathStrategy);
				    else
					    return (ProductModules)instance;
				else
					throw new Exception("La stratégie de définition du chemin des fichiers certificat doit être initialisée !");
			}
		}

		/// <summary>This method instantiate the singleton object 'ProductModules'. It is necessary to invoke this method if an explicit definition of the
		/// 'eLicenseFilePathStrategy' variable is not made before and if the Assembly assigned to the 'ProductModules' singleton variable is not the Entry Assembly.</summary>
		/// <param name="assembly">A reference to the assembly which contains the product modules.</param>
		/// <remarks>It is also possible to call this method after having assigning the value of the 'eLicenseFilePathStrategy' variable.
		/// In this case, the 'ProductModules' singleton object will be instantiated using this strategy.</remarks>
		public static void CreateInstanceForAssembly(Assembly assembly)
		{
			// Does nothing once an instance exists, even when the assembly differs from the one
			// already loaded.
			if (instance == null)
				new ProductModules(licenceFilePathStrategy, assembly);
		}

		private static eLicenseFilePathStrategy licenceFilePathStrategy = eLicenseFilePathStrategy.UserContext;

		public void SetLicenseFilePath(string path)
		{
			// Allowed only under the UserDefined strategy, and the same path is applied to every
			// module.
			if (LicenceFilePathStrategy == eLicenseFilePathStrategy.UserDefined)
			{
				foreach (ModuleLicense m in allModules)
					m.ApplicationLicensingClient.LicenseFilePath = path;
			}
			else
				throw new Exception("Il n'est pas autorisé de définir le chemin des fichiers certificat en dehors de la stratégie 'UserDefined' !");
			
		}

		public int Count
		{
			get { return allModules.Count; }
		}

		/// <summary>
		/// This property specifies a strategy on how the license files will be saved.
		/// In the absence of a direct modification, the 'UserContext' strategy is used.
		/// This property must be modified before referencing the instance for the first time,
		/// that means, before the instance is initialized.
		/// </summary>
		public static eLicenseFilePathStrategy LicenceFilePathStrategy
		{
			get { return licenceFilePathStrategy; }
			set
			{
				// The strategy is frozen once the instance exists, because each module's licensing
				// client was created with the old one.
				if (instance == null) 
					licenceFilePathStrategy = value;
				else
					throw new Exception("Il n'est pas permis de modifier la stratégie de définition du chemin des fichiers certificat !");
			}
		}

		/// <summary>
		/// This static method returns an enumeration of module licenses contained in the resource file of an assembly. A resource file declares the module licenses in the following format:
		/// ALIARC_Version_Application_Module_nn
		/// where Version = y ('DEMO', 'TEST', 'EVAL' or 'PROD'), Application = xxx (3 alphanumeric characters), Module = zzzz (4 alphanumeric characters) and nn a number.
		/// </summary>
		/// <param name="a">The assembly that contains the resource text file.</param>
		/// <returns>Une enumeration of module licenses.</returns>
		private static List<ModuleLicense> getModules(eLicenseFilePathStrategy licenseFilePathStrategy, Assembly a)
		{
			List<ModuleLicense> allModules = new List<ModuleLicense>();
			string[] resources = a.GetManifestResourceNames();
			foreach (string res in resources)
				if (res.IndexOf(".alr.") >= 0)
				{
					string s = res.Replace(".resources", "");
					ModuleLicense moduleLicense = new ModuleLicense(s, a, licenseFilePathStrategy);
					ResourceManager rMan = new ResourceManager(s, a);
					moduleLicense.ApplicationCode = rMan.GetString("d");
					moduleLicense.ApplicationDescription = rMan.GetString("ApplicationDescription");
					moduleLicense.ApplicationVersion = rMan.GetString("ApplicationVersion");
					// The logos are optional and stay null when absent; they are stored as base64
					// text.
					if (rMan.GetString("EditorLogo") != null)
						moduleLicense.EditorLogo = Convert.FromBase64String(rMan.GetString("EditorLogo"));
					if (rMan.GetString("LineLogo") != null)
						moduleLicense.LineLogo = Convert.FromBase64String(rMan.GetString("LineLogo"));
					allModules.Add(moduleLicense);
				}
			return allModules;
		}

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return allModules.GetEnumerator();
		}

		#endregion

		public bool CheckAll() { return CheckAll(true); }
		public bool CheckAll(bool failingKills) { return CheckAll(failingKills, true); }

        /// <summary>
        /// This method executes the license check of the product modules.
        /// </summary>
        public bool CheckAll(bool failingKills, bool displayInformationPanel)
		{
			bool licenceValide = false;
			// The base module is found through its code, so a wrong code format here throws rather
			// than returning null.
			ModuleLicense baseModuleLicense = this.GetModuleByCode("BASE");
			if (baseModuleLicense == null)
				throw new Exception(TexteDesMessages.ExceptionCalritra_NoBaseModuleResourcesFile);
			try
			{
				// Check the licenses of all product modules except the base module
				foreach (ModuleLicense ml in this.allModules)
					if (ml != baseModuleLicense)
						ml.ApplicationLicensingClient.VerifyLicense();
				licenceValide = true;

				// Check the base module license and initiate an activation process if needed
				DialogResult licenceActivated;
				// Repeats until the user ends with Yes (licensed) or Cancel; No, returned for
				// example after a failed activation, prompts again.
				do
					licenceActivated = baseModuleLicense.VerifyAndActivateLicense();
				while (licenceActivated != DialogResult.Yes && licenceActivated != DialogResult.Cancel);
				if (licenceActivated != DialogResult.Yes)
					licenceValide = false;

				if (licenceValide == false)
				{
					if (failingKills == true)
					{
						MessageBox.Show(
							TexteDesMessages.MessageBoxInformationText_ProgramTermination,
							TexteDesMessages.MessageBoxInformationCaption_ProgramTermination, MessageBoxButtons.OK, MessageBoxIcon.Information);
						// Application.Exit does not return at once: the method still returns
						// false, so callers must stop on their own.
						Application.Exit();
					}
				}
				else
				{
					// Evaluation licences show no information panel, since their remaining days
					// were already shown in the activation prompt.
					if (baseModuleLicense.ApplicationLicensingClient.LicenseType != eLicenseType.Evaluation)
					{
						if (displayInformationPanel == true)
						{
							fsliPanel = new fShowLicensesInfo();
							fsliPanel.tbBaseProduct.Text = baseModuleLicense.ApplicationDescription;
							fsliPanel.tbVersion.Text = baseModuleLicense.ApplicationVersion;
							fsliPanel.tbLicenseType.Text = baseModuleLicense.ApplicationLicensingClient.LicenseType.ToString();
							fsliPanel.tbActivationMode.Text = baseModuleLicense.ApplicationLicensingClient.ActivationMode.ToString();
							// Both logos must exist at this point; a null logo throws here and the
							// catch below ends the program.
							MemoryStream ms = new MemoryStream(baseModuleLicense.EditorLogo);
							fsliPanel.pbEditorLogo.Image = Image.FromStream(ms);
							ms = new MemoryStream(baseModuleLicense.LineLogo);
							fsliPanel.pbLineLogo.Image = Image.FromStream(ms);
							fsliPanel.Show();
							// Keeps the panel up about 5 seconds (5000 ms) by pumping messages
							// until the tick handler turns the timer off, so this call blocks in
							// the meantime.
							Timer t = new Timer();
							t.Tick += new EventHandler(TimerEventCloseLicenseInfo);
							t.Interval = 5000;
							t.Enabled = true;
							t.Start();
							while (t.Enabled == true)
								Application.DoEvents();
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure, including one from another module's check, closes the program no
				// matter what failingKills is set to.
				MessageBox.Show(string.Format(TexteDesMessages.MessageBoxInformationText_ProgramTerminationOnUnknownException, ex.ToString()),
					TexteDesMessages.MessageBoxInformationCaption_ProgramTermination, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				Application.Exit();
			}
			return licenceValide;
		}

		private static fShowLicensesInfo fsliPanel;

		/// <summary>
		/// Uses the static panel field, so only the panel shown last gets closed.
		/// </summary>
		private static void TimerEventCloseLicenseInfo(Object t, EventArgs myEventArgs)
		{
			((Timer)t).Enabled = false;
			fsliPanel.Close();
		}

	}
}
