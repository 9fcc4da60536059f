/*
 * Tests the report design templates in-process, without the web site. It applies
 * StandardReportTemplate to a minimal report definition and lists templates by report type.
 * AnyReportTypeTemplate carries a DesignTemplate attribute with only a name, and is expected among
 * the templates for report type 1.
 */
using System.IO;
using System.Web;
using System.Xml;
using RenlaTra.ReportBuilder.Design;
using Xunit;

[assembly: DesignTemplate("Test templates")]

namespace RenlaTra.Tests
{
    [DesignTemplate("Any report type")]
    public class AnyReportTypeTemplate
    {
    }

    public class DesignTests
    {
        const string Ns = "http://schemas.microsoft.com/sqlserver/reporting/2003/10/reportdefinition";
        /// <summary>
        /// A minimal 2003/10 definition with zero-height header and footer and an empty body. Its
        /// 8.25in width is not Letter, which decides the footer box width.
        /// </summary>
        const string Definition = "<Report xmlns=\"" + Ns + "\"><PageWidth>8.25in</PageWidth>" +
            "<PageHeader><Height>0in</Height></PageHeader><Body /><PageFooter><Height>0in</Height></PageFooter></Report>";

        /// <summary>
        /// Applies the template by its full type name to Definition, using the given Fields XML. It
        /// loads the resulting RDL and returns a namespace manager with the RDL namespace bound to
        /// r.
        /// </summary>
        static XmlNamespaceManager Apply(string fields, out XmlDocument doc)
        {
            doc = new XmlDocument();
            doc.LoadXml(new Templates().ApplyDesign(typeof(StandardReportTemplate).FullName, fields, Definition));
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("r", Ns);
            return ns;
        }

        [Fact]
        public void StandardTemplateAddsTitleHeaderAndFooterBoxes()
        {
            // The Unknown field names nothing the template defines, yet the footer still gets
            // exactly three boxes.
            var ns = Apply("<Fields><Field name=\"Title\" value=\"Accounts\"/><Field name=\"ExecutionTime\"/><Field name=\"Unknown\"/></Fields>", out var doc);
            Assert.Equal("0.5in", doc.SelectSingleNode("//r:PageHeader/r:Height", ns).InnerText);
            Assert.Equal("Accounts", doc.SelectSingleNode("//r:PageHeader//r:Textbox[@Name='txtReportTitle']/r:Value", ns).InnerText);
            XmlNodeList boxes = doc.SelectNodes("//r:PageFooter/r:ReportItems/r:Textbox", ns);
            Assert.Equal(3, boxes.Count);
            // Only the execution time was chosen: the other two boxes keep their place with no value.
            Assert.StartsWith("=Format(Now()", boxes[0].SelectSingleNode("r:Value", ns).InnerText);
            Assert.Equal("", boxes[2].SelectSingleNode("r:Value", ns).InnerText);
            // 8.25in is not Letter, so the boxes take the narrower width.
            Assert.Equal("5.5in", boxes[2].SelectSingleNode("r:Left", ns).InnerText);
        }

        [Fact]
        public void TemplateWithoutReportTypeIsListedForEveryReportType()
        {
            // GetAll runs outside a web host here, so the test supplies the application path data
            // and a current HttpContext with an empty request.
            System.AppDomain.CurrentDomain.SetData(".appPath", System.AppDomain.CurrentDomain.BaseDirectory);
            System.AppDomain.CurrentDomain.SetData(".appVPath", "/");
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            Assert.Contains(new Templates().GetAll(1), t => t.TypeRef == typeof(AnyReportTypeTemplate));
            // The standard table template must be missing from the list for report type 2.
            Assert.DoesNotContain(new Templates().GetAll(2), t => t.TypeRef == typeof(StandardReportTemplate));
        }

        [Fact]
        public void StandardTemplateWithoutFieldsLeavesHeaderAndFooterEmpty()
        {
            var ns = Apply("<Fields />", out var doc);
            Assert.Null(doc.SelectSingleNode("//r:PageHeader/r:ReportItems", ns));
            Assert.Null(doc.SelectSingleNode("//r:PageFooter/r:ReportItems", ns));
        }
    }
}
