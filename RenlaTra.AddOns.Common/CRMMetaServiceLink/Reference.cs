/*
 * Client proxy for the CRM metadata web service: MetadataService sends one SOAP document-literal
 * RetrieveEntityMetadata request over HTTP, and XmlSerializer maps the reply onto EntityMetadata.
 * The entity name and an EntityFlags value travel as wrapped child elements in the WebServices
 * namespace, while the reply's types belong to the Metadata namespace, so a change to either
 * namespace string stops the reply from matching. The reply's Attributes array is read from
 * repeated Attribute elements into AttributeMetadata objects, each with an AttributeType.
 * EntityFlags is a flags enum with power-of-two values, so callers can OR them, e.g.
 * IncludeAttributes | IncludePrivileges is 6, which XmlSerializer writes as the space-separated
 * names "IncludeAttributes IncludePrivileges".
 */
namespace RenlaTra.AddOns.Common.CRMMetaServiceLink {
    using System.Xml.Serialization;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.Web.Services.WebServiceBindingAttribute(Name="MetadataServiceSoap", Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class MetadataService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public MetadataService() {
            // Default endpoint. Callers assign Url after construction.
            this.Url = "http://crmserver.example:5555/mscrmservices/2006/metadataservice.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/RetrieveEntityMetadata", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("RetrieveEntityMetadataResult")]
        public EntityMetadata RetrieveEntityMetadata(string entityName, EntityFlags flags) {
            // Wrapped style: the parameter names are the element names the server reads.
            object[] results = this.Invoke("RetrieveEntityMetadata", new object[] {
                        entityName,
                        flags});
            // Invoke returns the deserialized reply parts in an object array, with the method's
            // return element, RetrieveEntityMetadataResult, at index 0. This cast is the only
            // conversion applied, so the element must deserialize as EntityMetadata. A SOAP fault
            // from the server surfaces as an exception out of Invoke rather than as a result here.
            return ((EntityMetadata)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class EntityMetadata {
        
        /// <remarks/>
        public string Name;
        
        /// <remarks/>
        public string DisplayName;
        
        /// <remarks/>
        public int ObjectTypeCode;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Attribute", IsNullable=false)]
        public AttributeMetadata[] Attributes;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public class AttributeMetadata {
        
        /// <remarks/>
        public string Name;
        
        /// <remarks/>
        public string DisplayName;
        
        /// <remarks/>
        public AttributeType Type;
    }
    
    /// <remarks/>
    [System.FlagsAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public enum EntityFlags {
        
        /// <remarks/>
        EntityOnly = 1,
        
        /// <remarks/>
        IncludeAttributes = 2,
        
        /// <remarks/>
        IncludePrivileges = 4,
        
        /// <remarks/>
        IncludeRelationships = 8,
        
        /// <remarks/>
        All = 16,
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Metadata")]
    public enum AttributeType {
        
        /// <remarks/>
        Boolean,
        
        /// <remarks/>
        Customer,
        
        /// <remarks/>
        DateTime,
        
        /// <remarks/>
        Decimal,
        
        /// <remarks/>
        Float,
        
        /// <remarks/>
        Integer,
        
        /// <remarks/>
        Internal,
        
        /// <remarks/>
        Lookup,
        
        /// <remarks/>
        Memo,
        
        /// <remarks/>
        Money,
        
        /// <remarks/>
        Owner,
        
        /// <remarks/>
        PartyList,
        
        /// <remarks/>
        Picklist,
        
        /// <remarks/>
        PrimaryKey,
        
        /// <remarks/>
        State,
        
        /// <remarks/>
        Status,
        
        /// <remarks/>
        String,
        
        /// <remarks/>
        UniqueIdentifier,
        
        /// <remarks/>
        Virtual,
    }
}
