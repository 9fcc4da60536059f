// Stand-in for the report server's ReportExecution2005.asmx (SQL Server Reporting Services 2005), a
// renderer that can't be had here. LoadReportDefinition keeps the RDL under a new execution id (the
// ExecutionHeader); Render gives, for HTML4.0, an HTML fragment made from that RDL: its title, the
// table's column headers and the footer texts, with no data rows, or for a chart an image tag and
// one stream id; RenderStream gives the chart's image, a blank placeholder.
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Xml;
using CrmServerStandIn;

namespace ReportServerStandIn
{
    /// <summary>
    /// Unlike the report server, which keeps an execution only until its session times out, this
    /// stub keeps every loaded definition in a static dictionary for the life of the process.
    /// </summary>
    public class ReportExecution : IHttpHandler
    {
        const string Ns = "http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices";
        const string Rdl = "http://schemas.microsoft.com/sqlserver/reporting/2003/10/reportdefinition";
        static readonly Dictionary<string, XmlDocument> executions = new Dictionary<string, XmlDocument>();

        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            try
            {
                if (!context.Request.Path.EndsWith("/ReportExecution2005.asmx", StringComparison.OrdinalIgnoreCase))
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                XmlElement call = Soap.ReadBody(context.Request);
                var ns = new XmlNamespaceManager(call.OwnerDocument.NameTable);
                ns.AddNamespace("soap", Soap.EnvelopeNs);
                ns.AddNamespace("rs", Ns);
                XmlNode header = call.OwnerDocument.SelectSingleNode("/soap:Envelope/soap:Header/rs:ExecutionHeader/rs:ExecutionID", ns);
                Answer(context.Response, call, header == null ? null : header.InnerText);
            }
            catch (Exception e)
            {
                context.Response.Clear();
                Soap.WriteFault(context.Response, e.Message);
            }
        }

        static XmlDocument Execution(string id)
        {
            lock (executions)
                if (id != null && executions.ContainsKey(id)) return executions[id];
            throw new InvalidOperationException("No report definition was loaded for this execution.");
        }

        static string Info(string id)
        {
            // The stub reports no snapshot, no processing and one page for every execution,
            // whatever the definition holds.
            return "<HasSnapshot>false</HasSnapshot><NeedsProcessing>false</NeedsProcessing><NumPages>1</NumPages><ExecutionID>" +
                id + "</ExecutionID><ReportPath />";
        }

        static void Answer(HttpResponse response, XmlElement call, string id)
        {
            string body;
            string header = null;
            switch (call.LocalName)
            {
                case "LoadReportDefinition":
                    var report = new XmlDocument();
                    report.XmlResolver = null;
                    string rdl = Encoding.UTF8.GetString(Convert.FromBase64String(Soap.Arg(call, "Definition")));
                    report.LoadXml(rdl.TrimStart('\uFEFF'));
                    if (report.DocumentElement.LocalName != "Report" || report.DocumentElement.NamespaceURI != Rdl)
                        throw new ArgumentException("The definition is not a 2003/10 report definition.");
                    id = Guid.NewGuid().ToString("N");
                    lock (executions) executions[id] = report;
                    header = "<ExecutionHeader xmlns=\"" + Ns + "\"><ExecutionID>" + id + "</ExecutionID></ExecutionHeader>";
                    body = "<executionInfo>" + Info(id) + "</executionInfo><warnings />";
                    break;
                case "GetExecutionInfo":
                    Execution(id);
                    body = "<executionInfo>" + Info(id) + "</executionInfo>";
                    break;
                case "Render":
                    string[] streams;
                    // The stub never reads Render's Format or DeviceInfo arguments and always
                    // returns the HTML fragment, whereas the report server renders in the format
                    // the call asks for.
                    string html = Html(Execution(id), id, out streams);
                    body = "<Result>" + Convert.ToBase64String(Encoding.UTF8.GetBytes(html)) + "</Result><Extension>html</Extension>" +
                        "<MimeType>text/html</MimeType><Encoding>utf-8</Encoding><Warnings /><StreamIds>";
                    foreach (string stream in streams) body += "<string>" + stream + "</string>";
                    body += "</StreamIds>";
                    break;
                case "RenderStream":
                    Execution(id);
                    // The stub never reads the StreamID argument, so every chart stream returns
                    // the same blank GIF rather than the chart image the report server would draw
                    // for that stream.
                    body = "<Result>" + Convert.ToBase64String(Soap.BlankGif) + "</Result><Encoding /><MimeType>image/gif</MimeType>";
                    break;
                default:
                    throw new NotSupportedException("The report server stand-in does not answer " + call.LocalName + ".");
            }
            Soap.WriteResponse(response, call.LocalName, Ns, body, header);
        }

        /// <summary>The report as an HTML fragment: no data source is reached, so no data rows.</summary>
        static string Html(XmlDocument report, string id, out string[] streams)
        {
            var ns = new XmlNamespaceManager(report.NameTable);
            ns.AddNamespace("r", Rdl);
            var html = new StringBuilder("<div class=\"report\">");
            foreach (XmlNode value in report.SelectNodes("//r:PageHeader//r:Textbox/r:Value", ns))
                html.Append("<h1>").Append(HttpUtility.HtmlEncode(value.InnerText)).Append("</h1>");
            var charts = report.SelectNodes("//r:Body//r:Chart", ns);
            var list = new List<string>();
            foreach (XmlElement chart in charts)
            {
                string stream = "C_" + chart.GetAttribute("Name") + "_" + id;
                list.Add(stream);
                html.AppendFormat("<img src=\"?rs:Format=HTML4.0&amp;rs:ImageID={0}\" alt=\"{1}\" />", stream, HttpUtility.HtmlAttributeEncode(chart.GetAttribute("Name")));
            }
            foreach (XmlElement table in report.SelectNodes("//r:Body//r:Table", ns))
            {
                html.AppendFormat("<table class=\"{0}\"><tr>", HttpUtility.HtmlAttributeEncode(table.GetAttribute("Name")));
                foreach (XmlNode value in table.SelectNodes("r:Header//r:TableCell//r:Value", ns))
                    html.Append("<th>").Append(HttpUtility.HtmlEncode(value.InnerText)).Append("</th>");
                html.Append("</tr></table>");
            }
            foreach (XmlNode value in report.SelectNodes("//r:PageFooter//r:Textbox/r:Value", ns))
                if (value.InnerText.Length > 0)
                    html.Append("<div class=\"footer\">").Append(HttpUtility.HtmlEncode(value.InnerText)).Append("</div>");
            streams = list.ToArray();
            return html.Append("</div>").ToString();
        }
    }
}
