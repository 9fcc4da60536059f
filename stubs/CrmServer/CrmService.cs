// Part of the CRM server stand-in: /mscrmservices/2006/crmservice.asmx, the Execute messages that the
// program sends (WhoAmI, RetrieveUserPrivileges, Retrieve of systemuser, organization and
// businessunit, RetrieveLicenseCount), answered from crm.xml. Any other request gets a SOAP fault.
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using System.Xml.Serialization;
using RenlaTra.AddOns.Common.CRMServiceLink;

namespace CrmServerStandIn
{
    static class CrmService
    {
        const string Ns = "http://schemas.microsoft.com/crm/2006/WebServices";
        static readonly XmlSerializer requestSerializer = new XmlSerializer(typeof(Request), new XmlRootAttribute("Request") { Namespace = Ns });

        public static void Process(HttpContext context, XmlElement call)
        {
            if (call.LocalName != "Request")
                throw new NotSupportedException("The CRM stand-in answers only Execute, not " + call.LocalName + ".");
            var request = (Request)requestSerializer.Deserialize(new XmlNodeReader(call));
            Soap.Write(context.Response, Soap.Serialize(Execute(request, new CrmData()), "Response", Ns, typeof(Response)));
        }

        static Response Execute(Request request, CrmData data)
        {
            XmlElement user = data.SignedInUser;
            XmlElement org = data.Organization;
            if (request is WhoAmIRequest)
                return new WhoAmIResponse
                {
                    UserId = new Guid(user.GetAttribute("id")),
                    BusinessUnitId = new Guid(user.GetAttribute("businessunitid")),
                    OrganizationId = new Guid(org.GetAttribute("id"))
                };
            if (request is RetrieveUserPrivilegesRequest)
            {
                var privileges = new List<RolePrivilege>();
                // Each privilege comes back with only its PrivilegeId set; Depth and
                // BusinessUnitId, which the CRM's RolePrivilege also carries, stay at their
                // defaults here.
                foreach (XmlElement p in data.User(((RetrieveUserPrivilegesRequest)request).UserId).SelectNodes("privilege"))
                    privileges.Add(new RolePrivilege { PrivilegeId = new Guid(p.GetAttribute("id")) });
                return new RetrieveUserPrivilegesResponse { RolePrivileges = privileges.ToArray() };
            }
            if (request is RetrieveLicenseCountRequest)
            {
                XmlElement licenses = (XmlElement)data.Root.SelectSingleNode("licenses");
                return new RetrieveLicenseCountResponse
                {
                    AvailableCount = int.Parse(licenses.GetAttribute("available")),
                    GrantedLicenseCount = int.Parse(licenses.GetAttribute("granted"))
                };
            }
            if (request is RetrieveRequest)
                return new RetrieveResponse { BusinessEntity = Retrieve((RetrieveRequest)request, data) };
            throw new NotSupportedException("The CRM stand-in does not answer " + request.GetType().Name + ".");
        }

        /// <summary>The entity with only the columns asked for.</summary>
        static BusinessEntity Retrieve(RetrieveRequest request, CrmData data)
        {
            // Only a plain ColumnSet is taken: an AllColumns set, which the CRM answers with every
            // column of the entity, fails this cast here.
            var columns = new List<string>(((ColumnSet)request.ColumnSet).Attributes ?? new string[0]);
            Guid orgId = new Guid(data.Organization.GetAttribute("id"));
            if (request.Target is TargetRetrieveSystemUser)
            {
                XmlElement e = data.User(((TargetRetrieveSystemUser)request.Target).EntityId);
                var result = new systemuser();
                if (columns.Contains("fullname")) result.fullname = e.GetAttribute("fullname");
                if (columns.Contains("organizationid")) result.organizationid = new Lookup { type = "organization", Value = orgId };
                return result;
            }
            if (request.Target is TargetRetrieveBusinessUnit)
            {
                XmlElement e = data.ById("businessunit", ((TargetRetrieveBusinessUnit)request.Target).EntityId);
                var result = new businessunit();
                if (columns.Contains("name")) result.name = e.GetAttribute("name");
                if (columns.Contains("organizationid")) result.organizationid = new Lookup { type = "organization", Value = orgId };
                return result;
            }
            if (request.Target is TargetRetrieveOrganization)
            {
                XmlElement e = data.ById("organization", ((TargetRetrieveOrganization)request.Target).EntityId);
                var result = new organization();
                if (columns.Contains("name")) result.name = e.GetAttribute("name");
                return result;
            }
            throw new NotSupportedException("The CRM stand-in does not retrieve " + request.Target.GetType().Name + ".");
        }
    }
}
