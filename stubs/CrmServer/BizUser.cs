// Part of the CRM server stand-in: /mscrmservices/BizUser.srf, the CRM 4 user service that the
// add-on licence asks: WhoAmI (the signed-in user and business unit) and RetrieveBusiness (the
// business unit of a user, with its organization's name).
using System;
using System.Web;
using System.Xml;
using Microsoft.Crm.Platform.Proxy;

namespace CrmServerStandIn
{
    static class BizUserService
    {
        public static void Process(HttpContext context, XmlElement call)
        {
            var data = new CrmData();
            XmlElement user = data.SignedInUser;
            if (call.LocalName == "WhoAmI")
            {
                var auth = new CUserAuth { UserId = new Guid(user.GetAttribute("id")), BusinessId = new Guid(user.GetAttribute("businessunitid")) };
                Soap.WriteResponse(context.Response, "WhoAmI", BizUser.Namespace, Soap.Serialize(auth, "WhoAmIResult", BizUser.Namespace));
            }
            else if (call.LocalName == "RetrieveBusiness")
            {
                XmlElement unit = data.ById("businessunit", new Guid(data.User(new Guid(Soap.Arg(call, "userId"))).GetAttribute("businessunitid")));
                XmlElement org = data.ById("organization", new Guid(unit.GetAttribute("organizationid")));
                string business = string.Format("<businessunit><businessunitid>{0}</businessunitid><name>{1}</name><organizationid name=\"{2}\">{3}</organizationid></businessunit>",
                    unit.GetAttribute("id"), Soap.Escape(unit.GetAttribute("name")), Soap.Escape(org.GetAttribute("name")).Replace("\"", "&quot;"), org.GetAttribute("id"));
                Soap.WriteResult(context.Response, "RetrieveBusiness", BizUser.Namespace, Soap.Escape(business));
            }
            else
                throw new NotSupportedException("The CRM stand-in's BizUser does not answer " + call.LocalName + ".");
        }
    }
}
