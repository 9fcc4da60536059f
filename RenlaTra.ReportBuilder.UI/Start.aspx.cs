/*
 * Renders the wizard's start page by running an embedded XSL stylesheet over an empty document.
 * All visible content comes from the stylesheet parameters: the shared styles, the embedded client
 * script and the title caption.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Reflection;
using System.IO;
using System.Windows.Forms;

using RenlaTra.ReportBuilder.Library;

namespace RenlaTra.ReportBuilder.UI
{
	public class Start : System.Web.UI.Page
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// A negative expiry marks the response as already expired, so the browser asks for the
			// page again instead of showing a cached copy.
			Response.Expires = -1;
			Stream xslStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.Start.xsl"); 
			XslCompiledTransform xsltRenderer = new XslCompiledTransform();
			xsltRenderer.Load(new XmlTextReader(xslStream));

			XsltArgumentList param = new XsltArgumentList();
			param.AddParam("styles","",Common.GetStylesContent());

			Stream scriptStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.Start.js"); 
            StreamReader scriptReader = new StreamReader(scriptStream);
			param.AddParam("param1", "", scriptReader.ReadToEnd());
			param.AddParam("caption1", "", Captions.GetCaption("wzTitle"));

			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml("<root />");

			xsltRenderer.Transform(xmlDoc.CreateNavigator(), param, Response.OutputStream);
		}
	}
}
