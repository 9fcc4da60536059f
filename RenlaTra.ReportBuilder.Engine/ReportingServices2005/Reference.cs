/*
 * Calls the report server's execution web service over SOAP: ReportExecutionService sends each
 * request, and the other types are the XML shapes of its header and replies. Every call carries
 * ExecutionHeaderValue as a SOAP header. LoadReportDefinition sends the definition bytes as
 * base64, and because its header is InOut, it stores the execution id the server returns in that
 * same field, while Render, GetExecutionInfo and RenderStream only send it. The calls therefore
 * depend on order: LoadReportDefinition, or setting ExecutionHeaderValue by hand, must come first,
 * and one proxy instance holds one execution at a time. Render returns the document and the ids of
 * its extra streams, which RenderStream then fetches one by one.
 */
namespace RenlaTra.ReportBuilder.Engine.ReportingServices2005 {
    using System.Xml.Serialization;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    /// <summary>
    /// Proxy of the report server's 2005 execution service (ReportExecution2005.asmx): a report
    /// definition is loaded into an execution, whose id travels in ExecutionHeaderValue, then
    /// rendered.
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name="ReportExecutionServiceSoap", Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class ReportExecutionService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public ExecutionHeader ExecutionHeaderValue;
        
        /// <remarks/>
        public ReportExecutionService() {
            // Default endpoint only; Url must be set to the real server's ReportExecution2005.asmx
            // before the first call.
            this.Url = "http://reportserver.example/ReportServer/ReportExecution2005.asmx";
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ExecutionHeaderValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices/LoadReportDefinition", RequestNamespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices", ResponseNamespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("executionInfo")]
        public ExecutionInfo LoadReportDefinition([System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] Definition, out Warning[] warnings) {
            // Only Definition goes in the body; the execution id comes back through the InOut
            // header into ExecutionHeaderValue, which the later calls rely on. The warnings out
            // parameter is not sent.
            object[] results = this.Invoke("LoadReportDefinition", new object[] {
                        Definition});
            // Out parameters follow the return value in the results array, in declaration order,
            // so warnings sits at index 1.
            warnings = ((Warning[])(results[1]));
            return ((ExecutionInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ExecutionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices/Render", RequestNamespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices", ResponseNamespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", DataType="base64Binary")]
        public byte[] Render(string Format, string DeviceInfo, out string Extension, out string MimeType, out string Encoding, out Warning[] Warnings, out string[] StreamIds) {
            // The body holds only Format and DeviceInfo; which report is rendered is decided by
            // the ExecutionID in ExecutionHeaderValue, so with no loaded execution there is
            // nothing to render.
            object[] results = this.Invoke("Render", new object[] {
                        Format,
                        DeviceInfo});
            // Indexes 1 to 5 match the out parameters in the order they are declared: Extension,
            // MimeType, Encoding, Warnings, StreamIds.
            Extension = ((string)(results[1]));
            MimeType = ((string)(results[2]));
            Encoding = ((string)(results[3]));
            Warnings = ((Warning[])(results[4]));
            // Each id in StreamIds can be passed as StreamID to RenderStream, with the same
            // execution header, to fetch that stream.
            StreamIds = ((string[])(results[5]));
            return ((byte[])(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ExecutionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices/GetExecutionInfo", RequestNamespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices", ResponseNamespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("executionInfo")]
        public ExecutionInfo GetExecutionInfo() {
            // There is no body parameter; the header alone picks the execution, so this reads back
            // the state of the execution that LoadReportDefinition created, e.g. its NumPages.
            object[] results = this.Invoke("GetExecutionInfo", new object[0]);
            return ((ExecutionInfo)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapHeaderAttribute("ExecutionHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices/RenderStream", RequestNamespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices", ResponseNamespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Result", DataType="base64Binary")]
        public byte[] RenderStream(string Format, string StreamID, string DeviceInfo, out string Encoding, out string MimeType) {
            // The same Format and execution header as Render are expected, with StreamID naming
            // one of the ids that Render returned.
            object[] results = this.Invoke("RenderStream", new object[] {
                        Format,
                        StreamID,
                        DeviceInfo});
            // Here the out parameters are declared as Encoding then MimeType, the reverse of
            // Render, so the indexes follow that order. Index 1 is Encoding and index 2 is
            // MimeType.
            Encoding = ((string)(results[1]));
            MimeType = ((string)(results[2]));
            return ((byte[])(results[0]));
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices", IsNullable=false)]
    public class ExecutionHeader : System.Web.Services.Protocols.SoapHeader {
        
        /// <remarks/>
        public string ExecutionID;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    public class ExecutionInfo {
        
        /// <remarks/>
        public bool HasSnapshot;
        
        /// <remarks/>
        public bool NeedsProcessing;
        
        /// <remarks/>
        public int NumPages;
        
        /// <remarks/>
        public string ExecutionID;
        
        /// <remarks/>
        public string ReportPath;
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices")]
    public class Warning {
        
        /// <remarks/>
        public string Code;
        
        /// <remarks/>
        public string Severity;
        
        /// <remarks/>
        public string ObjectName;
        
        /// <remarks/>
        public string ObjectType;
        
        /// <remarks/>
        public string Message;
    }
}
