/*
 * Renders the third step, which shows the header fields of the chosen template. The Template
 * request value names the template type. That type's header layout XML is fed directly to the
 * embedded WizardStep3 stylesheet, along with the styles and two captions.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Reflection;
using System.IO;
using System.Security.Principal;

using RenlaTra.ReportBuilder.Design;
using RenlaTra.ReportBuilder.CrmProxy;
using RenlaTra.ReportBuilder.Library;

namespace RenlaTra.ReportBuilder.UI
{
	public class WizardStep3 : System.Web.UI.Page
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Response.Expires = -1;

			// With no Template value, no template lookup is made and the response body stays
			// empty.
			if (this.Request.Params["Template"] != null)
			{
				string templateTypeName = this.Request.Params["Template"];
			
				Templates templateProvider = new Templates();
				// Only header fields are loaded here, while steps 4_1 and 4_2 ask for the data
				// section and step 5 for the footer of the same template.
				XmlDocument xmlDoc = templateProvider.GetLayoutXml(templateTypeName, FieldLocation.Header);
    
				// The stylesheet is read from the assembly's manifest resources, so it ships
				// inside the DLL rather than as a file on disk.
				Stream xslStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.WizardStep3.xsl"); 
				XslCompiledTransform xsltRenderer = new XslCompiledTransform();
				xsltRenderer.Load(new XmlTextReader(xslStream));
				XsltArgumentList param = new XsltArgumentList();
				param.AddParam("styles","", Common.GetStylesContent());
				param.AddParam("caption1", "", Captions.GetCaption("wzStep3Title"));
				param.AddParam("caption2", "", Captions.GetCaption("wzStep3DisplayHeader"));
				xsltRenderer.Transform(xmlDoc.CreateNavigator(), param, Response.OutputStream );
			}
		}
	}
}
