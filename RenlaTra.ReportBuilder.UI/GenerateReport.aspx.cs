/*
 * Serves the report page in two modes. A GET request is answered by running an embedded XSL
 * stylesheet over an empty root document, with styles, script, two pre-rendered toolbars, captions
 * and an optional trial flag passed in as XSLT parameters. Any other request type reads the
 * wizard's posted XML from the ReportParams form field and converts it through
 * ParseWizardParameters into a ReportParameters document. That document is then handed to
 * ReportGenerator.BuildReport. ParseWizardParameters maps step elements by their position and
 * copies grid children. On a parse failure it logs the error and still returns a closed, possibly
 * partial document.
 */
using RenlaTra.ReportBuilder.Engine;
using RenlaTra.ReportBuilder.Library;
using System;
using System.Reflection;
using System.Text;
using System.Web.UI;
using System.Xml;
using System.Xml.Xsl;

namespace RenlaTra.ReportBuilder.UI
{
    public partial class GenerateReport : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // An expiry of -1 marks the response as already expired, so the browser requests the
            // page again instead of showing a cached copy.
            Response.Expires = -1;

            // CompareTo equal to 0 is an exact, case-sensitive match, so only "GET" renders the
            // page; every other verb falls through to report building.
            if (Request.RequestType.CompareTo("GET") == 0)
            {
                #region Initial Display

                System.IO.Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.GenerateReport.xsl");
                XslCompiledTransform xslt = new XslCompiledTransform();
                // The stylesheet is fully compiled by Load, so the reader can be disposed right
                // after.
                using (XmlTextReader xslReader = new XmlTextReader(manifestResourceStream))
                    xslt.Load(xslReader);

                // Each parameter name must match an xsl:param in the stylesheet; the empty string
                // is the namespace URI.
                XsltArgumentList xsltParams = new XsltArgumentList();

                //Add styles
                xsltParams.AddParam("styles", "", Common.GetStylesContent());

                //Add javascript code
                System.IO.Stream manifestScript = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.GenerateReport.js");
                using (System.IO.StreamReader srScript = new System.IO.StreamReader(manifestScript))
                    xsltParams.AddParam("script", "", srScript.ReadToEnd());

                //Add toolbar buttons
                ToolBar tb = new ToolBar();
                tb.CssClass = "actionBar";

                // The fourth argument is client script run on click, so functions such as SaveFile
                // must be defined on the rendered page.
                tb.Items.Add(new ToolBarButton("btnSave", "/_imgs/ico/16_L_save.gif", null, "SaveFile();", Captions.GetCaption("rpSaveFile")));
                tb.Items.Add(new ToolBarButton("btnRefresh", "/_imgs/ico/16_L_refresh.gif", null, "GenerateReport();", Captions.GetCaption("rpReload")));
                tb.Items.Add(new ToolBarButton());
                tb.Items.Add(new ToolBarButton("btnDownload", "/_forms/attachments/16_generic.gif", Captions.GetCaption("rpDownloadFile"), "DownloadFile();", Captions.GetCaption("rpDownloadFileDesc")));
                tb.Items.Add(new ToolBarButton());
                tb.Items.Add(new ToolBarButton("btnClose", "/_imgs/ico/16_close.gif", Captions.GetCaption("rpClose"), "CloseWindow();", Captions.GetCaption("rpClose")));

                //Toolbar
                StringBuilder builder = new StringBuilder();
                // Rendering into a StringBuilder captures the toolbar HTML as a string, so it can
                // be passed as an XSLT parameter instead of going to the response.
                System.IO.StringWriter sw = new System.IO.StringWriter(builder);
                HtmlTextWriter writer = new HtmlTextWriter(sw);
                tb.RenderControl(writer);
                xsltParams.AddParam("toolbar", "", builder.ToString());

                //Toolbar 2
                tb = new ToolBar();
                tb.CssClass = "actionBar";
                tb.Items.Add(new ToolBarButton("btnBack", "/_imgs/ico/16_back.gif", "Back", "DisplayReportGenerator();", "Go back"));
                builder = new StringBuilder();
                sw = new System.IO.StringWriter(builder);
                writer = new HtmlTextWriter(sw);
                tb.RenderControl(writer);
                xsltParams.AddParam("toolbar2", "", builder.ToString());

                //Captions
                xsltParams.AddParam("caption1", "", Captions.GetCaption("GenerateReportTitle"));
                xsltParams.AddParam("caption2", "", Captions.GetCaption("wzTitle"));
                xsltParams.AddParam("caption3", "", Captions.GetCaption("rpSaveSuccess"));
                xsltParams.AddParam("caption4", "", Captions.GetCaption("rpNextStage"));

                // Add watermark text.
                License license = LicenseManager.GetLicense("649d12a1-7ada-4ace-aad2-765bd77c0386");
                // param1 is only added for trial licenses; when it is not passed, the stylesheet
                // falls back to its own default value for param1.
                if (license.TrialVersion)
                {
                    xsltParams.AddParam("param1", "", "1");
                }

                XmlDocument xsltSource = new XmlDocument();
                // All content arrives through parameters, so a minimal document is enough to give
                // the transform a node to start from.
                xsltSource.LoadXml("<root />");
                xslt.Transform(xsltSource.CreateNavigator(), xsltParams, Response.OutputStream);

                #endregion

                // Returning here keeps a GET request from also trying to build a report.
                return;
            }

