namespace RenlaTra.ReportBuilder.CrmProxy {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    /// <summary>
    /// Proxy of the CRM's AppWebServices/Reports.asmx: the report queries of a report filter and
    /// the reports related to an entity.
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name="ReportsSoap", Namespace="http://schemas.microsoft.com/crm/2006/WebServices")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class Reports : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public Reports() {
            this.Url = "http://crmserver.example/AppWebServices/Reports.asmx";
        }
        
        /// <summary>
        /// Turns the fetch XML of each ReportEntity of a ReportFilter into its SQL, returned as
        /// XML text with one element per entity holding the SELECT.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/BuildReportQueries", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string BuildReportQueries(string reportFilter, bool useDefaultFilter) {
            object[] results = this.Invoke("BuildReportQueries", new object[] {
                        reportFilter,
                        useDefaultFilter});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// The reports saved for an entity type code, as &lt;relatedreports&gt; XML text.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/crm/2006/WebServices/GetRelatedReports", RequestNamespace="http://schemas.microsoft.com/crm/2006/WebServices", ResponseNamespace="http://schemas.microsoft.com/crm/2006/WebServices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetRelatedReports(uint languageCode, int objectTypeCode) {
            object[] results = this.Invoke("GetRelatedReports", new object[] {
                        languageCode,
                        objectTypeCode});
            return ((string)(results[0]));
        }
    }
}
