// Part of the CRM server stand-in: /sfa/accts/edit.aspx, a plain account edit page (the crmFormSubmit
// form, its Save span and the Help menu) that also takes its POST, as the CRM's entity edit pages do.
using System.Web;

namespace CrmServerStandIn
{
    static class EditPage
    {
        public static void Process(HttpContext context)
        {
            string id = context.Request.Form["crmFormSubmitId"] ?? context.Request.QueryString["id"] ?? "";
            var r = context.Response;
            r.ContentType = "text/html; charset=utf-8";
            r.Write("<html><head><title>Account</title></head><body>");
            r.Write("<div id=\"mnuBar1\"><span class=\"menu\" id=\"mnuFile\">File</span>");
            r.Write("<span tabindex=0 class=menu title=\"Save\" onclick=\"crmForm.Save();\">Save</span>");
            r.Write("<span tabindex=0 class=menu id=\"mnuHelp\" menu=mnuHelpList>Help</span></div>");
            r.Write("<form id=\"crmFormSubmit\" name=\"crmFormSubmit\" method=\"post\" action=\"edit.aspx\">");
            r.Write("<input type=\"hidden\" name=\"crmFormSubmitObjectType\" value=\"1\">");
            r.Write("<input type=\"hidden\" name=\"crmFormSubmitId\" value=\"" + HttpUtility.HtmlAttributeEncode(id) + "\">");
            r.Write("</form>");
            if (context.Request.HttpMethod == "POST")
                r.Write("<p id=\"saved\">Saved.</p>");
            r.Write("</body></html>");
        }
    }
}
