// Clients SOAP des services web du serveur de licences (Activator, Desinstall, SWGetDate,
// ManageBusinessDataBaseRights) : une méthode par appel, l'adresse vient des paramètres.
using System.Web.Services;
using System.Web.Services.Protocols;

namespace CALRITRA.Utilities.Calritra.Utilities.SWGetDate
{
	/// <summary>
	/// Name and Namespace set the SOAP binding of this proxy, and each method's SOAPAction shares
	/// that namespace as its prefix.
	/// </summary>
	[WebServiceBinding(Name = "SWGetDateSoap", Namespace = "http://tempuri.org/")]
	public class SWGetDate : SoapHttpClientProtocol
	{
		[SoapDocumentMethod("http://tempuri.org/GetDate")]
		public System.DateTime GetDate()
		{
			// Invoke returns the response values as an object array whose element 0 is the return
			// value, cast here to DateTime; a value of another type throws InvalidCastException.
			return (System.DateTime)this.Invoke("GetDate", new object[0])[0];
		}
	}
}

namespace CALRITRA.Utilities.Calritra.Utilities.ManageBusinessDataBaseRights
{
	/// <summary>
	/// All four methods send the application name and codeGUID; the register and unregister calls
	/// add a database identifier and return a bool, while the two count calls return ints.
	/// </summary>
	[WebServiceBinding(Name = "ManageBusinessDataBaseRightsSoap", Namespace = "http://tempuri.org/")]
	public class ManageBusinessDataBaseRights : SoapHttpClientProtocol
	{
		[SoapDocumentMethod("http://tempuri.org/RegisterBusinessDataBase")]
		public bool RegisterBusinessDataBase(string applicationName, string codeGUID, string bddId)
		{
			// The argument array must follow the method's parameter order, because Invoke
			// serializes the values positionally under those parameter names.
			return (bool)this.Invoke("RegisterBusinessDataBase", new object[] { applicationName, codeGUID, bddId })[0];
		}

		[SoapDocumentMethod("http://tempuri.org/UnregisterBusinessDataBase")]
		public bool UnregisterBusinessDataBase(string applicationName, string codeGUID, string bddId)
		{
			return (bool)this.Invoke("UnregisterBusinessDataBase", new object[] { applicationName, codeGUID, bddId })[0];
		}

		[SoapDocumentMethod("http://tempuri.org/GetBusinessDataBaseMaxCount")]
		public int GetBusinessDataBaseMaxCount(string applicationName, string codeGUID)
		{
			// Both counts come back as element 0 of the response, cast to int.
			return (int)this.Invoke("GetBusinessDataBaseMaxCount", new object[] { applicationName, codeGUID })[0];
		}

		[SoapDocumentMethod("http://tempuri.org/GetBusinessDataBaseRegisteredCount")]
		public int GetBusinessDataBaseRegisteredCount(string applicationName, string codeGUID)
		{
			return (int)this.Invoke("GetBusinessDataBaseRegisteredCount", new object[] { applicationName, codeGUID })[0];
		}
	}
}

namespace CALRITRA.Utilities.Calritra.Utilities.Desinstall
{
	[WebServiceBinding(Name = "DesinstallSoap", Namespace = "http://tempuri.org/")]
	public class Desinstall : SoapHttpClientProtocol
	{
		[SoapDocumentMethod("http://tempuri.org/desinstallation")]
		public void desinstallation(string installationCode, string userName, bool deleteLicense)
		{
			// The void call discards Invoke's result array, so a SOAP fault or transport error
			// reaches the caller only as an exception.
			this.Invoke("desinstallation", new object[] { installationCode, userName, deleteLicense });
		}
	}
}
