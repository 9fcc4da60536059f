/*
 * Renders the save-report dialog by transforming an XML list of related reports with an embedded
 * XSL stylesheet, passing styles, script and seven captions as parameters. When an ObjectTypeId is
 * supplied, the list comes from the CRM reports service for that object type. Otherwise an empty
 * relatedreports element is used, so the dialog still renders with no existing reports.
 */
using RenlaTra.ReportBuilder.Library;
using System;
using System.Reflection;
using System.Xml;
using System.Xml.Xsl;

namespace RenlaTra.ReportBuilder.UI
{
    public partial class SaveReport : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Expires = -1;

            System.IO.Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.SaveReport.xsl");
            XslCompiledTransform xslt = new XslCompiledTransform();
            xslt.Load(new XmlTextReader(manifestResourceStream));

            XsltArgumentList xsltParams = new XsltArgumentList();

            //Add styles
            xsltParams.AddParam("styles", "", Common.GetStylesContent());

            //Add javascript code
            System.IO.Stream manifestScript = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.SaveReport.js");
            System.IO.StreamReader srScript = new System.IO.StreamReader(manifestScript);
            xsltParams.AddParam("script", "", srScript.ReadToEnd());

            //Captions
            xsltParams.AddParam("caption1", "", Captions.GetCaption("wzSaveReportTitle"));
            xsltParams.AddParam("caption2", "", Captions.GetCaption("wzSaveReportDescription"));
            xsltParams.AddParam("caption3", "", Captions.GetCaption("wzOk"));
            xsltParams.AddParam("caption4", "", Captions.GetCaption("wzCancel"));
            xsltParams.AddParam("caption5", "", Captions.GetCaption("wzSaveNew"));
            xsltParams.AddParam("caption6", "", Captions.GetCaption("wzSaveExisting"));
            xsltParams.AddParam("caption7", "", Captions.GetCaption("wzReportName"));

            XmlDocument xsltSource = new XmlDocument();

            if (Request.Params["ObjectTypeId"] != null)
            {
                CrmProxy.Reports service = CRMHelper.InitCrmReportsService();
                // Int32.Parse throws on a non-numeric ObjectTypeId. The returned string must be
                // well-formed XML, because LoadXml throws otherwise.
                string relatedReports = service.GetRelatedReports(1u, Int32.Parse(Request.Params["ObjectTypeId"]));
                xsltSource.LoadXml(relatedReports);
            }
            else
            {
                // This empty element gives the stylesheet the same root name with no reports to
                // list.
                xsltSource.LoadXml("<relatedreports />");
            }

            // Unlike the other pages, the source here is real data: the related-reports XML that
            // the stylesheet lists.
            xslt.Transform(xsltSource.CreateNavigator(), xsltParams, Response.OutputStream);
        }
    }
}
