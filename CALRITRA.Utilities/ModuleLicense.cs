using System.Reflection;
using System.Windows.Forms;

namespace CALRITRA.Utilities
{
	/// <summary>
	/// A module's descriptive data and logos from its resources, plus the licensing client that
	/// checks and activates that module.
	/// </summary>
	public class ModuleLicense
	{
		private string applicationCode;

		/// <summary>
		/// This attribute allows access to the module code.
		/// </summary>
		public string ApplicationCode
		{
			get { return applicationCode; }
			set { applicationCode = value; }
		}

		private string applicationDescription;

		/// <summary>
		/// This attribute allows access to the module description text.
		/// </summary>
		public string ApplicationDescription
		{
			get { return applicationDescription; }
			set { applicationDescription = value; }
		}

		private string applicationVersion;

		/// <summary>
		/// This attribute allows access to the module version text.
		/// </summary>
		public string ApplicationVersion
		{
			get { return applicationVersion; }
			set { applicationVersion = value; }
		}

		private LicensingClient applicationLicensingClient;

		/// <summary>
		/// Retourne une référence vers le client de licences lié au module.
		/// </summary>
		public LicensingClient ApplicationLicensingClient
		{
			get { return applicationLicensingClient; }
		}

		private byte[] editorLogo;

		/// <summary>
		/// This attribute allows access to the editor logo associated with the module.
		/// </summary>
		public byte[] EditorLogo
		{
			get { return editorLogo; }
			set { editorLogo = value; }
		}

		private byte[] lineLogo;

		/// <summary>
		/// This attribute allows access to the product line logo associated with the module.
		/// </summary>
		public byte[] LineLogo
		{
			get { return lineLogo; }
			set { lineLogo = value; }
		}

		public ModuleLicense(string resourceName, Assembly assembly)
		{
			applicationLicensingClient = new LicensingClient(resourceName, assembly);
		}

		public ModuleLicense(string resourceName, Assembly assembly, eLicenseFilePathStrategy licenseFilePathStrategy)
		{
			applicationLicensingClient = new LicensingClient(resourceName, assembly, licenseFilePathStrategy);
		}

		/// <summary>
		/// This method executes all validations to ensure that the software is licensed for use. If a licence for use is not yet available from the licensing server or locally,
		/// an interactive activation process is launched, if the LastError is different from eLicense.Ok.
		/// </summary>
		public DialogResult VerifyAndActivateLicense()
		{
            return VerifyAndActivateLicense(false);
        }

