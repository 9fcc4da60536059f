// Part of the CRM server stand-in: /mscrmservices/2006/metadataservice.asmx RetrieveEntityMetadata,
// an entity's attributes (name, display name, type) from crm.xml.
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using RenlaTra.AddOns.Common.CRMMetaServiceLink;

namespace CrmServerStandIn
{
    static class Metadata
    {
        const string Ns = "http://schemas.microsoft.com/crm/2006/WebServices";

        public static XmlElement Entity(CrmData data, string name)
        {
            foreach (XmlElement e in data.Root.SelectNodes("entity"))
                if (string.Equals(e.GetAttribute("name"), name, StringComparison.OrdinalIgnoreCase)) return e;
            throw new ArgumentException("No entity " + name + ".");
        }

        public static void Process(HttpContext context, XmlElement call)
        {
            if (call.LocalName != "RetrieveEntityMetadata")
                throw new NotSupportedException("The CRM stand-in's metadata service answers only RetrieveEntityMetadata.");
            // Only entityName is read. The flags argument of RetrieveEntityMetadata is ignored and
            // attributes are always returned, whereas the CRM includes them only when the flags
            // ask for them.
            XmlElement entity = Entity(new CrmData(), Soap.Arg(call, "entityName"));
            var attributes = new List<AttributeMetadata>();
            foreach (XmlElement a in entity.SelectNodes("attribute"))
                attributes.Add(new AttributeMetadata
                {
                    Name = a.GetAttribute("name"),
                    DisplayName = a.GetAttribute("displayname"),
                    Type = (AttributeType)Enum.Parse(typeof(AttributeType), a.GetAttribute("type"))
                });
            var metadata = new EntityMetadata
            {
                Name = entity.GetAttribute("name"),
                DisplayName = entity.GetAttribute("displayname"),
                ObjectTypeCode = int.Parse(entity.GetAttribute("objecttypecode")),
                Attributes = attributes.ToArray()
            };
            Soap.WriteResponse(context.Response, "RetrieveEntityMetadata", Ns, Soap.Serialize(metadata, "RetrieveEntityMetadataResult", Ns));
        }
    }
}
