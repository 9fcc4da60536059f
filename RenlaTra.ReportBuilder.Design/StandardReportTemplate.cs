/*
 * Takes a report definition as an RDL XML string and adds a styled header with the report title
 * and a footer with date, preparer and page-number textboxes. The caller sets any of the four
 * write-only properties, each storing a TemplateField, and then calls ApplyDesign. An unset field
 * remains null and disables its part. The title alone controls the header, but any one footer
 * field causes all three footer boxes to be built. ApplyDesign parses, edits the DOM, returns the
 * serialized XML and never changes the fields.
 */
using System;
using System.Xml;
using System.Resources;
using System.Globalization;
using RenlaTra.ReportBuilder.Design;
using RenlaTra.ReportBuilder.Library;

namespace RenlaTra.ReportBuilder.Design
{
    /// <summary>
    /// The DesignTemplate attribute supplies the display name "Standard Report", ReportType 1, a
    /// description and an image resource name; the class keeps no state besides the four fields
    /// below.
    /// </summary>
    [DesignTemplate(
        "Standard Report",
        ReportType = 1,
        Description = "Creates a standard Microsoft CRM tabular report.",
        ImageUrl = "res.img1.gif"
    )]
    public class StandardReportTemplate
    {
        /// <summary>
        /// Null means the matching part is off. ApplyDesign only null-checks these fields, and
        /// title is the only one whose Value it reads.
        /// </summary>
        private TemplateField title;
        private TemplateField executionTime;
        private TemplateField pageCount;
        private TemplateField preparedBy;

        /// <summary>
        /// Write-only. After any call to the setter the title field is non-null regardless of the
        /// text, so the header is built; no member here clears it again.
        /// </summary>
        [DesignField("Title", FieldLocation.Header, TitleLgCode = "PropertyTitle", Editable = true, Selected = true)]
        public string Title
        {
            set { title = new TemplateField(value); }
        }

        /// <summary>
        /// For the footer properties only whether the setter ran counts. ApplyDesign never reads
        /// their Value, so the text assigned here never appears in the output.
        /// </summary>
        [DesignField("Execution Time", FieldLocation.Footer, TitleLgCode = "PropertyExecutionTime", Selected = true)]
        public string ExecutionTime
        {
            set { executionTime = new TemplateField(value); }
        }

        [DesignField("Page Count", FieldLocation.Footer, TitleLgCode = "PropertyPageCount", Selected = true)]
        public string PageCount
        {
            set { pageCount = new TemplateField(value); }
        }

        [DesignField("Prepared By", FieldLocation.Footer, TitleLgCode = "PropertyPreparedBy", Selected = true)]
        public string PreparedBy
        {
            set { preparedBy = new TemplateField(value); }
        }