        /// <summary>
        /// This method forces the execution of an activation process.
        /// </summary>
        /// <param name="forceActivation">True for launching an activation process.</param>
        /// <returns>A DialogResult value.</returns>
        public DialogResult VerifyAndActivateLicense(bool forceActivation)
		{
            // No is the result when nothing is settled; CheckAll asks again on No and stops on Yes
            // or Cancel.
            DialogResult dlgReturn = DialogResult.No;
            // Les conditions suivantes sont respectées: 
            // - Aucun fichier certificat n'est reconnu
            // - Les conditions de validité de la licence ne sont pas réunies
            ApplicationLicensingClient.VerifyLicense();
            // Activation is entered when forced, when there is no licence type, or when a
            // time-based or pay-per-use licence reports an error.
            if (forceActivation || ApplicationLicensingClient.LicenseType == eLicenseType.Undefined ||
                ((ApplicationLicensingClient.ActivationMode == eLicenseActivationMode.TimeBased) &&
                    (ApplicationLicensingClient.LastError != eLicensingErrors.Ok)) ||
                ((ApplicationLicensingClient.ActivationMode == eLicenseActivationMode.PayPerUse) &&
                    (ApplicationLicensingClient.LastError != eLicensingErrors.Ok)))
			{
				bool proceedActivation = true;
				// Only protection errors, expired subscriptions, a missing certificate file or
				// expired pay-per-use are offered reactivation; any other error is shown and gives
				// Cancel.
				if (ApplicationLicensingClient.LastError != eLicensingErrors.Ok)
				{
					proceedActivation = false;
					switch (ApplicationLicensingClient.LastError)
					{
						case eLicensingErrors.ProtectionError:
						case eLicensingErrors.ExpiredSubscription:
						case eLicensingErrors.NoCertificateFile:
						case eLicensingErrors.PayPerUseExpired:
							proceedActivation = true;
							break;
						default:
							proceedActivation = false;
							break;
					}
                    if (proceedActivation == true)
                    {
                        if (MessageBox.Show(ApplicationLicensingClient.GetErrorMessage(ApplicationLicensingClient.LastError),
                            TexteDesMessages.MessageBoxErrorCaption_ProtectionError, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            proceedActivation = true;
                        else
                        {
                            proceedActivation = false;
                            dlgReturn = DialogResult.Cancel;
                        }
                    }
                    else
                    {
                        // Show an error dialog box
                        MessageBox.Show(ApplicationLicensingClient.GetErrorMessage(ApplicationLicensingClient.LastError),
                            TexteDesMessages.MessageBoxErrorCaption_ProtectionError, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        dlgReturn = DialogResult.Cancel;
                    }
				}
				if (proceedActivation == true)
				{
                    // Start activation process
                    eLicenseActivatingStatus activationRes = ApplicationLicensingClient.ActivateLicense(ProductModules.Instance.GetModuleByCode("BASE").ApplicationLicensingClient.CustomData);
                    switch (activationRes)
					{
						case eLicenseActivatingStatus.Ok:
							// A temporary licence still needs manual activation, so the result is
							// Cancel whether or not the assistant is opened, and the program does
							// not go on.
							if (ApplicationLicensingClient.LicenseType == eLicenseType.Temporary)
							{
								if (MessageBox.Show(TexteDesMessages.MessageBoxQuestionText_ManualActivation,
									TexteDesMessages.MessageBoxQuestionCaption_ManualActivation, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
								{
									fManualActivationAssistant mab = new fManualActivationAssistant();
									mab.ShowDialog();
                                    dlgReturn = DialogResult.Cancel;
                                }
                                else
                                    dlgReturn = DialogResult.Cancel;
                            }
                            else
                                dlgReturn = DialogResult.Yes;
							break;
						case eLicenseActivatingStatus.Failed:
							// The result stays No after a failed activation, so the caller's loop
							// prompts again.
							MessageBox.Show(string.Format(TexteDesMessages.MessageBoxErrorText_ProtectionError, ApplicationLicensingClient.GetErrorMessage(ApplicationLicensingClient.LastError)),
								TexteDesMessages.MessageBoxErrorCaption_Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
							break;
						case eLicenseActivatingStatus.Canceled:
                            dlgReturn = DialogResult.Cancel;
                            break;
					}
				}
			}
			else if (ApplicationLicensingClient.LicenseType == eLicenseType.Evaluation)
			{
				// An evaluation licence offers activation, showing the days left; declining keeps
				// the evaluation and returns Yes.
				if (MessageBox.Show(string.Format(TexteDesMessages.MessageBoxQuestionText_ProceedLicenseActivation, ApplicationLicensingClient.ValidityDaysRemaining),
					TexteDesMessages.MessageBoxQuestionCaption_ProceedLicenseActivation, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
                    // When this activation fails, or gives a temporary licence, the result stays
                    // No and the caller asks again.
                    if (ApplicationLicensingClient.ActivateLicense(ProductModules.Instance.GetModuleByCode("BASE").ApplicationLicensingClient.CustomData) == eLicenseActivatingStatus.Ok)
                        if (ApplicationLicensingClient.LicenseType == eLicenseType.Temporary)
                        {
                            if (MessageBox.Show(TexteDesMessages.MessageBoxQuestionText_ManualActivation,
                                TexteDesMessages.MessageBoxQuestionCaption_ManualActivation, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                fManualActivationAssistant mab = new fManualActivationAssistant();
                                mab.ShowDialog();
                            }
                        }
                        else
                            dlgReturn = DialogResult.Yes;
				}
				else
					dlgReturn = DialogResult.Yes;
			}
			else if (ApplicationLicensingClient.LicenseType == eLicenseType.Temporary)
			{
				if (MessageBox.Show(TexteDesMessages.MessageBoxQuestionText_ManualActivation,
					TexteDesMessages.MessageBoxQuestionCaption_ManualActivation, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					fManualActivationAssistant mab = new fManualActivationAssistant();
					mab.ShowDialog();
				}
				// A temporary licence always gives Cancel, even after the manual assistant has
				// run.
				dlgReturn = DialogResult.Cancel;
			}
			else
				dlgReturn = DialogResult.Yes;
			return dlgReturn;
		}
	}
}
