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
