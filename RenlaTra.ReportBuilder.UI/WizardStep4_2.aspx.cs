/*
 * Renders the chart step from the data section fields of the chosen template. It follows the same
 * pattern as the other steps: the layout XML is the input, the embedded WizardStep4_2 stylesheet
 * and script are loaded, and captions are passed as named parameters.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Reflection;
using System.IO;
using System.Security.Principal;

using RenlaTra.ReportBuilder.Design;
using RenlaTra.ReportBuilder.Library;
using RenlaTra.ReportBuilder.CrmProxy;

namespace RenlaTra.ReportBuilder.UI
{
	public class WizardStep4_2 : System.Web.UI.Page
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Response.Expires = -1;
			// With no Template value nothing is rendered.
			if (this.Request.Params["Template"] != null)
			{	
				string templateTypeName = this.Request.Params["Template"];
			
				Templates templateProvider = new Templates();
				// The data section fields of the template are loaded for the chart step.
				XmlDocument xmlDoc = templateProvider.GetLayoutXml(templateTypeName, FieldLocation.DataSection);
    
				Stream xslStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.WizardStep4_2.xsl");
				XslCompiledTransform xsltRenderer = new XslCompiledTransform();
				using (XmlTextReader xslReader = new XmlTextReader(xslStream))
					xsltRenderer.Load(xslReader);
				XsltArgumentList param = new XsltArgumentList();
				param.AddParam("styles","", Common.GetStylesContent());
				Stream scriptStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.WizardStep4_2.js"); 
				// The client script is read whole into a string and handed to the stylesheet as
				// the script parameter.
				using (StreamReader scriptReader = new StreamReader(scriptStream))
					param.AddParam("script", "", scriptReader.ReadToEnd());
				param.AddParam("caption1", "", Captions.GetCaption("wzStep4Title"));

				// param1 to param8 reuse the step 4_1 caption keys for the column headers and the
				// first three date formats, so editing those captions changes both steps.
				param.AddParam("param1", "", Captions.GetCaption("wzStep4_1FieldNameColumn"));
				param.AddParam("param2", "", Captions.GetCaption("wzStep4_1FunctionColumn"));
				param.AddParam("param3", "", Captions.GetCaption("wzStep4_1GroupingColumn"));
				param.AddParam("param4", "", Captions.GetCaption("wzStep4_1WidthColumn"));
				param.AddParam("param5", "", Captions.GetCaption("wzStep4_1FormatColumn"));
				param.AddParam("param6", "", Captions.GetCaption("wzStep4_1DateFormat1"));
				param.AddParam("param7", "", Captions.GetCaption("wzStep4_1DateFormat2"));
				param.AddParam("param8", "", Captions.GetCaption("wzStep4_1DateFormat3"));

				// caption2 to caption9 hold the chart captions: chart type, field name, formula,
				// the axis titles, data value and category values.
				param.AddParam("caption2", "", Captions.GetCaption("wzStep4_2ChartType"));
				param.AddParam("caption3", "", Captions.GetCaption("wzStep4_2FieldName"));
				param.AddParam("caption4", "", Captions.GetCaption("wzStep4_2Formula"));
				param.AddParam("caption5", "", Captions.GetCaption("wzStep4_2AxisTitle"));
				param.AddParam("caption6", "", Captions.GetCaption("wzStep4_2AxisXTitle"));
				param.AddParam("caption7", "", Captions.GetCaption("wzStep4_2AxisYTitle"));
				param.AddParam("caption8", "", Captions.GetCaption("wzStep4_2DataValue"));
				param.AddParam("caption9", "", Captions.GetCaption("wzStep4_2CategoryValues"));

				// Unlike step 4_1, no toolbar parameter is built here.
				xsltRenderer.Transform(xmlDoc.CreateNavigator(), param, Response.OutputStream );
			}
		}
	}
}
