// Stand-in for the CRM SDK's Microsoft.Crm.Platform.Proxy assembly (BizUser, CUserAuth), which no
// package registry serves. Only the members the add-ons call are here; each call is a real SOAP
// request to Url (the CRM server's /mscrmservices/BizUser.srf).
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace Microsoft.Crm.Platform.Proxy
{
    [WebServiceBinding(Name = "BizUserSoap", Namespace = BizUser.Namespace)]
    public class BizUser : SoapHttpClientProtocol
    {
        public const string Namespace = "http://schemas.microsoft.com/crm/2006/WebServices";

        /// <summary>The signed-in user: his id and business unit.</summary>
        [SoapDocumentMethod(Namespace + "/WhoAmI", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public CUserAuth WhoAmI()
        {
            return (CUserAuth)Invoke("WhoAmI", new object[0])[0];
        }

        /// <summary>The business unit of a user, as XML text holding an organizationid element with a name attribute.</summary>
        [SoapDocumentMethod(Namespace + "/RetrieveBusiness", RequestNamespace = Namespace, ResponseNamespace = Namespace)]
        public string RetrieveBusiness(CUserAuth userAuth, Guid userId)
        {
            return (string)Invoke("RetrieveBusiness", new object[] { userAuth, userId })[0];
        }
    }

    [XmlType(Namespace = BizUser.Namespace)]
    public class CUserAuth
    {
        public Guid UserId;
        public Guid BusinessId;
    }
}
