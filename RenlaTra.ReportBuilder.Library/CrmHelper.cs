using System;
using System.Web;
using System.Net;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

using RenlaTra.AddOns.Common.CRMServiceLink;
using RenlaTra.AddOns.Common.CRMMetaServiceLink;
using RenlaTra.ReportBuilder.CrmProxy;

namespace RenlaTra.ReportBuilder.Library
{
    /// <summary>
    /// Helper functions used to access Microsoft CRM services
    /// </summary>
    public static class CRMHelper
    {
        /// <summary>
        /// Initialize the CrmService class required to access CRM services
        /// </summary>
        public static CrmService InitCrmService()
        {
            //initalize the web service end point URL
            CrmService crm = new CrmService();
            // Url for Microsoft CRM 3.0 and 4.0
            crm.Url = string.Format("{0}/2006/crmservice.asmx", CrmRegistry.ServerUrl);
            // Credentials for Microsoft CRM 3.0 and 4.0
            crm.Credentials = CredentialCache.DefaultCredentials;
            // The endpoint is built from the ServerUrl registry value, so a missing value yields a
            // relative "/2006/crmservice.asmx" URL. Calls run as the current process or
            // impersonated identity.
            return crm;
        }

        /// <summary>
        /// Initialize the MetadataService class required to access CRM metadata
        /// </summary>
        public static MetadataService InitCrmMetaService()
        {
            //initalize the web service end point URL
            MetadataService metaSvc = new MetadataService();
            // Url for Microsoft CRM 3.0 and Url for Microsoft CRM 4.0
            metaSvc.Url = string.Format("{0}/2006/metadataservice.asmx", CrmRegistry.ServerUrl);
            // Credentials for Microsoft CRM 3.0 and 4.0
            metaSvc.Credentials = CredentialCache.DefaultCredentials;
            // Same rule as the CRM service: a metadata call fails when ServerUrl is missing from
            // the registry, and it authenticates with the caller's default credentials.
            return metaSvc;
        }

        /// <summary>
        /// InitCrmReportsService
        /// </summary>
        /// <returns></returns>
        public static Reports InitCrmReportsService()
        {
            //initalize the web service end point URL
            Reports rs = new Reports();
            // Url for Microsoft CRM 4.0
            rs.Url = string.Format("{0}/AppWebServices/Reports.asmx", 
                                    CrmRegistry.ServerUrl.ToLower().Replace("mscrmservices", ""));
            // Credentials for Microsoft CRM 4.0
            rs.Credentials = CredentialCache.DefaultCredentials;
            return rs;
        }

        /// <summary>
        /// WhoAmI
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        public static WhoAmIResponse WhoAmI(CrmService service)
        {
            WhoAmIRequest whoRequest = new WhoAmIRequest();
            // Throws if the service call fails; the cast assumes the CRM returns a WhoAmIResponse
            // for this request.
            return (WhoAmIResponse)service.Execute(whoRequest);
        }

        /// <summary>
        /// CreateCrmDateTimeFromUniversal
        /// </summary>
        /// <param name="universalTime"></param>
        /// <returns></returns>
        public static CrmDateTime CreateCrmDateTimeFromUniversal(DateTime universalTime)
        {
            CrmDateTime newDate = new CrmDateTime();
            // "s" plus a literal Z gives "2024-05-01T13:45:00Z". The caller must pass UTC, because
            // no conversion is done here.
            newDate.Value = string.Format(CultureInfo.InvariantCulture, "{0:s}Z", universalTime);
            return newDate;
        }
    }
}
