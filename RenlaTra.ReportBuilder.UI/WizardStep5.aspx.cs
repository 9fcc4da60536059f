/*
 * When a Template request parameter is present, builds the footer layout XML for that template
 * through Templates.GetLayoutXml. It then transforms that XML into the response with the
 * WizardStep3 stylesheet, passing styles and step-5 captions. Without the parameter, Page_Load
 * writes nothing.
 */
using RenlaTra.ReportBuilder.Design;
using System;
using System.Reflection;
using System.Xml;
using System.Xml.Xsl;

namespace RenlaTra.ReportBuilder.UI
{
    public partial class WizardStep5 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Expires = -1;

            if (Request.Params["Template"] != null)
            {
                string template = Request.Params["Template"];

                Templates templateDesigner = new Templates();
                // FieldLocation.Footer asks for the footer layout, which is what makes this page
                // step 5 rather than step 3.
                XmlDocument layoutXml = templateDesigner.GetLayoutXml(template, FieldLocation.Footer);

                // The step 3 stylesheet is reused here; only the layout data and the captions
                // differ.
                System.IO.Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.WizardStep3.xsl");
                XslCompiledTransform xslt = new XslCompiledTransform();
                using (XmlTextReader xslReader = new XmlTextReader(manifestResourceStream))
                    xslt.Load(xslReader);

                XsltArgumentList xsltParams = new XsltArgumentList();

                //Add styles
                xsltParams.AddParam("styles", "", Common.GetStylesContent());

                //Captions
                xsltParams.AddParam("caption1", "", Library.Captions.GetCaption("wzStep5Title"));

                //Captions
                xsltParams.AddParam("caption2", "", Library.Captions.GetCaption("wzStep5DisplayFooter"));

                // Unlike the pages that transform an empty root, this page transforms the layout
                // document itself.
                xslt.Transform(layoutXml.CreateNavigator(), xsltParams, Response.OutputStream);
            }
        }
    }
}
