// Part of the CRM server stand-in: /CRMReports/reportproperty.aspx. GET gives the report form with
// the tokens the CRM asks back (CRMWRPCToken, CRMWRPCTokenTimeStamp, crmFormSubmitSecurity); POST
// takes the multipart form with the report file and stores it in crm.xml, as a new report or over
// the one whose id it names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;

namespace CrmServerStandIn
{
    static class ReportProperty
    {
        static readonly HashSet<string> tokens = new HashSet<string>();

        public static void Process(HttpContext context)
        {
            if (context.Request.HttpMethod == "POST")
                Save(context);
            else
                Form(context);
        }

        /// <summary>
        /// The parts of a multipart/form-data body by name. Read here rather than through
        /// Request.Form, whose parser under Mono wants "; boundary=" with a space, which the report
        /// builder's request does not write.
        /// </summary>
        static Dictionary<string, byte[]> Multipart(HttpRequest request)
        {
            var parts = new Dictionary<string, byte[]>();
            Match boundary = Regex.Match(request.ContentType, "boundary=\"?([^\";]+)");
            if (!boundary.Success)
                return parts;
            Encoding latin1 = Encoding.GetEncoding(28591); // one char a byte, so the file's bytes stand
            string body = latin1.GetString(new BinaryReader(request.InputStream).ReadBytes(request.ContentLength));
            foreach (string part in body.Split(new[] { "--" + boundary.Groups[1].Value }, StringSplitOptions.None))
            {
                int headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                Match name = Regex.Match(part, "name=\"([^\"]*)\"");
                if (headerEnd < 0 || !name.Success || name.Index > headerEnd)
                    continue;
                string content = part.Substring(headerEnd + 4);
                if (content.EndsWith("\r\n"))
                    content = content.Substring(0, content.Length - 2);
                parts[name.Groups[1].Value] = latin1.GetBytes(content);
            }
            return parts;
        }

        static void Form(HttpContext context)
        {
            string token = Guid.NewGuid().ToString("N");
            lock (tokens) tokens.Add(token);
            var r = context.Response;
            r.ContentType = "text/html; charset=utf-8";
            r.Write("<html><body><form id=\"crmFormSubmit\" name=\"crmFormSubmit\" method=\"post\" enctype=\"multipart/form-data\">");
            r.Write("<input type=\"hidden\" name=\"CRMWRPCToken\" value=\"" + token + "\" />");
            r.Write("<input type=\"hidden\" name=\"CRMWRPCTokenTimeStamp\" value=\"" + DateTime.UtcNow.Ticks + "\" />");
            r.Write("<input type=\"hidden\" name=\"crmFormSubmitSecurity\" value=\"" + Guid.NewGuid().ToString("N") + "\" />");
            r.Write("<input type=\"hidden\" name=\"crmFormSubmitId\" value=\"" + HttpUtility.HtmlAttributeEncode(context.Request.QueryString["id"] ?? "") + "\" />");
            r.Write("<input type=\"file\" name=\"reportTemplate\" /></form></body></html>");
        }

        static void Save(HttpContext context)
        {
            Dictionary<string, byte[]> parts = Multipart(context.Request);
            Func<string, string> form = name => parts.ContainsKey(name) ? Encoding.UTF8.GetString(parts[name]) : null;
            bool known;
            lock (tokens) known = tokens.Remove(form("CRMWRPCToken") ?? "");
            if (!known || string.IsNullOrEmpty(form("crmFormSubmitSecurity")))
                throw new InvalidOperationException("The form's tokens are missing or not known.");
            byte[] rdl;
            if (!parts.TryGetValue("reportTemplate", out rdl) || rdl.Length == 0)
                throw new InvalidOperationException("No report file.");
            var submitted = new XmlDocument();
            submitted.XmlResolver = null;
            submitted.LoadXml(form("crmFormSubmitXml"));

            var data = new CrmData();
            var reports = (XmlElement)data.Root.SelectSingleNode("reports") ?? (XmlElement)data.Root.AppendChild(data.Doc.CreateElement("reports"));
            XmlElement report;
            string id = form("crmFormSubmitId");
            if (string.IsNullOrEmpty(id))
            {
                XmlElement entity = Metadata.Entity(data, submitted.SelectSingleNode("report/relatedentities").InnerText);
                report = (XmlElement)reports.AppendChild(data.Doc.CreateElement("report"));
                report.SetAttribute("id", Guid.NewGuid().ToString());
                report.SetAttribute("name", submitted.SelectSingleNode("report/name").InnerText);
                report.SetAttribute("objecttypecode", entity.GetAttribute("objecttypecode"));
            }
            else
                report = data.ById("reports/report", new Guid(id));
            report.SetAttribute("filename", submitted.SelectSingleNode("report/filename").InnerText);
            report.InnerText = Convert.ToBase64String(rdl);
            data.Save();
            context.Response.ContentType = "text/html; charset=utf-8";
            context.Response.Write("<html><body>saved " + report.GetAttribute("id") + "</body></html>");
        }
    }
}
