#region

using System;
using System.Globalization;
using System.Net;
using System.Web;
using RenlaTra.AddOns.Common.CRMMetaServiceLink;
using RenlaTra.AddOns.Common.CRMServiceLink;
using Microsoft.Win32;

#endregion

namespace RenlaTra.AddOns.Common
{
	/// <summary>
	///     Description of CrmHelper.
	/// </summary>
	public class CrmHelper
	{
		#region Methods

		/// <summary>
		///     Gets CRM URL.
		/// </summary>
		/// <returns></returns>
		public static string GetCRMUrl()
		{
			string urlPath = string.Empty;
			var outlook = new OutlookClient();
			if (!outlook.IsLaptopEdition)
			{
				RegistryKey key = Registry.LocalMachine;
				RegistryKey mscrm = key.OpenSubKey("Software\\Microsoft\\MSCRM");
				urlPath = mscrm.GetValue("ServerUrl").ToString();
			}
			else if (outlook.IsOnline)
			{
				urlPath = outlook.ServerUrl;
			}
			else
			{
				urlPath = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority);
			}

			return urlPath.ToLower().Replace("mscrmservices", "");
		}

		/// <summary>
		///     Init CRM webservice Link.
		/// </summary>
		/// <returns></returns>
		public static CrmService InitCrmService()
		{
			return InitCrmService(GetCRMUrl());
		}

		/// <summary>
		///     Init CRM webservice Link.
		/// </summary>
		/// <param name="crmUrlPath"></param>
		/// <returns></returns>
		public static CrmService InitCrmService(string crmUrlPath)
		{
			var crmService = new CrmService();
			crmService.Url = string.Format("{0}/mscrmservices/2006/crmservice.asmx", crmUrlPath);
			crmService.Credentials = CredentialCache.DefaultCredentials;
			return crmService;
		}

		/// <summary>
		///     Init MetaData Service.
		/// </summary>
		/// <returns></returns>
		public static MetadataService InitCrmMetaService()
		{
			return InitCrmMetaService(GetCRMUrl());
		}

		/// <summary>
		///     Init MetaData Service.
		/// </summary>
		/// <param name="crmUrlPath"></param>
		/// <returns></returns>
		public static MetadataService InitCrmMetaService(string crmUrlPath)
		{
			var metadataService = new MetadataService();
			metadataService.Url = string.Format("{0}/mscrmservices/2006/metadataservice.asmx", crmUrlPath);
			metadataService.Credentials = CredentialCache.DefaultCredentials;
			return metadataService;
		}

		/// <summary>
		///     Current User Info.
		/// </summary>
		/// <returns></returns>
		public static WhoAmIResponse WhoAmI(CrmService service)
		{
			var req = new WhoAmIRequest();
			return (WhoAmIResponse) service.Execute(req);
		}

		/// <summary>
		///     Create CrmDateTime from <paramref name="universalTime" />.
		/// </summary>
		/// <param name="universalTime">Universal time</param>
		/// <returns>Crm Date.</returns>
		public static CrmDateTime CreateCrmDateTimeFromUniversal(DateTime universalTime)
		{
			var result = new CrmDateTime();
			result.Value = string.Format(CultureInfo.InvariantCulture, "{0:s}Z", universalTime);
			return result;
		}

		#endregion
	}
}
