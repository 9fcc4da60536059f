// An example of the add-on loader's part, which is not in these files: for the CRM's entity edit
// pages it runs the ClickOnce add-on's PageHandler, only when the add-on's licence is valid: it hands
// the handler the licence type, passes the page's HTML through Process and appends AppendText.
using System;
using System.IO;
using System.Text;
using System.Web;
using RenlaTra.AddOns.ClickOnce;
using RenlaTra.AddOns.Common;
using RenlaTra.AddOns.Interfaces;

namespace CrmServerStandIn
{
    public class AddOnLoader : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.PostMapRequestHandler += (sender, e) =>
            {
                HttpContext context = application.Context;
                if (!context.Request.FilePath.EndsWith("/edit.aspx"))
                    return;
                var license = new License("RenlaTra.AddOns.ClickOnce");
                if (!license.Validate())
                    return;
                IAddOnHandler handler = new PageHandler();
                handler.LicenseType = license.LicenseType;
                context.Response.Filter = new PageFilter(context.Response.Filter, handler);
            };
        }

        public void Dispose()
        {
        }

        /// <summary>Keeps the page's HTML and, at its end, writes it as the handler makes it.</summary>
        class PageFilter : MemoryStream
        {
            readonly Stream output;
            readonly IAddOnHandler handler;

            public PageFilter(Stream output, IAddOnHandler handler)
            {
                this.output = output;
                this.handler = handler;
            }

            public override void Close()
            {
                string html = Encoding.UTF8.GetString(ToArray());
                handler.Process(ref html);
                byte[] bytes = Encoding.UTF8.GetBytes(html + handler.AppendText);
                output.Write(bytes, 0, bytes.Length);
                output.Close();
                base.Close();
            }
        }
    }
}
