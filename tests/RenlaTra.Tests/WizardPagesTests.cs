/*
 * Fetches each page of the report wizard from the running site and checks the markup it must
 * contain. The pages are the start page, report types, templates, header and footer fields, and
 * the column and chart editors. Images are checked by requesting every WebResource.axd source a
 * page links to and expecting a GIF. The last test renders the ToolBar control in-process, without
 * the site.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Web.UI;
using RenlaTra.ReportBuilder.Library;
using Xunit;

namespace RenlaTra.Tests
{
    public class WizardPagesTests
    {
        const string ReportTemplate = "RenlaTra.ReportBuilder.Design.StandardReportTemplate";
        const string ChartTemplate = "RenlaTra.ReportBuilder.Design.StandardChartTemplate";

        /// <summary>
        /// Collects each img source served through WebResource.axd. The sources are HTML-decoded
        /// because query strings in markup escape &amp; as &amp;amp;.
        /// </summary>
        static List<string> Images(string page)
        {
            var sources = new List<string>();
            foreach (Match m in Regex.Matches(page, "<img src=\"(/ReportBuilder/WebResource.axd[^\"]*)\""))
                sources.Add(WebUtility.HtmlDecode(m.Groups[1].Value));
            return sources;
        }

        /// <summary>
        /// The page must link exactly count such images, and each must load with 200 and an
        /// image/gif type.
        /// </summary>
        static void AssertImagesLoad(string page, int count)
        {
            List<string> images = Images(page);
            Assert.Equal(count, images.Count);
            foreach (string image in images)
            {
                var response = Site.Get(image);
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("image/gif", response.Content.Headers.ContentType.MediaType);
            }
        }

        [Fact]
        public void StartPageShowsTheCrmQueryPage()
        {
            // Both entry pages must frame Advanced Find and carry the StartWizard script.
            foreach (string start in new[] { "/ReportBuilder/Default.aspx", "/ReportBuilder/Start.aspx" })
            {
                string page = Site.GetText(start);
                Assert.Contains("src=\"/AdvancedFind/AdvFind.aspx\"", page);
                Assert.Contains("function StartWizard()", page);
            }
        }

        [Fact]
        public void Step1ListsBothReportTypesWithTheirImages()
        {
            // Type 1 is Table and type 2 is Chart, each shown with one image.
            string page = Site.GetText("/ReportBuilder/WizardStep1.aspx");
            Assert.Contains("value=\"1\"", page);
            Assert.Contains("<b>Table</b>", page);
            Assert.Contains("value=\"2\"", page);
            Assert.Contains("<b>Chart</b>", page);
            AssertImagesLoad(page, 2);
        }

        [Fact]
        public void Step2ListsOnlyTheTemplatesOfTheReportType()
        {
            // The ReportType query value filters the list: the table type shows only the report
            // template and the chart type only the chart template, each with one image.
            string table = Site.GetText("/ReportBuilder/WizardStep2.aspx?ReportType=1");
            Assert.Contains("value=\"" + ReportTemplate + "\"", table);
            Assert.DoesNotContain(ChartTemplate, table);
            AssertImagesLoad(table, 1);
            string chart = Site.GetText("/ReportBuilder/WizardStep2.aspx?ReportType=2");
            Assert.Contains("<b>Standard Chart Report</b>", chart);
            Assert.DoesNotContain(ReportTemplate, chart);
            AssertImagesLoad(chart, 1);
        }

        [Fact]
        public void Steps3And5ShowTheHeaderAndTheFooterFields()
        {
            // The header step offers Title with an editable value box, but no footer-only fields
            // such as PageCount.
            string header = Site.GetText("/ReportBuilder/WizardStep3.aspx?Template=" + ReportTemplate);
            Assert.Contains("id=\"field_Title\"", header);
            Assert.Contains("id=\"value_Title\"", header); // the title is editable
            Assert.DoesNotContain("field_PageCount", header);
            // The footer step lists the footer fields by their display names and leaves out the
            // header's Title.
            string footer = Site.GetText("/ReportBuilder/WizardStep5.aspx?Template=" + ReportTemplate);
            foreach (string field in new[] { "Execution Time", "Page Count", "Prepared By" })
                Assert.Contains(field, footer);
            Assert.DoesNotContain("field_Title", footer);
        }

        [Fact]
        public void Step4RendersTheColumnEditorAndTheChartSettings()
        {
            // Each toolbar button carries its script in an action attribute, and the page defines
            // AddColumn and an expression editor.
            string table = Site.GetText("/ReportBuilder/WizardStep4_1.aspx?Template=" + ReportTemplate);
            foreach (string action in new[] { "AddColumn();", "DeleteColumn();", "MoveColumn(true);", "MoveColumn(false);" })
                Assert.Contains("action=\"" + action + "\"", table);
            Assert.Contains("function AddColumn()", table);
            Assert.Contains("id=\"expressionEditor\"", table);
            // The chart step renders its type and category selectors and a GetStepValue function.
            string chart = Site.GetText("/ReportBuilder/WizardStep4_2.aspx?Template=" + ChartTemplate);
            Assert.Contains("id=\"chartType\"", chart);
            Assert.Contains("id=\"categoryField\"", chart);
            Assert.Contains("function GetStepValue()", chart);
        }

        [Fact]
        public void ToolBarButtonGivenItsDetailsAfterConstructionIsAButton()
        {
            // As the markup parser builds a button; a button left without details stays a separator.
            var bar = new ToolBar();
            bar.Items.Add(new ToolBarButton { ID = "btnNew", Text = "New", Action = "AddColumn();" });
            bar.Items.Add(new ToolBarButton());
            var html = new StringWriter();
            bar.RenderControl(new HtmlTextWriter(html));
            Assert.Contains("id=\"btnNew\"", html.ToString());
            Assert.Contains("action=\"AddColumn();\"", html.ToString());
            // Exactly one spacer image shows that only the empty button became a separator.
            Assert.Single(Regex.Matches(html.ToString(), "mnu_hSpacer.gif"));
        }
    }
}
