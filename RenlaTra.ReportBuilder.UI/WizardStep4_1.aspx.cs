/*
 * Renders the column design step from the data section fields of the chosen template. It loads the
 * embedded WizardStep4_1 stylesheet and client script. It then passes the script, the styles, a
 * toolbar and nineteen numbered captions to the stylesheet as parameters. The toolbar is a server
 * control rendered to an HTML string first, so the stylesheet receives it as text.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Reflection;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Web.UI;

using RenlaTra.ReportBuilder.Design;
using RenlaTra.ReportBuilder.Library;
using RenlaTra.ReportBuilder.CrmProxy;

namespace RenlaTra.ReportBuilder.UI
{
	public class WizardStep4_1 : System.Web.UI.Page
	{
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Response.Expires = -1;
			// Without a Template value the response stays empty.
			if (this.Request.Params["Template"] != null)
			{
				
				string templateTypeName = this.Request.Params["Template"];
			
				Templates templateProvider = new Templates();
				XmlDocument xmlDoc = templateProvider.GetLayoutXml(templateTypeName, FieldLocation.DataSection);
    
				Stream xslStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.WizardStep4_1.xsl");
				XslCompiledTransform xsltRenderer = new XslCompiledTransform();
				// The using blocks release each reader once the stylesheet or script has been read
				// from it.
				using (XmlTextReader xslReader = new XmlTextReader(xslStream))
					xsltRenderer.Load(xslReader);
				XsltArgumentList param = new XsltArgumentList();
				param.AddParam("styles","", Common.GetStylesContent());
				Stream scriptStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.WizardStep4_1.js"); 
				using (StreamReader scriptReader = new StreamReader(scriptStream))
					param.AddParam("script", "", scriptReader.ReadToEnd());
				param.AddParam("caption1", "", Captions.GetCaption("wzStep4Title"));

				// The stylesheet binds these captions by the positional names param1 to param19,
				// so renumbering one moves that caption to another place in the page. The keys run
				// in order: column headers, six date formats, the expression editor, OK and
				// Cancel, then data type.
				param.AddParam("param1", "", Captions.GetCaption("wzStep4_1FieldNameColumn"));
				param.AddParam("param2", "", Captions.GetCaption("wzStep4_1FunctionColumn"));
				param.AddParam("param3", "", Captions.GetCaption("wzStep4_1GroupingColumn"));
				param.AddParam("param4", "", Captions.GetCaption("wzStep4_1WidthColumn"));
				param.AddParam("param5", "", Captions.GetCaption("wzStep4_1FormatColumn"));
				param.AddParam("param6", "", Captions.GetCaption("wzStep4_1DateFormat1"));
				param.AddParam("param7", "", Captions.GetCaption("wzStep4_1DateFormat2"));
				param.AddParam("param8", "", Captions.GetCaption("wzStep4_1DateFormat3"));
				param.AddParam("param9", "", Captions.GetCaption("wzStep4_1DateFormat4"));
				param.AddParam("param10", "", Captions.GetCaption("wzStep4_1DateFormat5"));
				param.AddParam("param11", "", Captions.GetCaption("wzStep4_1DateFormat6"));
				param.AddParam("param12", "", Captions.GetCaption("wzStep4_1NewColumnName"));
				param.AddParam("param13", "", Captions.GetCaption("wzStep4_1EditExpression"));
				param.AddParam("param14", "", Captions.GetCaption("wzStep4_1ExpressionValue"));
				param.AddParam("param15", "", Captions.GetCaption("wzStep4_1DataField"));
				param.AddParam("param16", "", Captions.GetCaption("wzStep4_1AppendToExpressionValue"));
				param.AddParam("param17", "", Captions.GetCaption("wzOk"));
				param.AddParam("param18", "", Captions.GetCaption("wzCancel"));
				param.AddParam("param19", "", Captions.GetCaption("wzStep4_1DataType"));

				ToolBar bar = new ToolBar();
				bar.ShowShadow = true;
				bar.Items.Add(new ToolBarButton("btnNew", @"/_imgs/ico_16_customAttribute_d.gif", Captions.GetCaption("wzStep4_1AddColumn"), @"AddColumn();", Captions.GetCaption("wzStep4_1AddColumnDesc")));
				// The argument-less items split the bar into three groups: add, delete, and move
				// up or down.
				bar.Items.Add(new ToolBarButton());
				bar.Items.Add(new ToolBarButton("btnDelete", @"/_imgs/ico_16_delete.gif", @"DeleteColumn();", Captions.GetCaption("wzStep4_1DeleteColumnDesc")));
				bar.Items.Add(new ToolBarButton());
				// btnUp and btnDown pass null where the other buttons pass an icon path.
				bar.Items.Add(new ToolBarButton("btnUp", null, Captions.GetCaption("wzStep4_1MoveUp"), @"MoveColumn(true);", Captions.GetCaption("wzStep4_1MoveUpDesc")));
				bar.Items.Add(new ToolBarButton("btnDown", null, Captions.GetCaption("wzStep4_1MoveDown"), @"MoveColumn(false);", Captions.GetCaption("wzStep4_1MoveDownDesc")));
				// RenderControl writes the bar's markup into the StringBuilder. That text then
				// becomes the toolbar parameter.
				StringBuilder stringBuilder = new StringBuilder();
				TextWriter stringWriter = new StringWriter (stringBuilder);
				HtmlTextWriter htmlWriter = new HtmlTextWriter(stringWriter);
				bar.RenderControl(htmlWriter);
				param.AddParam("toolbar", "", stringBuilder.ToString());

				// The data section XML is the input document, so the stylesheet sees the fields as
				// nodes and everything else as parameters. Its output streams directly into the
				// response.
				xsltRenderer.Transform(xmlDoc.CreateNavigator(), param, Response.OutputStream );
			}
		}
	}
}
