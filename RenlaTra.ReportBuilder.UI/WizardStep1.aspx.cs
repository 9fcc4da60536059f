/*
 * Renders the first wizard step, where the user picks a report type. It builds an XML document
 * with two ReportType elements, each carrying an id, an image URL, a title and a description. The
 * embedded WizardStep1 stylesheet then turns that document into the page, using the shared styles
 * and a title caption. The types are fixed in code, so a third type needs another element built
 * the same way, plus its own captions and image resource.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Reflection;
using System.IO;
using System.Security.Principal;

using RenlaTra.ReportBuilder.Library;
using RenlaTra.ReportBuilder.CrmProxy;

namespace RenlaTra.ReportBuilder.UI
{
    public class WizardStep1 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            Response.Expires = -1;

	        Stream xslStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.WizardStep1.xsl"); 
	        XslCompiledTransform xsltRenderer = new XslCompiledTransform();
	        xsltRenderer.Load(new XmlTextReader(xslStream));
	        
			XsltArgumentList param = new XsltArgumentList();
			param.AddParam("styles","",Common.GetStylesContent());
			param.AddParam("caption1", "", Captions.GetCaption("wzStep1Title"));
	        
	        XmlDocument xmlDoc = new XmlDocument();
	        xmlDoc.LoadXml(@"<root />");
	        
	        XmlNode reportType = xmlDoc.DocumentElement.AppendChild(xmlDoc.CreateElement("ReportType"));
	        reportType.Attributes.SetNamedItem(xmlDoc.CreateAttribute("id")).Value = "1";
	        // GetWebResourceUrl builds a WebResource.axd URL keyed to this page's assembly. The
	        // gif must be embedded and declared as a web resource under exactly this name, or the
	        // browser gets a broken image.
	        reportType.Attributes.SetNamedItem(xmlDoc.CreateAttribute("image")).Value = this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "RenlaTra.ReportBuilder.UI.wizard.res.rt1.gif");
	        reportType.Attributes.SetNamedItem(xmlDoc.CreateAttribute("title")).Value = Captions.GetCaption("wzReportType1Title");
	        reportType.Attributes.SetNamedItem(xmlDoc.CreateAttribute("description")).Value = Captions.GetCaption("wzReportType1Description");

	        reportType = xmlDoc.DocumentElement.AppendChild(xmlDoc.CreateElement("ReportType"));
	        reportType.Attributes.SetNamedItem(xmlDoc.CreateAttribute("id")).Value = "2";
	        reportType.Attributes.SetNamedItem(xmlDoc.CreateAttribute("image")).Value = this.Page.ClientScript.GetWebResourceUrl(this.GetType(), "RenlaTra.ReportBuilder.UI.wizard.res.rt2.gif");
	        reportType.Attributes.SetNamedItem(xmlDoc.CreateAttribute("title")).Value = Captions.GetCaption("wzReportType2Title");
	        reportType.Attributes.SetNamedItem(xmlDoc.CreateAttribute("description")).Value = Captions.GetCaption("wzReportType2Description");

	        xsltRenderer.Transform(xmlDoc.CreateNavigator(), param, Response.OutputStream );
        }
    }
}
