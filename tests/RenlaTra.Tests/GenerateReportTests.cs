using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace RenlaTra.Tests
{
    public class GenerateReportTests
    {
        /// <summary>
        /// Active accounts (statecode 0) ordered by name. The generated dataset query is built from
        /// this.
        /// </summary>
        const string Fetch = "<fetch version=\"1.0\" mapping=\"logical\"><entity name=\"account\"><attribute name=\"name\" />" +
            "<attribute name=\"industrycode\" /><attribute name=\"revenue\" /><attribute name=\"createdon\" /><attribute name=\"accountid\" />" +
            "<order attribute=\"name\" descending=\"false\" /><filter type=\"and\"><condition attribute=\"statecode\" operator=\"eq\" value=\"0\" /></filter></entity></fetch>";
        const string Layout = "<grid name=\"resultset\" object=\"1\"><row name=\"result\" id=\"accountid\"><cell name=\"name\" width=\"300\" /><cell name=\"revenue\" width=\"100\" /></row></grid>";
        const string Title = "<Fields><Field name=\"Title\" value=\"Accounts by industry\" /></Fields>";
        const string Footer = "<Fields><Field name=\"PageCount\" value=\"\" /></Fields>";

        /// <summary>
        /// One column of the wizard's data layout. The width is in pixels, summary names an
        /// aggregate such as Sum, grouping "1" makes the column a group, and format is a format
        /// code. Format is placeholder {5}, out of argument order.
        /// </summary>
        static string Cell(string name, string title, int width, string summary = "", string grouping = "0", string format = "")
        {
            return string.Format("<cell name=\"{0}\" title=\"{1}\" width=\"{2}\" format=\"{5}\" expression=\"\" summary=\"{3}\" grouping=\"{4}\" datatype=\"\" />",
                name, title, width, summary, grouping, format);
        }

        /// <summary>
        /// Groups by industry, with Account Name at 192 px and Revenue at 96 px summed in the
        /// footer.
        /// </summary>
        static readonly string Table = "<grid><row dataSetFields=\"name,industrycode,revenue,createdon,accountid\">" +
            Cell("industrycode", "Industry", 150, grouping: "1") + Cell("name", "Account Name", 192) + Cell("revenue", "Revenue", 96, "Sum") + "</row></grid>";

        /// <summary>
        /// A pie of summed revenue by industry code.
        /// </summary>
        const string Chart = "<chart><series type=\"Pie\" dataSetFields=\"name,industrycode,revenue\"><DataValues><value fieldname=\"revenue\" function=\"Sum\" datatype=\"\" /></DataValues>" +
            "<CategoryValues><field>industrycode</field></CategoryValues><AxisXTitle>Industry</AxisXTitle><AxisYTitle>Revenue</AxisYTitle></series></chart>";

        /// <summary>The ReportParams field as the wizard stage posts it.</summary>
        static string ReportParams(string reportType, string template, string dataLayout, string direction = "ltr", bool withFetch = true, string fetch = Fetch)
        {
            return "<ReportParams direction=\"" + direction + "\"><step>" + reportType + "</step><step>RenlaTra.ReportBuilder.Design." + template + "</step>" +
                "<step>" + SecurityElement.Escape(Title) + "</step><step>" + SecurityElement.Escape(Footer) + "</step><step>" + SecurityElement.Escape(dataLayout) + "</step>" +
                "<grid>" + (withFetch ? "<FetchXml>" + SecurityElement.Escape(fetch) + "</FetchXml>" : "") + "<LayoutXml>" + SecurityElement.Escape(Layout) + "</LayoutXml><SortExpression /></grid></ReportParams>";
        }

        /// <summary>
        /// DownloadFile "1" returns the RDL, and SaveFile "1" saves under ReportName. ReportID,
        /// when set, names the saved report to replace. With both left at "0" the report is
        /// rendered.
        /// </summary>
        static string Generate(string reportParams, string download = "0", string save = "0", string name = "", string id = "")
        {
            var form = new Dictionary<string, string> { { "ReportParams", reportParams }, { "ObjectTypeId", "1" }, { "DownloadFile", download },
                { "SaveFile", save }, { "ReportName", name }, { "ReportID", id } };
            return Site.Post("/ReportBuilder/GenerateReport.aspx", form).Content.ReadAsStringAsync().Result;
        }

        static XmlNamespaceManager Rdl(string reportParams, out XmlDocument doc)
        {
            doc = new XmlDocument();
            // A leading U+FEFF character would make LoadXml reject the text as data before the
            // root, so it is trimmed first.
            doc.LoadXml(Generate(reportParams, download: "1").TrimStart('\uFEFF'));
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("r", "http://schemas.microsoft.com/sqlserver/reporting/2003/10/reportdefinition");
            return ns;
        }

        [Fact]
        public void DownloadGivesTheRdlOfTheTableReport()
        {
            var ns = Rdl(ReportParams("1", "StandardReportTemplate", Table), out var doc);
            string sql = doc.SelectSingleNode("//r:DataSet[@Name='GridData']/r:Query/r:CommandText", ns).InnerText;
            // Industry is a picklist, so its name column industrycodename is selected next to it.
            // The CRM filter parameter is spliced into the query text as a subquery.
            Assert.StartsWith("=\"select account.name, account.industrycode, account.industrycodename, account.revenue", sql);
            Assert.Contains(" where account.accountid in (select accountid from (\" & Parameters!CRM_Filteredaccount.Value & \") as t)", sql);
            // The grouped column sorts the rows by its column name.
            Assert.EndsWith(" order by [industrycodename]\"", sql);
            Assert.Equal("Accounts by industry", doc.SelectSingleNode("//r:PageHeader//r:Textbox[@Name='txtReportTitle']/r:Value", ns).InnerText);
            // The layout has three cells, but the grouped industry column takes no table column,
            // which leaves two.
            Assert.Equal(2, doc.SelectNodes("//r:Table/r:TableColumns/r:TableColumn", ns).Count);
            Assert.NotNull(doc.SelectSingleNode("//r:Table/r:TableGroups/r:TableGroup", ns));
            Assert.Contains("=Sum(Fields!revenue.Value)", doc.SelectSingleNode("//r:Table//r:Footer", ns).InnerXml);
        }

        [Fact]
        public void ReportServerRendersTheTableAsHtmlAndTheChartAsItsImage()
        {
            string html = Generate(ReportParams("1", "StandardReportTemplate", Table));
            Assert.Contains("<h1>Accounts by industry</h1>", html);
            Assert.Contains("<th>Account Name</th><th>Revenue</th>", html);
            var chart = Site.Post("/ReportBuilder/GenerateReport.aspx", new Dictionary<string, string> {
                { "ReportParams", ReportParams("2", "StandardChartTemplate", Chart) }, { "ObjectTypeId", "1" }, { "DownloadFile", "0" } });
            byte[] image = chart.Content.ReadAsByteArrayAsync().Result;
            // GIF89a is the GIF signature. The chart answer is the image bytes, not the HTML page.
            Assert.Equal("GIF89a", System.Text.Encoding.ASCII.GetString(image, 0, 6));
        }

        [Fact]
        public void SavedReportIsListedAndSavedOverByItsId()
        {
            // A unique name keeps the regex below from matching reports left by earlier runs.
            string name = "Saved " + System.Guid.NewGuid().ToString("N");
            Assert.Contains("window.parent.AfterReportSaved()", Generate(ReportParams("1", "StandardReportTemplate", Table), save: "1", name: name));
            string list = Site.GetText("/ReportBuilder/SaveReport.aspx?ObjectTypeId=1");
            // The option's value is the saved report's id, which the second save sends back as
            // ReportID.
            Match saved = Regex.Match(list, "<option value=\"([^\"]+)\">" + name + "</option>");
            Assert.True(saved.Success);
            Assert.Contains("window.parent.AfterReportSaved()", Generate(ReportParams("2", "StandardChartTemplate", Chart), save: "1", name: name, id: saved.Groups[1].Value));
            var data = new XmlDocument();
            data.Load(Path.Combine(Site.Root, "App_Data", "crm.xml"));
            XmlNodeList reports = data.SelectNodes("//report[@name='" + name + "']");
            // A single node under this name shows that saving with the id replaced the table
            // report instead of adding a second one. Its base64 content now holds the chart.
            Assert.Equal(1, reports.Count);
            Assert.Contains("Chart", System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(reports[0].InnerText)));
        }

        [Fact]
        public void ParametersWithoutFetchXmlGiveTheEngineErrorPage()
        {
            string page = Generate(ReportParams("1", "StandardReportTemplate", Table, withFetch: false));
            Assert.Contains("Invalid report parameters", page);
        }

        [Fact]
        public void RdlBuilderRules()
        {
            // Column widths: pixels at 96 a inch; a grouped column takes no column.
            var ns = Rdl(ReportParams("1", "StandardReportTemplate", Table), out var doc);
            // Pixels divide by 96: 192 px gives 2in and 96 px gives 1in. The grouped 150 px column
            // has no width entry.
            XmlNodeList widths = doc.SelectNodes("//r:Table/r:TableColumns/r:TableColumn/r:Width", ns);
            Assert.Equal("2in", widths[0].InnerText);
            Assert.Equal("1in", widths[1].InnerText);
            Assert.Equal("8.25in", doc.SelectSingleNode("//r:PageWidth", ns).InnerText);
            // Lookup and picklist columns show their name column.
            Assert.Contains("Fields!industrycodename.Value", doc.SelectSingleNode("//r:Table/r:TableGroups", ns).InnerXml);

            // Past the page width the report turns landscape.
            string wide = "<grid><row dataSetFields=\"name,revenue\">" + Cell("name", "Account Name", 700) + Cell("revenue", "Revenue", 300) + "</row></grid>";
            ns = Rdl(ReportParams("1", "StandardReportTemplate", wide), out doc);
            Assert.Equal("11in", doc.SelectSingleNode("//r:PageWidth", ns).InnerText);

            // Right to left reverses the columns.
            ns = Rdl(ReportParams("1", "StandardReportTemplate", wide, "rtl"), out doc);
            XmlNodeList headers = doc.SelectNodes("//r:Table/r:Header//r:TableCell//r:Value", ns);
            Assert.Equal("Revenue", headers[0].InnerText);
            Assert.Equal("Account Name", headers[headers.Count - 1].InnerText);

            // A date column takes the chosen format.
            string dated = "<grid><row dataSetFields=\"name,createdon\">" + Cell("name", "Account Name", 192) + Cell("createdon", "Created", 96, format: "4") + "</row></grid>";
            ns = Rdl(ReportParams("1", "StandardReportTemplate", dated), out doc);
            Assert.Contains("<Format>dddd</Format>", doc.SelectSingleNode("//r:Table/r:Details", ns).InnerXml);

            // A grouped column's format is a quoted text, or the expression that the format names.
            string grouped = "<grid><row dataSetFields=\"name,createdon,revenue\">" + Cell("createdon", "Created", 96, grouping: "1", format: "4") +
                Cell("revenue", "Revenue", 96, grouping: "1") + Cell("name", "Account Name", 192) + "</row></grid>";
            ns = Rdl(ReportParams("1", "StandardReportTemplate", grouped), out doc);
            XmlNodeList groups = doc.SelectNodes("//r:TableGroup/r:Grouping/r:GroupExpressions/r:GroupExpression", ns);
            Assert.Equal("=format(Fields!createdon.Value, \"dddd\")", groups[0].InnerText);
            Assert.Equal("=format(Fields!revenue.Value, First(Fields!CurrencyFormat_2_Precision.Value, \"DSNumandCurrency\"))", groups[1].InnerText);
            // The group header value applies the same dddd format to the createdon value.
            Assert.EndsWith(", Fields!createdon.Value), \"dddd\")", doc.SelectSingleNode("//r:TableGroup/r:Header//r:Value", ns).InnerText);

            // An order without its direction and a link-entity without an alias.
            string fetch = "<fetch><entity name=\"account\"><attribute name=\"name\" /><attribute name=\"revenue\" /><order attribute=\"name\" />" +
                "<link-entity name=\"contact\" from=\"contactid\" to=\"primarycontactid\"><attribute name=\"fullname\" /></link-entity></entity></fetch>";
            ns = Rdl(ReportParams("1", "StandardReportTemplate", wide, fetch: fetch), out doc);
            Assert.Contains(" inner join Filteredcontact as contact ", doc.SelectSingleNode("//r:DataSet[@Name='GridData']/r:Query/r:CommandText", ns).InnerText);
        }
    }
}
