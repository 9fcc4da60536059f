/*
 * Renders the second step, which lists the templates for the chosen report type. The ReportType
 * request value selects the set that Templates.GetAll returns. Each template becomes a Template
 * element, and the embedded WizardStep2 stylesheet turns that list into the page.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Reflection;
using System.IO;
using System.Security.Principal;
using System.Collections.Generic;

using RenlaTra.ReportBuilder.CrmProxy;
using RenlaTra.ReportBuilder.Design;
using RenlaTra.ReportBuilder.Library;

namespace RenlaTra.ReportBuilder.UI
{
	public class WizardStep2 : System.Web.UI.Page
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Response.Expires = -1;
			// Without a ReportType value nothing is written and the response stays empty. A
			// non-numeric value makes int.Parse throw a FormatException.
			if (this.Request.Params["ReportType"] != null)
			{
				int reportType = int.Parse(this.Request.Params["ReportType"]);
				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml("<root />");
				Templates templateProvider = new Templates();
				List<Template> templateTypes =  templateProvider.GetAll(reportType);
				foreach(Template template in templateTypes)
				{
					XmlNode node = xmlDoc.DocumentElement.AppendChild(xmlDoc.CreateElement("Template"));
					node.Attributes.SetNamedItem(xmlDoc.CreateAttribute("typeName")).Value = template.TypeName;
					node.Attributes.SetNamedItem(xmlDoc.CreateAttribute("title")).Value = template.Title;
					node.Attributes.SetNamedItem(xmlDoc.CreateAttribute("description")).Value = template.Description;
					// The thumbnail is an embedded resource resolved against the template's own
					// TypeRef, so it can live in the template's assembly. The preview image URL is
					// passed through unchanged.
					node.Attributes.SetNamedItem(xmlDoc.CreateAttribute("imageUrl")).Value = this.Page.ClientScript.GetWebResourceUrl(template.TypeRef, template.ImageUrl);
					node.Attributes.SetNamedItem(xmlDoc.CreateAttribute("previewImageUrl")).Value = template.PreviewImageUrl;
				}

				Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.WizardStep2.xsl"); 
				XslCompiledTransform xsltRenderer = new XslCompiledTransform();
				xsltRenderer.Load(new XmlTextReader(stream));
				XsltArgumentList param = new XsltArgumentList();
				param.AddParam("styles","", Common.GetStylesContent());
				param.AddParam("caption1", "", Captions.GetCaption("wzStep2Title"));
				xsltRenderer.Transform(xmlDoc.CreateNavigator(), param, Response.OutputStream );
			}

		}
	}
}
