namespace CALRITRA.Utilities
{
	public enum eLicenseFilePathStrategy
	{
		Undefined,
		UserContext,
		ApplicationContext,
		UserDefined
	}

	public enum eLicensingErrors
	{
		// Ok et NoError sont une seule valeur ; déclarée en dernier, NoError est le nom affiché.
		Ok,
		NoError = Ok,
		DemoExpired,
		DemoNoInternetDate,
		ExpiredSubscription,
		ProtectionError,
		NoCertificateFile,
		TimeBasedNoInternetDate,
		PayPerUseExpired
	}

	public enum eLicenseType
	{
		// Undefined et None sont une seule valeur ; déclarée en dernier, None est le nom affiché.
		Undefined,
		None = Undefined,
		Temporary,
		Evaluation,
		Standard,
		NFR,
		EvaluationApiSvcVenteInterdite
	}

	public enum eLicenseActivationMode
	{
		None,
		Permanent,
		TimeBased,
		PayPerUse,
		Tmp
	}

	public enum eLicenseStatus
	{
		Disabled,
		Activated,
		Evaluation
	}

	public enum eLicenseActivatingStatus
	{
		Ok,
		Failed,
		Canceled
	}

	public enum eLicensePayPerUseActivationgStatus
	{
		None,
		Pending,
		Expired
	}
}