        /// <summary>
        /// Requires an RDL document in the 2003/10 report definition namespace with PageHeader,
        /// PageFooter and, when any footer field is set, PageWidth. A missing element yields null
        /// from SelectSingleNode and a NullReferenceException on the next line. Malformed XML makes
        /// LoadXml throw XmlException.
        /// </summary>
        public string ApplyDesign(string reportDefinition)
        {
            XmlDocument xdoc = new XmlDocument();
            // Without a resolver, LoadXml does not fetch an external DTD or entities named in the
            // input.
            xdoc.XmlResolver = null;
            xdoc.LoadXml(reportDefinition);

            // Namespaces
            XmlNamespaceManager xmlns = new XmlNamespaceManager(xdoc.NameTable);
            // Every created element uses this URI so it joins the definition's default namespace;
            // otherwise it would be written with xmlns="". The "ns" prefix serves only the XPath
            // queries, because XPath 1.0 cannot match a default-namespaced element without a
            // prefix.
            string nsReportDefinition = @"http://schemas.microsoft.com/sqlserver/reporting/2003/10/reportdefinition";
            xmlns.AddNamespace("ns", nsReportDefinition);

            #region Apply Title
            // Style and ReportItems are appended after PageHeader's existing children; nothing
            // already there is replaced or checked.
            if (title != null)
            {
                // Get the PageHeader node
                XmlNode nodePageHeader = xdoc.DocumentElement.SelectSingleNode("//ns:PageHeader", xmlns);
                // The first child of PageHeader is taken as its height and set to 0.5in, matching
                // the title textbox, whatever element actually comes first.
                nodePageHeader.FirstChild.InnerText = "0.5in";

                // Add Background color for PageHeader
                XmlNode nodeStyleAll = nodePageHeader.AppendChild(xdoc.CreateElement("Style", nsReportDefinition));
                nodeStyleAll.AppendChild(xdoc.CreateElement("BackgroundColor", nsReportDefinition)).InnerText = "#deddcf";

                // Add ReportItems
                XmlNode nodeReportItemsAll = nodePageHeader.AppendChild(xdoc.CreateElement("ReportItems", nsReportDefinition));

                // Add Textbox to ReportItemsAll
                XmlNode nodeTextbox = nodeReportItemsAll.AppendChild(xdoc.CreateElement("Textbox", nsReportDefinition));
                // The unqualified Name attribute is added through SetNamedItem, which returns it
                // so the value is assigned in one statement.
                nodeTextbox.Attributes.SetNamedItem(xdoc.CreateAttribute("Name")).Value = "txtReportTitle";
                nodeTextbox.AppendChild(xdoc.CreateElement("Height", nsReportDefinition)).InnerText = "0.5in";
                nodeTextbox.AppendChild(xdoc.CreateElement("CanGrow", nsReportDefinition)).InnerText = "true";
                // InnerText escapes markup characters, so a title containing < or & is stored as
                // plain text.
                nodeTextbox.AppendChild(xdoc.CreateElement("Value", nsReportDefinition)).InnerText = title.Value;

                // Add Style for Title Textbox
                nodeStyleAll = nodeTextbox.AppendChild(xdoc.CreateElement("Style", nsReportDefinition));
                nodeStyleAll.AppendChild(xdoc.CreateElement("FontFamily", nsReportDefinition)).InnerText = "Tahoma";
                nodeStyleAll.AppendChild(xdoc.CreateElement("FontSize", nsReportDefinition)).InnerText = "14pt";
                nodeStyleAll.AppendChild(xdoc.CreateElement("FontWeight", nsReportDefinition)).InnerText = "Bold";
                nodeStyleAll.AppendChild(xdoc.CreateElement("Color", nsReportDefinition)).InnerText = "Black";
                nodeStyleAll.AppendChild(xdoc.CreateElement("PaddingTop", nsReportDefinition)).InnerText = "5pt";
                nodeStyleAll.AppendChild(xdoc.CreateElement("PaddingLeft", nsReportDefinition)).InnerText = "5pt";
            }
            #endregion

            #region Apply Execution Footer
            // Any single footer field builds all three boxes. Boxes whose field is null get an
            // empty Value but keep their slot, so the layout does not shift.
            if (pageCount != null || preparedBy != null || executionTime != null)
            {
                // Get the node of Page Width and than compare its value to 11in to eliminate double implicit casting
                XmlNode nodePageWidth = xdoc.DocumentElement.SelectSingleNode("//ns:PageWidth", xmlns);
                // A string test, not a numeric one. "11in" gives "11" and the Letter width, while
                // "8.5in", "11.0in" or "11 in" give the 2.75in width.
                bool isLetter = (nodePageWidth.InnerText.Replace("in", "") == "11");

                // Get the PageFooter node
                XmlNode nodePageFooter = xdoc.DocumentElement.SelectSingleNode("//ns:PageFooter", xmlns);
                // 9/32in of footer height holds the 7/32in textboxes with 1/16in to spare.
                nodePageFooter.FirstChild.InnerText = "0.28125in"; // Adjust the ReportItem height to gain back the 1/4" used by MS CRM page spacing

                // Add Background color for PageFooter
                XmlNode nodeStyleAll = nodePageFooter.AppendChild(xdoc.CreateElement("Style", nsReportDefinition));
                nodeStyleAll.AppendChild(xdoc.CreateElement("BackgroundColor", nsReportDefinition)).InnerText = "#deddcf";

                // Add ReportItems
                XmlNode nodeReportItemsAll = nodePageFooter.AppendChild(xdoc.CreateElement("ReportItems", nsReportDefinition));

                //Checking of 11 inch is a for Letter and 8.5 inch is for A4
                float itemWidth = isLetter ? 3.3333333F : 2.75F;
                // Add Execution Date/Time Label
                XmlNode nodeTextbox = nodeReportItemsAll.AppendChild(xdoc.CreateElement("Textbox", nsReportDefinition));
                // Boxes are placed at Left 0, itemWidth and 2 × itemWidth. For 2.75in that is 0in,
                // 2.75in and 5.5in, totalling 8.25in; the Letter width totals about 10in.
                nodeTextbox.Attributes.SetNamedItem(xdoc.CreateAttribute("Name")).Value = "txtExecutionDateTimeLabel";
                nodeTextbox.AppendChild(xdoc.CreateElement("Height", nsReportDefinition)).InnerText = "0.21875in";
                nodeTextbox.AppendChild(xdoc.CreateElement("ZIndex", nsReportDefinition)).InnerText = "1";
                nodeTextbox.AppendChild(xdoc.CreateElement("Left", nsReportDefinition)).InnerText = "0in";
                // Formatting with InvariantCulture keeps "2.75in" rather than a culture-specific
                // "2,75in", which RDL would not accept as a size.
                nodeTextbox.AppendChild(xdoc.CreateElement("Width", nsReportDefinition)).InnerText = itemWidth.ToString(CultureInfo.InvariantCulture) + "in";
                if (executionTime != null)
                {
                    // Evaluated when the report renders. It formats Now() with the CRM_FormatDate
                    // and CRM_FormatTime parameters separated by a space, so both parameters must
                    // exist.
                    nodeTextbox.AppendChild(xdoc.CreateElement("Value", nsReportDefinition)).InnerText = "=Format(Now(), Parameters!CRM_FormatDate.Value +\" \"+ Parameters!CRM_FormatTime.Value )";
                }
                else
                {
                    // The Value element is still written but empty, leaving a blank box in place.
                    nodeTextbox.AppendChild(xdoc.CreateElement("Value", nsReportDefinition));
                }
                // Apply standard style
                nodeStyleAll = nodeTextbox.AppendChild(xdoc.CreateElement("Style", nsReportDefinition));
                nodeStyleAll.AppendChild(xdoc.CreateElement("FontFamily", nsReportDefinition)).InnerText = "Tahoma";
                nodeStyleAll.AppendChild(xdoc.CreateElement("FontSize", nsReportDefinition)).InnerText = "8pt";
                nodeStyleAll.AppendChild(xdoc.CreateElement("FontWeight", nsReportDefinition)).InnerText = "700";
                nodeStyleAll.AppendChild(xdoc.CreateElement("Color", nsReportDefinition)).InnerText = "#666666";
                nodeStyleAll.AppendChild(xdoc.CreateElement("PaddingBottom", nsReportDefinition)).InnerText = "2pt";
                nodeStyleAll.AppendChild(xdoc.CreateElement("PaddingTop", nsReportDefinition)).InnerText = "2pt";
                nodeStyleAll.AppendChild(xdoc.CreateElement("PaddingLeft", nsReportDefinition)).InnerText = "5pt";
                nodeStyleAll.AppendChild(xdoc.CreateElement("PaddingRight", nsReportDefinition)).InnerText = "2pt";

                //Add Username Label
                nodeTextbox = nodeReportItemsAll.AppendChild(xdoc.CreateElement("Textbox", nsReportDefinition));
                nodeTextbox.Attributes.SetNamedItem(xdoc.CreateAttribute("Name")).Value = "txtUserIDLabel";
                nodeTextbox.AppendChild(xdoc.CreateElement("Height", nsReportDefinition)).InnerText = "0.21875in";
                nodeTextbox.AppendChild(xdoc.CreateElement("ZIndex", nsReportDefinition)).InnerText = "1";
                nodeTextbox.AppendChild(xdoc.CreateElement("Width", nsReportDefinition)).InnerText = itemWidth.ToString(CultureInfo.InvariantCulture) + "in";
                // The preparer box begins at one itemWidth, directly after the date box.
                nodeTextbox.AppendChild(xdoc.CreateElement("Left", nsReportDefinition)).InnerText = itemWidth.ToString(CultureInfo.InvariantCulture) + "in";
                if (preparedBy != null)
                {
                    // The prefix is looked up in Captions under SimpleTemplate, key PreparedBy,
                    // and inserted into the quoted literal of the expression.
                    string preparedByPrefix = Captions.GetCaption("SimpleTemplate", "PreparedBy", "Prepared by");
                    // For the prefix "Prepared by" the expression is ="Prepared by: " &
                    // Parameters!CRM_FullName.Value, with & joining the strings.
                    nodeTextbox.AppendChild(xdoc.CreateElement("Value", nsReportDefinition)).InnerText = string.Format("=\"{0}: \" & Parameters!CRM_FullName.Value", preparedByPrefix);
                }
                else
                {
                    nodeTextbox.AppendChild(xdoc.CreateElement("Value", nsReportDefinition));
                }
                // Apply standard style
                nodeStyleAll = nodeTextbox.AppendChild(xdoc.CreateElement("Style", nsReportDefinition));
                nodeStyleAll.AppendChild(xdoc.CreateElement("FontFamily", nsReportDefinition)).InnerText = "Tahoma";
                nodeStyleAll.AppendChild(xdoc.CreateElement("FontSize", nsReportDefinition)).InnerText = "8pt";
                nodeStyleAll.AppendChild(xdoc.CreateElement("FontWeight", nsReportDefinition)).InnerText = "700";
                nodeStyleAll.AppendChild(xdoc.CreateElement("Color", nsReportDefinition)).InnerText = "#666666";
                // Only the preparer box is given RTL direction. It uses 2pt padding on all sides,
                // whereas the date box pads 5pt on the left and the page box 5pt on the right.
                nodeStyleAll.AppendChild(xdoc.CreateElement("Direction", nsReportDefinition)).InnerText = "RTL";
                nodeStyleAll.AppendChild(xdoc.CreateElement("PaddingBottom", nsReportDefinition)).InnerText = "2pt";
                nodeStyleAll.AppendChild(xdoc.CreateElement("PaddingTop", nsReportDefinition)).InnerText = "2pt";
                nodeStyleAll.AppendChild(xdoc.CreateElement("PaddingLeft", nsReportDefinition)).InnerText = "2pt";
                nodeStyleAll.AppendChild(xdoc.CreateElement("PaddingRight", nsReportDefinition)).InnerText = "2pt";

                // Add Page Count
                nodeTextbox = nodeReportItemsAll.AppendChild(xdoc.CreateElement("Textbox", nsReportDefinition));
                nodeTextbox.Attributes.SetNamedItem(xdoc.CreateAttribute("Name")).Value = "txtPageCount";
                nodeTextbox.AppendChild(xdoc.CreateElement("Height", nsReportDefinition)).InnerText = "0.21875in";
                nodeTextbox.AppendChild(xdoc.CreateElement("ZIndex", nsReportDefinition)).InnerText = "2";
                nodeTextbox.AppendChild(xdoc.CreateElement("Width", nsReportDefinition)).InnerText = itemWidth.ToString(CultureInfo.InvariantCulture) + "in";
                // Starts at twice itemWidth, e.g. 5.5in for the 2.75in width.
                nodeTextbox.AppendChild(xdoc.CreateElement("Left", nsReportDefinition)).InnerText = (itemWidth * 2).ToString(CultureInfo.InvariantCulture) + "in";
                if (pageCount != null)
                {
                    string page = Captions.GetCaption("SimpleTemplate", "Page", "Page");
                    string of = Captions.GetCaption("SimpleTemplate", "of", "of");
                    // Both words come from SimpleTemplate captions. With "Page" and "of", page 3
                    // of 1250 shows as Page 3 of 1,250, because #,##0 groups thousands and omits
                    // decimals.
                    nodeTextbox.AppendChild(xdoc.CreateElement("Value", nsReportDefinition)).InnerText = string.Format("=\"{0} \" & Format(Globals!PageNumber, \"#,##0\") & \" {1} \" & Format(Globals!TotalPages, \"#,##0\")", page, of);
                }
                else
                {
                    nodeTextbox.AppendChild(xdoc.CreateElement("Value", nsReportDefinition));
                }
                // Apply standard style
                nodeStyleAll = nodeTextbox.AppendChild(xdoc.CreateElement("Style", nsReportDefinition));
                nodeStyleAll.AppendChild(xdoc.CreateElement("FontFamily", nsReportDefinition)).InnerText = "Tahoma";
                nodeStyleAll.AppendChild(xdoc.CreateElement("FontSize", nsReportDefinition)).InnerText = "8pt";
                nodeStyleAll.AppendChild(xdoc.CreateElement("FontWeight", nsReportDefinition)).InnerText = "Bold";
                // Right alignment pushes the page text to the right edge of the last box, which
                // ends at 3 × itemWidth.
                nodeStyleAll.AppendChild(xdoc.CreateElement("TextAlign", nsReportDefinition)).InnerText = "Right";
                nodeStyleAll.AppendChild(xdoc.CreateElement("Color", nsReportDefinition)).InnerText = "#666666";
                nodeStyleAll.AppendChild(xdoc.CreateElement("PaddingBottom", nsReportDefinition)).InnerText = "2pt";
                nodeStyleAll.AppendChild(xdoc.CreateElement("PaddingTop", nsReportDefinition)).InnerText = "2pt";
                nodeStyleAll.AppendChild(xdoc.CreateElement("PaddingLeft", nsReportDefinition)).InnerText = "2pt";
                nodeStyleAll.AppendChild(xdoc.CreateElement("PaddingRight", nsReportDefinition)).InnerText = "5pt";
            }
            #endregion

            // The whole edited document is returned as unindented XML. Whitespace-only text from
            // the input is dropped because PreserveWhitespace stays false.
            return xdoc.OuterXml;
        }
    }
}
