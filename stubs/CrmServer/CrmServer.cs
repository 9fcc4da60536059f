// Stand-in for the CRM server, a host program that can't be had here: the one handler of the
// application at "/", which answers by path only what the report builder and the add-ons call.
using System;
using System.Web;

namespace CrmServerStandIn
{
    public class CrmServer : IHttpHandler
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            string path = context.Request.Path.ToLowerInvariant();
            try
            {
                if (path.EndsWith("/mscrmservices/2006/crmservice.asmx"))
                    CrmService.Process(context, Soap.ReadBody(context.Request));
                else if (path.EndsWith("/mscrmservices/2006/metadataservice.asmx"))
                    Metadata.Process(context, Soap.ReadBody(context.Request));
                else if (path.EndsWith("/appwebservices/reports.asmx"))
                    Reports.Process(context, Soap.ReadBody(context.Request));
                else if (path.EndsWith("/crmreports/reportproperty.aspx"))
                    ReportProperty.Process(context);
                else if (path.EndsWith(".gif"))
                {
                    // The CRM's own images (toolbar icons and the like) are blank placeholders here.
                    context.Response.ContentType = "image/gif";
                    context.Response.BinaryWrite(Soap.BlankGif);
                }
                else if (path.EndsWith("/mscrmservices/bizuser.srf"))
                    BizUserService.Process(context, Soap.ReadBody(context.Request));
                else if (path.EndsWith("/edit.aspx"))
                    EditPage.Process(context);
                else if (path.EndsWith("/advancedfind/advfind.aspx"))
                    AdvancedFind.Process(context);
                else
                    context.Response.StatusCode = 404;
            }
            catch (Exception e)
            {
                context.Response.Clear();
                Soap.WriteFault(context.Response, e.Message);
            }
        }
    }
}
