/*
 * Rewrites the HTML of pages whose request path ends in /edit.aspx and reads the form posted back
 * from them, using HttpContext.Current, so every member except the constructor and setter must run
 * inside a request. Process decides whether a page qualifies, and AppendButton then inserts a
 * "Save and New" button, a hidden crmFormCustom field with an unload script, and an extra menu
 * ahead of the help menu. The button's click handler sets the hidden field to 1, and on the
 * following POST AppendText returns a script that asks the opening window to open a record of the
 * posted object type.
 */
using System;
using System.Web;
using System.Text.RegularExpressions;
using System.Text;
using RenlaTra.AddOns.Interfaces;
namespace RenlaTra.AddOns.ClickOnce
{
    public class PageHandler : IAddOnHandler
    {
        private string licenseType;

        public PageHandler()
        {
        }

        public string LicenseType
        {
            set
            {
                this.licenseType = value;
            }
        }

        public string AppendText
        {
            get
            {
                // Yields a script only for a POST whose crmFormCustom is exactly "1" and whose
                // crmFormSubmitObjectType parses as an int. For example, type "2" gives a script
                // calling window.opener.openObj(2); any other request gives the empty string.
                if (HttpContext.Current.Request.HttpMethod.ToUpper() == "POST")
                {
                    if (HttpContext.Current.Request.Form["crmFormCustom"] != null && HttpContext.Current.Request.Form["crmFormCustom"] == "1")
                    {
                        int objectTypeCode;
                        if (int.TryParse(HttpContext.Current.Request.Form["crmFormSubmitObjectType"], out objectTypeCode))
                            return "<script language='javascript'>function window.onunload() {window.opener.openObj(" + objectTypeCode + ");}</script>";
                    }
                }
                return "";
            }
        }

        public void Process(ref string htmlContent)
        {
            // FilePath carries no query string, and EndsWith compares case-sensitively, so
            // "/Edit.aspx" is not handled.
            string pagename = HttpContext.Current.Request.FilePath;
            if (pagename.EndsWith("/edit.aspx"))
            {
                AppendButton(ref htmlContent);
            }
        }

        private void AppendButton(ref string content)
        {
            string objType = "";
            Regex r = new Regex("name=\"crmFormSubmitObjectType\"", RegexOptions.IgnoreCase);
            Match m = r.Match(content);
            int i = 0;
            // Takes the text between the attribute and the next ">" and strips quotes and
            // "value=", so ` value="1"` becomes "1".
            if (m.Length > 0)
            {
                i = m.Index + m.Length;
                objType = content.Substring(i, content.IndexOf(">", i) - i).Replace("\"", "").Replace("value=", "").Trim();
            }
            r = new Regex("name=\"crmFormSubmitId\"", RegexOptions.IgnoreCase);
            m = r.Match(content);
            if (m.Length > 0)
            {
                i = m.Index + m.Length;
                string id = content.Substring(i, content.IndexOf(">", i) - i).Replace("\"", "").Replace("value=", "").Trim();
            }
            // Nothing is injected unless an object type was found.
            if (objType.Length > 0)
            {
                r = new Regex("<span[^<>]*>");
                MatchCollection mc = r.Matches(content);
                for (i = 0; i < mc.Count; i++)
                {
                    // Inserting at the match index places the new button just before the first
                    // save span.
                    if (mc[i].Value.ToLower().IndexOf("crmform.save") > 0)
                    {
                        content = content.Insert(mc[i].Index, "<span tabindex=0 class=menu title=\"Save and New\" onclick=\"var t = crmForm.SubmitCrmForm(2, true, false, true); if (t == undefined) {crmFormSubmit.crmFormCustom.value = 1; window.close();} else { if (t) crmFormSubmit.crmFormCustom.value = 1; } \"><img src=\"/RenlaTra/ClickOnce/_images/SaveAndNew.gif\" class=mnuBtn></span>");
                        // Forms are matched against the already modified content, so their indices
                        // are current.
                        r = new Regex("<form[^<>]*>");
                        mc = r.Matches(content);
                        foreach (Match formMatch in mc)
                        {
                            if (formMatch.Value.IndexOf("\"crmFormSubmit\"") > 0)
                            {

                                i = formMatch.Index + formMatch.Length;
                                // The hidden field starts at 0 and is placed just after the
                                // opening form tag.
                                content = content.Insert(i, "<input type=\"hidden\" id=\"crmFormCustom\" name=\"crmFormCustom\" value=\"0\" />");
                                i = content.IndexOf("</form>", i);
                                // Adding 7, the length of "</form>", puts the unload script right
                                // after the closing tag.
                                content = content.Insert(i + 7, "<script language='javascript'>function window.onunload() {if (crmFormSubmit.crmFormCustom.value == 1) window.opener.openObj(" + objType + ");}</script>");
                                break;
                            }
                        }
                        break;
                    }
                }

                // The spans are matched again because the earlier insertions shifted every index.
                r = new Regex("<span[^<>]*>");
                mc = r.Matches(content);
                for (i = 0; i < mc.Count; i++)
                {
                    // The extra menu goes before the first span whose tag contains mnuhelp, and
                    // the method returns after one insertion.
                    if (mc[i].Value.ToLower().IndexOf("mnuhelp") > 0)
                    {
                        StringBuilder menu = new StringBuilder();
                        menu.Append("<span tabIndex=0 class=menu menu=mnuRenlaTra>RenlaTra");
                        menu.Append("<table id=mnuRenlaTra class=mnuList cellspacing=0 cellpadding=3><col class=mnuLeft><col class=mnuItm>");
                        menu.Append("<tr action=\"window.open('http://www.RenlaTra.example')\"><td>&nbsp;</td><td noWrap>Homepage</td></tr>");
                        menu.Append("<tr action=\"window.open('http://www.RenlaTra.example/Forms/Products.aspx')\"><td>&nbsp;</td><td noWrap>Products</td></tr>");
                        menu.Append("</table></span>");
                        content = content.Insert(mc[i].Index, menu.ToString());
                        return;
                    }
                }
            }
        }
    }
}
