/*
 * Client proxy for a SOAP web service that handles Advanced Find saved queries, views and entity
 * field and link lists. Each operation sends its arguments as a document/literal wrapped message
 * in the 2006 CRM web-services namespace and returns the single value of the reply as a string.
 * Every operation comes in three forms: a blocking method built on Invoke, and a Begin/End pair
 * built on BeginInvoke and EndInvoke. The End call must receive the IAsyncResult returned by its
 * matching Begin call. All forms send to whatever the inherited Url holds when the call is made.
 */
namespace RenlaTra.AddOns.Common.CRMAdvancedFindServiceLink {
    using System.Xml.Serialization;
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    
    
    /// <remarks/>
    [System.Web.Services.WebServiceBindingAttribute(Name="AdvancedFindSoap", Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class AdvancedFind : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public AdvancedFind() {
            // This is only the default endpoint. Assigning Url after construction and before a
            // call sends that call to another server.
            this.Url = "http://crmserver.example/appwebservices/advancedfind.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/GetQueryList", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetQueryList(string entityName, int queryType, bool includeSystemQuery, bool includeUserQuery, bool includeAPIQuery) {
            // Invoke finds this method's SOAP attributes through the name string, so the string
            // must stay equal to the method name. The array order must match the parameter order,
            // and the parameter names become the child element names inside the wrapper element.
            object[] results = this.Invoke("GetQueryList", new object[] {
                        entityName,
                        queryType,
                        includeSystemQuery,
                        includeUserQuery,
                        includeAPIQuery});
            // Slot 0 holds the deserialized return value. A SOAP fault is thrown by Invoke as a
            // SoapException, so this line runs only after a normal reply.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetQueryList(string entityName, int queryType, bool includeSystemQuery, bool includeUserQuery, bool includeAPIQuery, System.AsyncCallback callback, object asyncState) {
            // This runs the same exchange without blocking. The name string selects the attributed
            // synchronous method above, so both forms build identical messages. callback fires on
            // completion, and asyncState comes back as IAsyncResult.AsyncState.
            return this.BeginInvoke("GetQueryList", new object[] {
                        entityName,
                        queryType,
                        includeSystemQuery,
                        includeUserQuery,
                        includeAPIQuery}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetQueryList(System.IAsyncResult asyncResult) {
            // EndInvoke waits if the reply has not arrived yet. It rethrows any fault or transport
            // error from the call started by BeginGetQueryList.
            object[] results = this.EndInvoke(asyncResult);
            // The unpacking matches the blocking form: the one returned string sits in slot 0.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/GetDefaultAdvancedFindView", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetDefaultAdvancedFindView(string entityName, bool viewIDOnly) {
            // Two wrapped arguments, in signature order. viewIDOnly is sent as a boolean child
            // element, and the content of the returned string is set by the service, not by this
            // proxy.
            object[] results = this.Invoke("GetDefaultAdvancedFindView", new object[] {
                        entityName,
                        viewIDOnly});
            // Slot 0 holds the service's string reply for the default view of entityName.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetDefaultAdvancedFindView(string entityName, bool viewIDOnly, System.AsyncCallback callback, object asyncState) {
            // The async start of GetDefaultAdvancedFindView shares the name string and argument
            // order with the blocking form, so the wire message is the same.
            return this.BeginInvoke("GetDefaultAdvancedFindView", new object[] {
                        entityName,
                        viewIDOnly}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetDefaultAdvancedFindView(System.IAsyncResult asyncResult) {
            // Pass the IAsyncResult from BeginGetDefaultAdvancedFindView. Errors from that call
            // surface here, not at Begin.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 0 holds the reply string, as in the blocking call.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/GetUserQuery", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetUserQuery(string id) {
            // id is a string, not a Guid, so the proxy sends whatever text it is given without
            // checking its format.
            object[] results = this.Invoke("GetUserQuery", new object[] {
                        id});
            // Slot 0 holds the returned query as a string.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetUserQuery(string id, System.AsyncCallback callback, object asyncState) {
            // The non-blocking form of GetUserQuery sends the same single id element.
            return this.BeginInvoke("GetUserQuery", new object[] {
                        id}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetUserQuery(System.IAsyncResult asyncResult) {
            // This completes the GetUserQuery exchange and rethrows any fault it produced.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 0 holds the query string from the reply.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/CreateAndRetrieveUserQue" +
            "ry", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string CreateAndRetrieveUserQuery(string entityName, int queryType, System.Xml.XmlNode name, System.Xml.XmlNode description, string fetchXml, string layoutXml) {
            // name and description are XmlNode objects handed to the serializer as XML, while
            // fetchXml and layoutXml are plain strings whose markup is escaped into element text.
            // UpdateUserQuery takes name and description as strings instead.
            object[] results = this.Invoke("CreateAndRetrieveUserQuery", new object[] {
                        entityName,
                        queryType,
                        name,
                        description,
                        fetchXml,
                        layoutXml});
            // Slot 0 holds the string the service returns after creating the query.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginCreateAndRetrieveUserQuery(string entityName, int queryType, System.Xml.XmlNode name, System.Xml.XmlNode description, string fetchXml, string layoutXml, System.AsyncCallback callback, object asyncState) {
            // Six arguments in the same order as the blocking form. The XmlNode values are
            // serialized when the request is written.
            return this.BeginInvoke("CreateAndRetrieveUserQuery", new object[] {
                        entityName,
                        queryType,
                        name,
                        description,
                        fetchXml,
                        layoutXml}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndCreateAndRetrieveUserQuery(System.IAsyncResult asyncResult) {
            // Any fault from the create surfaces here, when the exchange is completed.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 0 holds the string reply of the create.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/UpdateUserQuery", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UpdateUserQuery(string id, string fetchXml, string layoutXml, string name, string description) {
            // The argument order here (id, fetchXml, layoutXml, name, description) differs from
            // CreateAndRetrieveUserQuery, so each array must follow its own method's signature.
            object[] results = this.Invoke("UpdateUserQuery", new object[] {
                        id,
                        fetchXml,
                        layoutXml,
                        name,
                        description});
            // Slot 0 holds the service's string answer to the update.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginUpdateUserQuery(string id, string fetchXml, string layoutXml, string name, string description, System.AsyncCallback callback, object asyncState) {
            // The async start of UpdateUserQuery uses the same five strings in the same order.
            return this.BeginInvoke("UpdateUserQuery", new object[] {
                        id,
                        fetchXml,
                        layoutXml,
                        name,
                        description}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndUpdateUserQuery(System.IAsyncResult asyncResult) {
            // This waits for the update to finish and throws any fault it returned.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 0 holds the string reply to the update.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/GetSystemQuery", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetSystemQuery(string id) {
            // Like GetUserQuery, this sends one string id, and the proxy does not check its
            // format.
            object[] results = this.Invoke("GetSystemQuery", new object[] {
                        id});
            // Slot 0 holds the returned system query as a string.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetSystemQuery(string id, System.AsyncCallback callback, object asyncState) {
            // The non-blocking form of GetSystemQuery sends one id element.
            return this.BeginInvoke("GetSystemQuery", new object[] {
                        id}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetSystemQuery(System.IAsyncResult asyncResult) {
            // This completes GetSystemQuery and rethrows its fault, if any.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 0 holds the reply string.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/GetEntityFieldList", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetEntityFieldList(string entityName) {
            // A single wrapped entityName element. The field list comes back as one string that
            // the caller must parse.
            object[] results = this.Invoke("GetEntityFieldList", new object[] {
                        entityName});
            // Slot 0 holds the field list string.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetEntityFieldList(string entityName, System.AsyncCallback callback, object asyncState) {
            // The async start of GetEntityFieldList sends the same entityName element.
            return this.BeginInvoke("GetEntityFieldList", new object[] {
                        entityName}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetEntityFieldList(System.IAsyncResult asyncResult) {
            // Pass the IAsyncResult from BeginGetEntityFieldList. Any error is thrown here.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 0 holds the field list string.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/GetLinkedEntityList", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetLinkedEntityList(string entityName) {
            // A single wrapped entityName element. The linked entity list comes back as one string
            // for the caller to parse.
            object[] results = this.Invoke("GetLinkedEntityList", new object[] {
                        entityName});
            // Slot 0 holds the linked entity list string.
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetLinkedEntityList(string entityName, System.AsyncCallback callback, object asyncState) {
            // The non-blocking form of GetLinkedEntityList sends the same message.
            return this.BeginInvoke("GetLinkedEntityList", new object[] {
                        entityName}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetLinkedEntityList(System.IAsyncResult asyncResult) {
            // This completes GetLinkedEntityList and rethrows any fault.
            object[] results = this.EndInvoke(asyncResult);
            // Slot 0 holds the list string, matching the blocking form.
            return ((string)(results[0]));
        }
    }
}
