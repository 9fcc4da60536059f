/*
 * Typed SOAP client for the CRM 2006 core service, together with the XML-serializable data classes
 * its messages carry. CrmService sends document/literal bare messages: each argument becomes its
 * own body element in the web-services namespace, named after its parameter. Every operation
 * declares the optional CallerId header, whose value comes from the public CallerIdValue field.
 * Each operation has a blocking form over Invoke and a Begin/End pair over BeginInvoke and
 * EndInvoke. The other classes are plain field holders that XmlSerializer maps to the CoreTypes,
 * Query and Scheduling namespaces. Some nest recursively, such as FilterExpression holding Filters
 * and LinkEntity holding LinkEntities, and CrmDateTime writes date and time as XML attributes with
 * Value as element text.
 */
namespace RenlaTra.AddOns.Common.CRMServiceLink {
    using System.Xml.Serialization;
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.Web.Services.WebServiceBindingAttribute(Name="CrmServiceSoap", Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(CrmReference))]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class CrmService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public CallerId CallerIdValue;
        
        /// <remarks/>
        public CrmService() {
            // This is only the default endpoint; set Url before a call to target another server.
            // CallerIdValue starts out null, and the header is written only when that field holds
            // an object, so callers wanting a CallerId must assign one with CallerGuid set.
            this.Url = "http://crmserver.example:5555/mscrmservices/2006/crmservice.asmx";
        }

        /// <summary>
        /// The header attribute binds the field by its string name, so renaming CallerIdValue
        /// without changing this string breaks the header mapping. Because of the bare style and
        /// the renamed return element, the request body is a single Request element and the reply
        /// is read from a Response element, both in the web-services namespace.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("CallerIdValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/Execute", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute("Response", Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
        public Response Execute([System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")] Request Request) {
            // Invoke resolves this method's attributes through the "Execute" string, so the string
            // must equal the method name. Its one argument becomes the only element in the SOAP
            // body.
            object[] results = this.Invoke("Execute", new object[] {
                        Request});
            // Slot 0 holds the Response read from the reply. Faults are thrown by Invoke as
            // SoapException, so reaching this line means the service returned a normal body.
            return ((Response)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginExecute(Request Request, System.AsyncCallback callback, object asyncState) {
            // Begin methods carry no header or message attributes of their own. BeginInvoke takes
            // those settings from the synchronous Execute through the name string, so
            // CallerIdValue is sent on this path too.
            return this.BeginInvoke("Execute", new object[] {
                        Request}, callback, asyncState);
        }
        
        /// <remarks/>
        public Response EndExecute(System.IAsyncResult asyncResult) {
            // EndInvoke blocks until the Execute reply arrives. It is where a fault or transport
            // error from this exchange is thrown.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 0 holds the Response element, unpacked the same way as in the blocking form.
            return ((Response)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/Fetch", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("CallerIdValue")]
        [return: System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
        public string Fetch([System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")] string fetchXml) {
            // fetchXml is a plain string, so its markup is escaped into element text rather than
            // embedded as XML. The reply is likewise a single string the caller must parse.
            object[] results = this.Invoke("Fetch", new object[] {
                        fetchXml});
            // Slot 0 holds the result text returned by the service.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginFetch(string fetchXml, System.AsyncCallback callback, object asyncState) {
            // The async Fetch shares the attributes, including the CallerId header, of the
            // blocking Fetch through the "Fetch" name string.
            return this.BeginInvoke("Fetch", new object[] {
                        fetchXml}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndFetch(System.IAsyncResult asyncResult) {
            // This completes the Fetch exchange and rethrows any fault it produced.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 0 holds the result string.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("CallerIdValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/Create", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
        public System.Guid Create([System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")] BusinessEntity entity) {
            // entity is declared as the BusinessEntity base. XmlSerializer writes a derived
            // runtime type with an xsi:type marker only if that type is known to it, and otherwise
            // serialization fails before anything is sent.
            object[] results = this.Invoke("Create", new object[] {
                        entity});
            // Slot 0 holds the Guid returned in the reply, unboxed from object.
            return ((System.Guid)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginCreate(BusinessEntity entity, System.AsyncCallback callback, object asyncState) {
            // The async Create sends the same single entity element and the same header settings
            // as the blocking form.
            return this.BeginInvoke("Create", new object[] {
                        entity}, callback, asyncState);
        }
        
        /// <remarks/>
        public System.Guid EndCreate(System.IAsyncResult asyncResult) {
            // Pass the IAsyncResult from BeginCreate. Any fault from the create is thrown here.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 0 holds the returned Guid, unboxed as in the blocking form.
            return ((System.Guid)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("CallerIdValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/Delete", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        public void Delete([System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")] string entityName, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")] System.Guid id) {
            // This is a void operation: Invoke's result array is discarded, and success shows only
            // as returning without an exception. entityName and id go out as two sibling bare
            // elements in that order.
            this.Invoke("Delete", new object[] {
                        entityName,
                        id});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginDelete(string entityName, System.Guid id, System.AsyncCallback callback, object asyncState) {
            // The async Delete sends the same two elements and picks up the header setting from
            // the synchronous Delete by name.
            return this.BeginInvoke("Delete", new object[] {
                        entityName,
                        id}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndDelete(System.IAsyncResult asyncResult) {
            // EndInvoke is still required even though nothing is returned: it completes the
            // exchange and throws any fault from the delete.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("CallerIdValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/Retrieve", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [return: System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
        public BusinessEntity Retrieve([System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")] string entityName, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")] System.Guid id, [System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")] ColumnSetBase columnSet) {
            // Three sibling bare elements, in the order entityName, id, columnSet. columnSet is
            // typed as a base class, so the concrete object passed must be a type the serializer
            // knows.
            object[] results = this.Invoke("Retrieve", new object[] {
                        entityName,
                        id,
                        columnSet});
            // The result is typed as the BusinessEntity base. The object actually created follows
            // the type named in the reply, so callers downcast to the class they expect.
            return ((BusinessEntity)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRetrieve(string entityName, System.Guid id, ColumnSetBase columnSet, System.AsyncCallback callback, object asyncState) {
            // The async Retrieve uses the same three arguments in the same order as the blocking
            // form.
            return this.BeginInvoke("Retrieve", new object[] {
                        entityName,
                        id,
                        columnSet}, callback, asyncState);
        }
        
        /// <remarks/>
        public BusinessEntity EndRetrieve(System.IAsyncResult asyncResult) {
            // This waits for the Retrieve reply and throws any fault it carried.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 0 holds the retrieved entity, typed as the base class as in the blocking form.
            return ((BusinessEntity)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/RetrieveMultiple", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("CallerIdValue")]
        [return: System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
        public BusinessEntityCollection RetrieveMultiple([System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")] QueryBase query) {
            // query is typed as QueryBase, so the object passed must be a type the serializer
            // knows. It is written as the only body element, alongside the optional CallerId
            // header.
            object[] results = this.Invoke("RetrieveMultiple", new object[] {
                        query});
            // Slot 0 holds the BusinessEntityCollection read from the reply.
            return ((BusinessEntityCollection)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginRetrieveMultiple(QueryBase query, System.AsyncCallback callback, object asyncState) {
            // The async RetrieveMultiple sends the same query element and header settings, looked
            // up through the "RetrieveMultiple" name string.
            return this.BeginInvoke("RetrieveMultiple", new object[] {
                        query}, callback, asyncState);
        }
        
        /// <remarks/>
        public BusinessEntityCollection EndRetrieveMultiple(System.IAsyncResult asyncResult) {
            // This completes the RetrieveMultiple exchange and rethrows any fault.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 0 holds the collection, unpacked as in the blocking form.
            return ((BusinessEntityCollection)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/Update", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Bare)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("CallerIdValue")]
        public void Update([System.Xml.Serialization.XmlElementAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")] BusinessEntity entity) {
            // The entity object is serialized by XmlSerializer rules for its runtime type, and no
            // value comes back, so a failed update appears only as an exception from Invoke.
            this.Invoke("Update", new object[] {
                        entity});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUpdate(BusinessEntity entity, System.AsyncCallback callback, object asyncState) {
            // The async Update sends the same entity element and takes its attributes from the
            // synchronous Update by name.
            return this.BeginInvoke("Update", new object[] {
                        entity}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndUpdate(System.IAsyncResult asyncResult) {
            // This call must still be made to finish the exchange: a fault from the update is
            // thrown here, and the result array is discarded.
            this.EndInvoke(asyncResult);
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices", IsNullable=true)]
    public class CallerId : System.Web.Services.Protocols.SoapHeader {
        
        /// <remarks/>
        public System.Guid CallerGuid;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Scheduling")]
    public class ObjectiveRelation {
        
        /// <remarks/>
        public System.Guid ResourceSpecId;
        
        /// <remarks/>
        public string ObjectiveExpression;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Scheduling")]
    public class ConstraintRelation {
        
        /// <remarks/>
        public System.Guid ObjectId;
        
        /// <remarks/>
        public string ConstraintType;
        
        /// <remarks/>
        public string Constraints;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Scheduling")]
    public class AppointmentRequest {
        
        /// <remarks/>
        public System.Guid ServiceId;
        
        /// <remarks/>
        public int AnchorOffset;
        
        /// <remarks/>
        public int UserTimeZoneCode;
        
        /// <remarks/>
        public int RecurrenceDuration;
        
        /// <remarks/>
        public int RecurrenceTimeZoneCode;
        
        /// <remarks/>
        public AppointmentsToIgnore[] AppointmentsToIgnore;
        
        /// <remarks/>
        public RequiredResource[] RequiredResources;
        
        /// <remarks/>
        public CrmDateTime SearchWindowStart;
        
        /// <remarks/>
        public CrmDateTime SearchWindowEnd;
        
        /// <remarks/>
        public CrmDateTime SearchRecurrenceStart;
        
        /// <remarks/>
        public string SearchRecurrenceRule;
        
        /// <remarks/>
        public int Duration;
        
        /// <remarks/>
        public ConstraintRelation[] Constraints;
        
        /// <remarks/>
        public ObjectiveRelation[] Objectives;
        
        /// <remarks/>
        public SearchDirection Direction;
        
        /// <remarks/>
        public int NumberOfResults;
        
        /// <remarks/>
        public System.Guid[] Sites;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Scheduling")]
    public class AppointmentsToIgnore {
        
        /// <remarks/>
        public System.Guid[] Appointments;
        
        /// <remarks/>
        public System.Guid ResourceId;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Scheduling")]
    public class RequiredResource {
        
        /// <remarks/>
        public System.Guid ResourceId;
        
        /// <remarks/>
        public System.Guid ResourceSpecId;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    public class CrmDateTime {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string date;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string time;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class Moniker {
        
        /// <remarks/>
        public System.Guid Id;
        
        /// <remarks/>
        public string Name;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class OrderExpression {
        
        /// <remarks/>
        public string AttributeName;
        
        /// <remarks/>
        public OrderType OrderType;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class ConditionExpression {
        
        /// <remarks/>
        public string AttributeName;
        
        /// <remarks/>
        public ConditionOperator Operator;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Value")]
        public object[] Values;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class FilterExpression {
        
        /// <remarks/>
        public LogicalOperator FilterOperator;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Condition", IsNullable=false)]
        public ConditionExpression[] Conditions;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute("Filter", IsNullable=false)]
        public FilterExpression[] Filters;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class LinkEntity {
        
        /// <remarks/>
        public string LinkFromAttributeName;
        
        /// <remarks/>
        public string LinkFromEntityName;
        
        /// <remarks/>
        public string LinkToEntityName;
        
        /// <remarks/>
        public string LinkToAttributeName;
        
        /// <remarks/>
        public JoinOperator JoinOperator;
        
        /// <remarks/>
        public FilterExpression LinkCriteria;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayItemAttribute(IsNullable=false)]
        public LinkEntity[] LinkEntities;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Query")]
    public class PagingInfo {
        
        /// <remarks/>
        public int PageNumber;
        
        /// <remarks/>
        public int Count;
        
        /// <remarks/>
        public string PagingCookie;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class SecurityPrincipal {
        
        /// <remarks/>
        public System.Guid PrincipalId;
        
        /// <remarks/>
        public SecurityPrincipalType Type;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/CoreTypes")]
    public class PrincipalAccess {
        
        /// <remarks/>
        public SecurityPrincipal Principal;
        
        /// <remarks/>
        public AccessRights AccessMask;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Scheduling")]
    public class ProposalParty {
        
        /// <remarks/>
        public System.Guid ResourceId;
        
        /// <remarks/>
        public System.Guid ResourceSpecId;
        
        /// <remarks/>
        public string DisplayName;
        
        /// <remarks/>
        public string EntityName;
        
        /// <remarks/>
        public double EffortRequired;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Scheduling")]
    public class AppointmentProposal {
        
        /// <remarks/>
        public CrmDateTime Start;
        
        /// <remarks/>
        public CrmDateTime End;
        
        /// <remarks/>
        public System.Guid SiteId;
        
        /// <remarks/>
        public string SiteName;
        
        /// <remarks/>
        public ProposalParty[] ProposalParties;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Scheduling")]
    public class SearchResults {
        
        /// <remarks/>
        public AppointmentProposal[] Proposals;
        
        /// <remarks/>
        public TraceInfo TraceInfo;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Scheduling")]
    public class TraceInfo {
        
        /// <remarks/>
        public ErrorInfo[] ErrorInfoList;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Scheduling")]
    public class ErrorInfo {
        
        /// <remarks/>
        public ResourceInfo[] ResourceList;
        
        /// <remarks/>
        public string ErrorCode;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Scheduling")]
    public class ResourceInfo {
        
        /// <remarks/>
        public System.Guid Id;
        
        /// <remarks/>
        public string DisplayName;
        
        /// <remarks/>
        public string EntityName;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Scheduling")]
    public class TimeInfo {
        
        /// <remarks/>
        public CrmDateTime Start;
        
        /// <remarks/>
        public CrmDateTime End;
        
        /// <remarks/>
        public TimeCode TimeCode;
        
        /// <remarks/>
        public SubCode SubCode;
        
        /// <remarks/>
        public System.Guid SourceId;
        
        /// <remarks/>
        public System.Guid CalendarId;
        
        /// <remarks/>
        public int SourceTypeCode;
        
        /// <remarks/>
        public bool IsActivity;
        
        /// <remarks/>
        public int ActivityStatusCode;
        
        /// <remarks/>
        public double Effort;
        
        /// <remarks/>
        public string DisplayText;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/crm/2006/Scheduling")]
    public class ValidationResult {
        
        /// <remarks/>
        public bool ValidationSuccess;
        
        /// <remarks/>
        public TraceInfo TraceInfo;
        
        /// <remarks/>
        public System.Guid ActivityId;
    }
}
