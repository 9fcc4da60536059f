// Part of the CRM server stand-in: /AdvancedFind/AdvFind.aspx, a plain query page. It offers the
// query of each entity in crm.xml and shows its type code, fetch XML and layout XML in the fields
// that the wizard's start page reads (ObjectTypeCode, FetchXml, LayoutXml).
using System.Web;
using System.Xml;

namespace CrmServerStandIn
{
    static class AdvancedFind
    {
        public static void Process(HttpContext context)
        {
            var data = new CrmData();
            string chosen = context.Request.QueryString["entity"] ?? "account";
            var r = context.Response;
            r.ContentType = "text/html; charset=utf-8";
            r.Write("<html><head><title>Advanced Find</title></head><body style=\"font-family: Tahoma; font-size: 11px\">");
            r.Write("<form id=\"advFind\" method=\"get\">Look for: <select id=\"entity\" name=\"entity\" onchange=\"this.form.submit()\">");
            XmlElement entity = null;
            foreach (XmlElement e in data.Root.SelectNodes("entity[query]"))
            {
                bool selected = e.GetAttribute("name") == chosen;
                if (selected) entity = e;
                r.Write(string.Format("<option value=\"{0}\"{1}>{2}</option>", e.GetAttribute("name"), selected ? " selected" : "", Soap.Escape(e.GetAttribute("displayname"))));
            }
            r.Write("</select>");
            if (entity != null)
            {
                XmlElement query = (XmlElement)entity.SelectSingleNode("query");
                r.Write(" <b id=\"queryName\">" + Soap.Escape(query.GetAttribute("name")) + "</b>");
                r.Write("<input type=\"hidden\" id=\"ObjectTypeCode\" value=\"" + entity.GetAttribute("objecttypecode") + "\" />");
                r.Write("<p>Fetch XML<br /><textarea id=\"FetchXml\" rows=\"8\" cols=\"100\">" + Soap.Escape(query["fetch"].OuterXml) + "</textarea></p>");
                r.Write("<p>Layout XML<br /><textarea id=\"LayoutXml\" rows=\"5\" cols=\"100\">" + Soap.Escape(query["grid"].OuterXml) + "</textarea></p>");
            }
            r.Write("</form></body></html>");
        }
    }
}