            string formattedParams = ParseWizardParameters(Request.Form["ReportParams"]);
            ReportGenerator generator = new ReportGenerator();
            // The generator receives the normalized string, which is a well-formed
            // ReportParameters document even when parsing failed.
            generator.BuildReport(formattedParams);
        }

        private string ParseWizardParameters(string xmlParams)
        {
            StringBuilder builder = new StringBuilder();
            XmlWriter writer = XmlWriter.Create(builder);

            // The declaration must be written before any element, so it comes ahead of the root.
            writer.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");

            // The root is opened outside the try block so that the end element written after the
            // catch always has something to close.
            writer.WriteStartElement("ReportParameters");

            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, the parser does not fetch external DTDs or entities referenced
                // by the posted XML.
                doc.XmlResolver = null;
                doc.LoadXml(xmlParams);

                // If the document element has no direction attribute, GetNamedItem returns null
                // and reading Value throws; the catch below then leaves only the bare root
                // element.
                writer.WriteAttributeString("direction", doc.DocumentElement.Attributes.GetNamedItem("direction").Value);
                writer.WriteAttributeString("objectTypeId", Request.Form["ObjectTypeId"]);
                writer.WriteAttributeString("download", Request.Form["DownloadFile"]);

                // The save attributes are written only when SaveFile is exactly "1"; any other
                // value, or a missing field, omits all three.
                if (Request.Form["SaveFile"] == "1")
                {
                    writer.WriteAttributeString("saveFile", "1");
                    writer.WriteAttributeString("reportName", Request.Form["ReportName"]);
                    writer.WriteAttributeString("reportID", Request.Form["ReportID"]);
                }

                // The counter advances only on step elements, so other children do not shift the
                // mapping. Example: the children step, grid, step make the first step reportType
                // and the second templateType.
                int step = 1;
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                {
                    if (node.Name.Equals("step"))
                    {
                        // Steps beyond the fifth still advance the counter but write nothing. The
                        // attributes from steps 1 and 2 must come before any child element is
                        // started, because XmlWriter rejects attributes once element content has
                        // been written.
                        switch (step)
                        {
                            case 1://Report type
                                writer.WriteAttributeString("reportType", node.InnerText);
                                break;
                            case 2://Template type
                                writer.WriteAttributeString("templateType", node.InnerText);
                                break;
                            case 3:
                                writer.WriteStartElement("Header");
                                // WriteRaw inserts the text unescaped, so the step's first child
                                // must carry well-formed markup as text. A step with no child
                                // makes FirstChild null and ends in the catch.
                                writer.WriteRaw(node.FirstChild.InnerText);
                                writer.WriteEndElement();
                                break;
                            case 4:
                                writer.WriteStartElement("Footer");
                                writer.WriteRaw(node.FirstChild.InnerText);
                                writer.WriteEndElement();
                                break;
                            case 5:
                                writer.WriteStartElement("DataLayout");
                                writer.WriteRaw(node.FirstChild.InnerText);
                                writer.WriteEndElement();
                                break;
                        }
                        step++;
                    }
                    // Unlike step, grid is matched ignoring case. Each of its children is copied
                    // as an element of the same name, with its inner XML written raw.
                    if (node.Name.Equals("grid", StringComparison.InvariantCultureIgnoreCase))
                    {
                        foreach (XmlNode n in node.ChildNodes)
                        {
                            writer.WriteStartElement(n.Name);
                            writer.WriteRaw(n.InnerXml);
                            writer.WriteEndElement();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The exception is logged together with the raw input and then swallowed, so
                // processing continues and the partial document is still closed and returned.
                Logger.WriteError(string.Format("Failed to load parameters from wizard. xmlParams: {0} Reason: {1}", xmlParams, e.Message));
            }

            writer.WriteEndElement();
            writer.Flush();
            // Close completes the output in the builder, so the string is read only after this
            // call.
            writer.Close();

            return builder.ToString();
        }
    }
}
