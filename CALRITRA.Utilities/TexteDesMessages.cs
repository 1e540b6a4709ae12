/*
 * Holds the licensing library's French message texts as compile-time constants, grouped by prefix
 * into licensing error texts, exception texts, and message box captions and bodies. Several are
 * composite format strings whose {0} must be filled with string.Format before display.
 */
namespace CALRITRA.Utilities
{
	/// <summary>
	/// Textes des messages de la bibliothèque de licences.
	/// </summary>
	internal static class TexteDesMessages
	{
		/// <summary>
		/// The seven ErrorStringText constants before UnknownError have names that pair with the
		/// seven eLicensingErrors values that follow Ok, from DemoExpired to PayPerUseExpired.
		/// </summary>
		public const string ErrorStringText_LicensingSystemDemoExpiredError = "La période d'évaluation est terminée.";
		public const string ErrorStringText_LicensingSystemDemoNoInternetDateError = "La date n'a pas pu être obtenue par Internet pour vérifier la période d'évaluation.";
		public const string ErrorStringText_LicensingSystemExpiredSubscriptionError = "L'abonnement est expiré.";
		public const string ErrorStringText_LicensingSystemNoCertidicafteFileError = "Aucun fichier certificat de licence n'a été trouvé.";
		public const string ErrorStringText_LicensingSystemPayPerUseExpiredError = "La licence de paiement à l'usage est expirée.";
		public const string ErrorStringText_LicensingSystemProtectionError = "La licence n'est pas valide pour ce poste.";
		public const string ErrorStringText_LicensingSystemTimeBasedNoInternetDateError = "La date n'a pas pu être obtenue auprès du serveur de licences.";
		public const string ErrorStringText_LicensingSystemUnknownError = "Erreur inconnue du système de licences.";
		/// <summary>
		/// BASE is the module code that fManualActivationAssistant passes to
		/// ProductModules.Instance.GetModuleByCode.
		/// </summary>
		public const string ExceptionCalritra_NoBaseModuleResourcesFile = "Aucun fichier de ressources ne déclare le module de base (BASE) !";
		/// <summary>
		/// {0} takes the class name: formatting with "X" yields "La classe 'X' est un
		/// singleton...".
		/// </summary>
		public const string ExceptionCalritra_SingletonClassWrongUsage = "La classe '{0}' est un singleton : elle ne peut être instanciée qu'une fois.";
		public const string MessageBoxErrorCaption_Error = "Erreur";
		public const string MessageBoxErrorCaption_ProtectionError = "Erreur de protection";
		/// <summary>
		/// {0} takes the failure detail, which lands on its own line after the \n.
		/// </summary>
		public const string MessageBoxErrorText_ProtectionError = "L'activation de la licence a échoué :\n{0}";
		public const string MessageBoxInformationCaption_ProgramTermination = "Fin du programme";
		public const string MessageBoxInformationText_ProgramTermination = "Aucune licence valide : le programme va se terminer.";
		/// <summary>
		/// {0} takes the unexpected error's text, also after a line break.
		/// </summary>
		public const string MessageBoxInformationText_ProgramTerminationOnUnknownException = "Une erreur inattendue termine le programme :\n{0}";
		public const string MessageBoxQuestionCaption_ManualActivation = "Activation de la licence";
		public const string MessageBoxQuestionCaption_ProceedLicenseActivation = "Licence d'évaluation";
		public const string MessageBoxQuestionText_ManualActivation = "La licence est temporaire : voulez-vous lancer l'assistant d'activation manuelle ?";
		public const string MessageBoxQuestionText_OptionActivation = "Voulez-vous voir le résumé des licences des modules ?";
		/// <summary>
		/// {0} takes the remaining evaluation days: with 5 it reads "Il reste 5 jour(s)
		/// d'évaluation...".
		/// </summary>
		public const string MessageBoxQuestionText_ProceedLicenseActivation = "Il reste {0} jour(s) d'évaluation. Voulez-vous activer la licence maintenant ?";
	}
}
