/*
 * Turns an XML parameter document into a report definition and then either sends it as a download,
 * saves it to the CRM as a report, or renders it through the Reporting Services execution service
 * into the current HTTP response. BuildReport loads the document into xmlParamsDoc, and
 * ValidateParameters copies its root attributes and child elements into fields. RDLBuilder and
 * Templates then turn those fields into the definition text that each of the three branches uses.
 * Failures go through HandleError, which renders an embedded XSL error page and logs. SaveReport
 * first fetches the CRM report property page to read its hidden form tokens, then posts them with
 * the file through HttpWebMultipartRequest.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;

using RenlaTra.AddOns.Common.CRMServiceLink;
using RenlaTra.ReportBuilder.Design;
using RenlaTra.ReportBuilder.Library;
using RenlaTra.ReportBuilder.Engine.ReportingServices2005;

using System.Net;


namespace RenlaTra.ReportBuilder.Engine
{    
    /// <summary>
    /// ValidateParameters fills the fields below, and BuildReport and SaveReport read them, so they
    /// describe the last parameter document given to this instance.
    /// </summary>
    public class ReportGenerator
    {        
        /// <summary>
        /// Stays 0 when the reportType attribute is missing or empty; the value 2 makes BuildReport
        /// stream the first rendered stream instead of the HTML.
        /// </summary>
        private int reportType;
        private string fetchXml;
        private string sortExpression;
        /// <summary>
        /// Holds the InnerText of LayoutXml, while dataLayout keeps the full OuterXml of
        /// DataLayout, including its own element tag.
        /// </summary>
        private string gridLayout;
        private string dataLayout;
        /// <summary>
        /// XML text with a Fields root that holds the copied header and footer nodes; it is passed
        /// to Templates.ApplyDesign.
        /// </summary>
        private string typeParameters;
        private string typeName;
        private bool rightToLeft;

        /// <summary>
        /// When downloadFile and saveFile are both set, BuildReport checks downloadFile first, so
        /// the download wins.
        /// </summary>
        private bool downloadFile = false;
        private bool saveFile = false;
        private string reportName;
        /// <summary>
        /// A null or empty reportId makes SaveReport treat the report as new.
        /// </summary>
        private string reportId;

        /// <summary>
        /// BuildReport loads this document before it calls ValidateParameters, which reads its
        /// DocumentElement.
        /// </summary>
        private XmlDocument xmlParamsDoc = null;

        /// <summary>
        /// Only a missing FetchXml child makes this return false. All other attributes and elements
        /// are optional and leave their fields unchanged when absent.
        /// </summary>
        private bool ValidateParameters()
        {
            // Get Parameters from Request            
            XmlNode direction = xmlParamsDoc.DocumentElement.Attributes.GetNamedItem("direction");
            if (direction != null)
            {
                // The comparison ignores case, so "RTL" also turns on right-to-left.
                rightToLeft = (direction.Value.ToLower().Equals("rtl"));
            }

            XmlNode downloadNode = xmlParamsDoc.DocumentElement.Attributes.GetNamedItem("download");
            if (downloadNode != null)
            {
                // Only the exact text "1" counts; a value such as "true" leaves downloading off.
                downloadFile = (downloadNode.Value.ToLower().Equals("1"));
            }

            XmlNode saveFileNode = xmlParamsDoc.DocumentElement.Attributes.GetNamedItem("saveFile");
            if (saveFileNode != null)
            {
                if (saveFileNode.Value.ToLower().Equals("1"))
                {
                    saveFile = true;
                    // reportName and reportID are read only when saveFile is "1", and SaveReport
                    // uses them to name the file and to pick the report.
                    reportName = xmlParamsDoc.DocumentElement.Attributes.GetNamedItem("reportName").Value;
                    reportId = xmlParamsDoc.DocumentElement.Attributes.GetNamedItem("reportID").Value;
                }
            }

            XmlNode reportTypeNode = xmlParamsDoc.DocumentElement.Attributes.GetNamedItem("reportType");
            if (reportTypeNode != null && reportTypeNode.Value.Length > 0) 
            {
                // A value that is not a number makes int.Parse throw, and BuildReport's general
                // catch shows that as "Internal Error".
                reportType = int.Parse(reportTypeNode.Value);
            }                        
            
            // SelectSingleNode with a bare name matches only a direct child of the root element.
            XmlNode fetchXmlNode = xmlParamsDoc.DocumentElement.SelectSingleNode("FetchXml");
            if (fetchXmlNode == null)
            {
                Logger.WriteError("FetchXml is not specified in the report parameters.");
                return false;
            }
            // Only the text content is kept, so the query has to arrive as the element's text; any
            // child element markup would be dropped.
            fetchXml = fetchXmlNode.InnerText;

            XmlNode templateNode = xmlParamsDoc.DocumentElement.Attributes.GetNamedItem("templateType");
            if (templateNode != null && templateNode.Value.Length > 0)
            {
                typeName = templateNode.Value;
            }

            XmlNode sortNode = xmlParamsDoc.DocumentElement.SelectSingleNode("SortExpression");
            if (sortNode != null && sortNode.InnerText.Length > 0)
            {
                sortExpression = sortNode.InnerText;
            }

            XmlNode layoutNode = xmlParamsDoc.DocumentElement.SelectSingleNode("LayoutXml");
            if (layoutNode != null) 
            {
                gridLayout = layoutNode.InnerText;
            }

            XmlNode dataLayoutNode = xmlParamsDoc.DocumentElement.SelectSingleNode("DataLayout");
            if (dataLayoutNode != null)
            {
                dataLayout = dataLayoutNode.OuterXml;
            }

            // header & footer
            StringBuilder sb = new StringBuilder();
            // The writer collects into sb, and the resulting string becomes typeParameters once
            // the writer is closed.
            XmlWriter writer = XmlWriter.Create(sb);
            writer.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
            writer.WriteStartElement("Fields");
            
            XmlNode headerNode = xmlParamsDoc.DocumentElement.SelectSingleNode("Header");
            if (headerNode != null)
            {
                // Copies the children of the first child of Header, not of Header itself. Passing
                // false to WriteNode leaves out attributes that exist only as schema defaults.
                foreach (XmlNode n in headerNode.FirstChild.ChildNodes)
                {
                    writer.WriteNode(n.CreateNavigator(), false);
                }
            }                        

            XmlNode footerNode = xmlParamsDoc.DocumentElement.SelectSingleNode("Footer");
            if (footerNode != null)
            {
                foreach (XmlNode n in footerNode.FirstChild.ChildNodes)
                {
                    writer.WriteNode(n.CreateNavigator(), false);
                }
            }            
            
            writer.WriteEndElement();
            // The writer buffers its output, so it must be flushed before sb is read.
            writer.Flush();
            writer.Close();
            typeParameters = sb.ToString();

            return true;
        }

        /// <summary>
        /// Writes everything to HttpContext.Current.Response, so it can only run inside an ASP.NET
        /// request.
        /// </summary>
        public void BuildReport(string xmlParams)
        {
            // Drops any output already buffered, so only the report or the error page is sent.
            HttpContext.Current.Response.Clear();
            
            try
            {
                // parse Xml for report parameters
                xmlParamsDoc = new XmlDocument();
                xmlParamsDoc.LoadXml(xmlParams);
                
                if (ValidateParameters())
                {
                    // Create a Report Service Execution API instance
                    ReportExecutionService svr = new ReportExecutionService();
                    // The service is called as the identity the web process runs under.
                    svr.Credentials = CredentialCache.DefaultCredentials;
                    // Set the URL for the service
                    svr.Url = CrmRegistry.SqlRSServerUrl + "/ReportExecution2005.asmx";

                    byte[] result = null;
                    string format = "HTML4.0";
                    // HTMLFragment asks for HTML with no html or body wrapper so it can be
                    // embedded, and Toolbar False leaves out the viewer toolbar.
                    string deviceinfo = @"<DeviceInfo><HTMLFragment>True</HTMLFragment><Toolbar>False</Toolbar></DeviceInfo>";

                    string extension;
                    string encoding;
                    string mimeType;
                    Warning[] warnings = null;
                    string[] streams = null;

                    ExecutionInfo execInfo = new ExecutionInfo();
                    ExecutionHeader execHeader = new ExecutionHeader();
                    // In the execution API this header carries the execution ID that
                    // LoadReportDefinition sets, and Render and GetExecutionInfo need it to act on
                    // the same loaded definition.
                    svr.ExecutionHeaderValue = execHeader;

                    // start generating the rdl report and render it as html
                    RDLBuilder builder = new RDLBuilder();
                    builder.ReportParams = xmlParams;
                    builder.ReportType = reportType;
                    builder.FetchXml = fetchXml;
                    builder.SortExpression = sortExpression;
                    builder.GridLayout = gridLayout;
                    builder.DataLayout = dataLayout;
                    builder.RightToLeft = rightToLeft;

                    string report = builder.GetReportDefinition();
                    Templates templates = new Templates();                    
                    // typeName stays null when templateType is missing and is passed on as it is.
                    string xReport = templates.ApplyDesign(typeName, typeParameters, report);                    
                    
                    // The same UTF-8 bytes are saved to the CRM or loaded into the service; the
                    // download branch writes the string itself.
                    byte[] bytes = Encoding.UTF8.GetBytes(xReport);
                    
                    if (downloadFile)
                    {
                        HttpContext.Current.Response.ClearContent();
                        HttpContext.Current.Response.ClearHeaders();                        
                        HttpContext.Current.Response.Write(xReport);
                        HttpContext.Current.Response.ContentType = "text/xml";
                        // The attachment disposition makes the browser save the definition instead
                        // of showing it.
                        HttpContext.Current.Response.AppendHeader("content-disposition", "attachment; filename=fenmetec.ReportWizard.rdl");
                    }
                    else if (saveFile)
                    {
                        SaveReport(builder.EntityName, bytes);
                        HttpContext.Current.Response.ClearContent();
                        HttpContext.Current.Response.ClearHeaders();
                        HttpContext.Current.Response.ContentType = "text/html";
                        // The script calls AfterReportSaved on the parent window and swallows any
                        // error, so the page also loads when the parent has no such function.
                        HttpContext.Current.Response.Write("<script language=\"JavaScript\">try{window.parent.AfterReportSaved();}catch(e){}</script><html><body></body></html>"); 
                    }
                    else
                    {                        
                        execInfo = svr.LoadReportDefinition(bytes, out warnings);
                        execInfo.NumPages = 1;
                        result = svr.Render(format, deviceinfo, out extension, out mimeType, out encoding, out warnings, out streams);

                        execInfo = svr.GetExecutionInfo();
                        // For a chart report the HTML from Render only refers to its image
                        // streams. The first stream ID is rendered with RenderStream, and its raw
                        // bytes replace the HTML in the response.
                        if (reportType == 2 && streams.Length > 0)
                        {
                            // chart
                            result = svr.RenderStream(format, streams[0], deviceinfo, out encoding, out mimeType);
                            HttpContext.Current.Response.ClearContent();
                            HttpContext.Current.Response.ClearHeaders();
                            HttpContext.Current.Response.BinaryWrite(result);
                            HttpContext.Current.Response.Flush();
                            HttpContext.Current.Response.Close();                            
                        }
                        else
                        {
                            // In every other case the rendered HTML fragment is decoded as UTF-8
                            // and written as text.
                            HttpContext.Current.Response.Write(Encoding.UTF8.GetString(result, 0, result.Length));
                        }
                    }                    
                }
                else
                {
                    this.HandleError(xmlParams, "Invalid report parameters", null, null);
                }
            }
            catch (System.Web.Services.Protocols.SoapException ex)
            {
                // SOAP faults from the report service get the same error page as any other
                // exception, with message and stack trace.
                this.HandleError(xmlParams, "Internal Error", ex.Message, ex.StackTrace);
            }
            catch (Exception ex)
            {
                this.HandleError(xmlParams, "Internal Error", ex.Message, ex.StackTrace);
            }

            // This sits outside the try, so the ThreadAbortException that Response.End raises in
            // ASP.NET is not caught by the handlers above.
            HttpContext.Current.Response.End();
        }

        /// <summary>
        /// Cuts details at the first "---&gt;", the marker that separates an inner exception in
        /// exception text, so "Load failed ---&gt; inner" becomes "Load failed ".
        /// </summary>
        private void HandleError(string reportParams, string message, string details, string stackTrace)
        {
            if (details != null && details.IndexOf("--->") >= 0)
            {
                details = details.Substring(0, details.IndexOf("--->"));
            }

            // The resource name is the assembly namespace followed by the res folder and the file
            // name.
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.Engine.res.ErrorPage.xsl");

    
            XslCompiledTransform xsl = new XslCompiledTransform();
            xsl.Load(new XmlTextReader(stream));
            XsltArgumentList arguments = new XsltArgumentList();
            arguments.AddParam("caption1", "", Captions.GetCaption("SystemError"));
            arguments.AddParam("caption2", "", Captions.GetCaption("wzTitle"));
            arguments.AddParam("param1", "", message);
            arguments.AddParam("param2", "", details ?? string.Empty);
            arguments.AddParam("param3", "", stackTrace ?? string.Empty);
            arguments.AddParam("param4", "", reportParams);

            XmlDocument doc = new XmlDocument();
            // All content reaches the stylesheet through its parameters; the input document only
            // gives the transform something to run on.
            doc.LoadXml("<root />");
            xsl.Transform(doc.CreateNavigator(), arguments, HttpContext.Current.Response.OutputStream);

            // The error is logged after the page is written, with the full report parameters.
            Logger.WriteError(String.Format("{0}.\nDetails: {1}.\nReport Parameters: {2}.\nStack Trace: {3}", message, details, reportParams, stackTrace));
        }

        /// <summary>
        /// Runs two retrieves on one RetrieveRequest: the current user from WhoAmI for its
        /// organizationid, then that organization for its name. The target and the column list are
        /// swapped between the calls.
        /// </summary>
        private string GetCRMOrganizationName()
        {
            CrmService crmService = CRMHelper.InitCrmService();
            
            // Retrieve name of CRM organization
            WhoAmIResponse whoAmI = CRMHelper.WhoAmI(crmService);
            TargetRetrieveSystemUser targetSystemUser = new TargetRetrieveSystemUser();
            targetSystemUser.EntityId = whoAmI.UserId;
            RetrieveRequest retrieveRequest = new RetrieveRequest();
            retrieveRequest.Target = targetSystemUser;
            retrieveRequest.ColumnSet = new ColumnSet();
            ((ColumnSet)retrieveRequest.ColumnSet).Attributes = new string[] { "organizationid" };
            RetrieveResponse retrieved = (RetrieveResponse)crmService.Execute(retrieveRequest);
            systemuser systemUser = (systemuser)retrieved.BusinessEntity;

            TargetRetrieveOrganization targetOrganization = new TargetRetrieveOrganization();
            targetOrganization.EntityId = systemUser.organizationid.Value;
            retrieveRequest.Target = targetOrganization;
            ((ColumnSet)retrieveRequest.ColumnSet).Attributes = new string[] { "name" };
            retrieved = (RetrieveResponse)crmService.Execute(retrieveRequest);
            organization org = (organization)retrieved.BusinessEntity;

            return org.name;
        }

        /// <summary>
        /// A GET of the report property page supplies the hidden form tokens, and the multipart
        /// POST replays them together with the report file.
        /// </summary>
        private void SaveReport(string entityName, byte[] reportData)
        {
            bool isNewReport = (reportId == null || reportId.Length == 0);

            // Get Token
            string openUrl = string.Format("{0}/CRMReports/reportproperty.aspx", CrmRegistry.ServerUrl.ToLower().Replace("/mscrmservices", ""));
            if (reportId != null && reportId.Length > 0)
            {
                openUrl = openUrl + "?id=" + Uri.EscapeDataString(reportId);
            }
            HttpWebRequest getRequest = (HttpWebRequest)WebRequest.Create(openUrl);
            getRequest.Credentials = CredentialCache.DefaultCredentials;
            getRequest.Method = "GET";

            HttpWebResponse reportResponse = (HttpWebResponse)getRequest.GetResponse();
            string reportResponseData = string.Empty;
            using (Stream responseStream = reportResponse.GetResponseStream())
            {
                using (StreamReader readStream = new StreamReader(responseStream))
                {
                    reportResponseData = readStream.ReadToEnd();
                }
            }

            // Only the text from the first "<form " tag up to its "</form>" is searched for the
            // hidden fields.
            int formStart = reportResponseData.IndexOf("<form ");
            int formEnd = reportResponseData.IndexOf("</form>", formStart);
            string formData = reportResponseData.Substring(formStart, formEnd - formStart);

            // Finds the field's name, then the next value=" after it, where 7 is the length of
            // value=". For name="CRMWRPCToken" value="abc", the value starts 7 past the match,
            // ends at the next quote, and has length 3.
            int startTokenIdx = formData.IndexOf("name=\"CRMWRPCToken\"");
            int startValueIdx = formData.IndexOf("value=\"", startTokenIdx);
            int endValueIdx = formData.IndexOf("\"", startValueIdx + 7);
            string crmWRPCToken = formData.Substring(startValueIdx + 7, endValueIdx - startValueIdx - 7);

            startTokenIdx = formData.IndexOf("name=\"CRMWRPCTokenTimeStamp\"");
            startValueIdx = formData.IndexOf("value=\"", startTokenIdx);
            endValueIdx = formData.IndexOf("\"", startValueIdx + 7);
            string crmWRPCTokenTimeStamp = formData.Substring(startValueIdx + 7, endValueIdx - startValueIdx - 7);

            startTokenIdx = formData.IndexOf("name=\"crmFormSubmitSecurity\"");
            startValueIdx = formData.IndexOf("value=\"", startTokenIdx);
            endValueIdx = formData.IndexOf("\"", startValueIdx + 7);
            string crmFormSubmitSecurity = formData.Substring(startValueIdx + 7, endValueIdx - startValueIdx - 7);

            // The GET response is closed before the POST so its connection is released.
            reportResponse.Close();

            // Save Report
            HttpWebMultipartRequest formRequest = new HttpWebMultipartRequest(openUrl);
            formRequest.Credentials = CredentialCache.DefaultCredentials;            
            XmlDocument xmlFormSubmit = new XmlDocument();
            xmlFormSubmit.LoadXml("<report />");            
            
            // Report Dialog Fields
            if (isNewReport)
            {
                xmlFormSubmit.DocumentElement.AppendChild(xmlFormSubmit.CreateElement("name")).InnerText = reportName;
                xmlFormSubmit.DocumentElement.AppendChild(xmlFormSubmit.CreateElement("description")).InnerText = reportName;
                xmlFormSubmit.DocumentElement.AppendChild(xmlFormSubmit.CreateElement("showin")).InnerText = "reports";
                xmlFormSubmit.DocumentElement.AppendChild(xmlFormSubmit.CreateElement("relatedentities")).InnerText = entityName;
            }

            string filename = string.Format("{0}.rdl", reportName);
            xmlFormSubmit.DocumentElement.AppendChild(xmlFormSubmit.CreateElement("filename")).InnerText = filename;
            
            formRequest.AddField("crmFormSubmitXml", xmlFormSubmit.OuterXml);
            formRequest.AddField("crmFormSubmitMode", "2");
            // For a new report reportId is null or empty, and string.Format in AddField writes it
            // as an empty value.
            formRequest.AddField("crmFormSubmitId", reportId);
            formRequest.AddField("crmFormSubmitObjectType", "9100");
            formRequest.AddField("crmFormSubmitSecurity", crmFormSubmitSecurity);
            formRequest.AddField("crmFormSubmitOnline", "1");
            formRequest.AddField("CRMWRPCToken", crmWRPCToken);
            formRequest.AddField("CRMWRPCTokenTimeStamp", crmWRPCTokenTimeStamp);
            formRequest.AddField("crmFormRootElem", "report");
            formRequest.AddField("ReportSource", "0");
            formRequest.AddField("crmFormReportSource", "0");
            // The definition bytes go as a file part named after the report, with the same .rdl
            // name as in the submit XML.
            formRequest.AddFile("reportTemplate", filename, "application/octet-stream", reportData);
            // The answer is not read, but it must be closed, or its connection stays taken and later
            // requests to the CRM wait for one.
            formRequest.GetResponse().Close();
        }
    }
}
