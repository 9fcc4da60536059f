/*
 * Turns a CRM fetch query and a column or chart layout into a Reporting Services report definition
 * (RDL) returned as one XML string. GetReportDefinition is the entry point: it rewrites the fetch
 * XML, has the CRM reports service translate it into SQL, adds joins and grouping order, and has
 * GetLayoutColumns describe the columns before it writes the document. The report body comes from
 * BuildTableReport or BuildChartReport, chosen by ReportType. Both read instance state filled
 * earlier in the same call (reportCols, sortField, dataSetFields, layoutLandscape), so the public
 * properties must be set first and the helpers only work inside that call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RenlaTra.ReportBuilder.Library;
using System.Xml;
using System.IO;
using RenlaTra.AddOns.Common.CRMMetaServiceLink;
using RenlaTra.ReportBuilder.CrmProxy;

namespace RenlaTra.ReportBuilder.Engine
{
    /// <summary>
    /// Builds one report definition from the properties set on it; the unexposed fields below carry
    /// intermediate results between the steps of GetReportDefinition.
    /// </summary>
    class RDLBuilder
    {
        /// <summary>
        /// Copied as text into the fenmetec element of the report's Custom section.
        /// </summary>
        public string ReportParams
        {
            get { return reportParams; }
            set { reportParams = value; }
        }

        /// <summary>
        /// 1 makes GetReportDefinition write a table body and 2 a chart body; any other value
        /// writes no Body element at all. A value of 2 also makes GetLayoutColumns return no
        /// columns.
        /// </summary>
        public int ReportType
        {
            get { return reportType; }
            set { reportType = value; }
        }

        /// <summary>
        /// Must hold fetch XML before GetReportDefinition runs; that call parses it and replaces it
        /// with a rewritten copy that has no order elements and aliased link-entities.
        /// </summary>
        public string FetchXml
        {
            get { return fetchXml; }
            set { fetchXml = value; }
        }

        public string SortExpression
        {
            get { return sortExpression; }
            set { sortExpression = value; }
        }

        /// <summary>
        /// Layout XML used only when DataLayout is null or empty; the first child of its root holds
        /// one child element per report column.
        /// </summary>
        public string GridLayout
        {
            get { return gridLayout; }
            set { gridLayout = value; }
        }

        /// <summary>
        /// Wrapper XML whose first child's inner XML is parsed as the layout; it takes precedence
        /// over GridLayout, and BuildChartReport parses it unconditionally, so chart reports need
        /// it.
        /// </summary>
        public string DataLayout
        {
            get { return dataLayout; }
            set { dataLayout = value; }
        }

        /// <summary>
        /// When true, columns are reversed, text is right aligned and marked RTL, and group
        /// indentation moves to the right padding.
        /// </summary>
        public bool RightToLeft
        {
            get { return rightToLeft; }
            set { rightToLeft = value; }
        }

        /// <summary>
        /// Overwritten during GetReportDefinition with the validated name of the fetch's main
        /// entity, which later goes into SQL and parameter names.
        /// </summary>
        public string EntityName
        {
            get { return entityName; }
            set { entityName = value; }
        }

        /// <summary>
        /// Field names from the layout's dataSetFields attribute, without duplicates. When
        /// non-empty they define the GridData fields instead of the report columns.
        /// </summary>
        List<string> dataSetFields = new List<string>();
        List<string> lstParams = new List<string>();
        /// <summary>
        /// Starts as the first order attribute found in the fetch; GetLayoutColumns may rename it
        /// to the matching column's FieldName, and the result becomes the CRM_SortField default.
        /// </summary>
        string sortField = string.Empty;
        /// <summary>
        /// Sum in inches of every explicit column width, added up in GetLayoutColumns and compared
        /// there with the 8.25in page width.
        /// </summary>
        float layoutWidth = 0;
        /// <summary>
        /// Set by GetLayoutColumns from layoutWidth; chooses the 11in wide page and the 10in table
        /// in GetReportDefinition and BuildTableReport.
        /// </summary>
        bool layoutLandscape = false;

        private string reportParams = null;
        private int reportType = 0;
        private string fetchXml = null;
        private string sortExpression = null;
        private string gridLayout = null;
        private string dataLayout = null;
        private bool rightToLeft = false;
        private string entityName = null;

        /// <summary>
        /// Filled by GetLayoutColumns inside GetReportDefinition; BuildTableReport and the field
        /// list read it, so it is null until that step has run.
        /// </summary>
        private List<ReportColumn> reportCols = null;

        /// <summary>
        /// Order of steps matters: fetch rewrite, SQL translation, join insertion, column layout
        /// (which renames sortField and sets layoutLandscape), then XML writing that reads all of
        /// those results. The returned string is the complete RDL document.
        /// </summary>
        public string GetReportDefinition()
        {
            // The metadata service supplies attribute types to GetLayoutColumns and the reports
            // service translates the fetch into SQL.
            CRMHelper.InitCrmService();
            MetadataService crmMetaService = CRMHelper.InitCrmMetaService();
            Reports crmReportsService = CRMHelper.InitCrmReportsService();

            XmlDocument xmlFetchDoc = new XmlDocument();
            xmlFetchDoc.LoadXml(fetchXml);
            // Stays Ascending unless the first order element carries descending="true";
            // GetAttribute returns an empty string when the attribute is missing, which also
            // leaves it Ascending.
            string sortDirection = "Ascending";
            // ".//order" matches order elements at any depth, including those inside link-entity
            // elements. Every match is removed so the translated SQL carries no ordering; sorting
            // is instead done in the report through the CRM_SortField and CRM_SortDirection
            // parameters.
            XmlNodeList xmlFetchNodes = xmlFetchDoc.DocumentElement.SelectNodes(".//order");
            foreach (XmlNode xmlOrderNode in xmlFetchNodes)
            {
                if (xmlOrderNode.Name.Equals("order"))
                {
                    if (sortField.Length == 0)
                    {
                        // Only runs while sortField is empty, so the first order element found
                        // supplies the sort field and direction and later ones are just removed.
                        sortField = xmlOrderNode.Attributes.GetNamedItem("attribute").Value;
                        if (((XmlElement)xmlOrderNode).GetAttribute("descending").Equals("true"))
                        {
                            sortDirection = "Descending";
                        }
                    }
                    xmlOrderNode.ParentNode.RemoveChild(xmlOrderNode);
                }
            }
            // Each link-entity gets an alias equal to its entity name, replacing any alias it had,
            // so the joined table is referred to by its entity name.
            xmlFetchNodes = xmlFetchDoc.DocumentElement.SelectNodes(".//link-entity");
            foreach (XmlNode xmlLinkEntityNode in xmlFetchNodes)
            {
                ((XmlElement)xmlLinkEntityNode).SetAttribute("alias", xmlLinkEntityNode.Attributes.GetNamedItem("name").Value);
            }
            // From here fetchXml holds the rewritten query, which goes into paramDef and so into
            // the report's MSCRM custom element.
            fetchXml = xmlFetchDoc.OuterXml;

            // The first child of the fetch root is taken as the main entity element. CheckSqlName
            // throws ArgumentException for an empty name or any character other than letters,
            // digits and underscore. Example: "account" gives the parameter name
            // "CRM_Filteredaccount".
            entityName = CheckSqlName(xmlFetchDoc.DocumentElement.FirstChild.Attributes.GetNamedItem("name").Value);
            string entityNameFiltered = string.Format("CRM_Filtered{0}", entityName);
            // The fetch XML is inserted as markup, not as escaped text, so the reports service
            // receives a ReportEntity element containing the fetch element itself.
            string paramDef = string.Format("<ReportFilter><ReportEntity paramname='{0}' displayname='{0}'>{1}</ReportEntity></ReportFilter>", entityNameFiltered, fetchXml);
            // The service answers with XML; the inner text of the first child of its root is taken
            // as the SQL text used from here on.
            string fetchClause = crmReportsService.BuildReportQueries(paramDef, false);
            XmlDocument xmlParam = new XmlDocument();
            xmlParam.LoadXml(fetchClause);
            fetchClause = xmlParam.DocumentElement.FirstChild.InnerText;

            // Entities already joined before the SQL where clause, so that each gets at most one
            // join.
            List<string> joinedEntity = new List<string>();
            xmlFetchNodes = xmlFetchDoc.DocumentElement.SelectNodes(".//attribute");
            // Case-sensitive search for " where " with surrounding spaces; -1 when absent. It
            // stays usable through the loop because each new join is inserted at this position,
            // leaving all text before it unchanged.
            int whereIndex = fetchClause.IndexOf(" where ");
            foreach (XmlNode xmlAttrNode in xmlFetchNodes)
            {
                // Only attributes directly inside a link-entity need a join; attributes of the
                // main entity are already selected.
                if (xmlAttrNode.ParentNode.Name.Equals("link-entity"))
                {
                    string joinedEntityName = CheckSqlName(xmlAttrNode.ParentNode.Attributes.GetNamedItem("name").Value.ToLower());
                    string innerJoinSql = string.Format(" inner join Filtered{0} ", joinedEntityName);
                    // A matching join counts only when it sits before the where clause, so a join
                    // that appears only inside a filter subquery still gets a new top-level join.
                    // A match at position 0 is not counted.
                    int posJoin = fetchClause.IndexOf(innerJoinSql, StringComparison.InvariantCultureIgnoreCase);
                    if (posJoin > 0)
                    {
                        if (whereIndex > 0)
                        {
                            if (posJoin < whereIndex)
                            {
                                joinedEntity.Add(joinedEntityName);
                            }
                        }
                        else
                        {
                            joinedEntity.Add(joinedEntityName);
                        }
                    }
                    // Adds one join per entity even when several attributes come from it. Example:
                    // main entity account, link-entity contact with to="accountid" and
                    // from="parentcustomerid" gives " inner join Filteredcontact as
                    // contactaccountaccountid on (account.accountid =
                    // contactaccountaccountid.parentcustomerid) ".
                    if (!joinedEntity.Contains(joinedEntityName))
                    {
                        string joinClause = " inner join Filtered{0} as {0}{1}{2} on ({1}.{2} = {0}{1}{2}.{3}) ";
                        joinClause = string.Format(joinClause, joinedEntityName, entityName, CheckSqlName(xmlAttrNode.ParentNode.Attributes.GetNamedItem("to").Value),
                            CheckSqlName(xmlAttrNode.ParentNode.Attributes.GetNamedItem("from").Value));
                        // Inserted just before " where " so the join precedes the filter; with no
                        // where clause it is appended to the end.
                        if (whereIndex > 0)
                        {
                            fetchClause = fetchClause.Insert(whereIndex, joinClause);
                        }
                        else
                        {
                            fetchClause += joinClause;
                        }
                        joinedEntity.Add(joinedEntityName);
                    }
                }
            }

            // Attribute metadata lets GetLayoutColumns find a column's type when the layout gives
            // none. That call must come after sortField was set above, because it may rename it.
            EntityMetadata crmEntityMetaData = crmMetaService.RetrieveEntityMetadata(entityName, EntityFlags.IncludeAttributes);
            AttributeMetadata[] crmEntityAttrsMeta = crmEntityMetaData.Attributes;
            reportCols = GetLayoutColumns(crmEntityAttrsMeta);

            // Grouping columns, in list order and without duplicates, become the SQL ORDER BY so
            // rows arrive sorted by the group keys; FieldName is used, so a lookup column
            // "ownerid" sorts by "owneridname".
            List<string> listSortFields = new List<string>();
            foreach (ReportColumn rc in reportCols)
            {
                if (rc.Grouping && !listSortFields.Contains(rc.FieldName))
                {
                    listSortFields.Add(rc.FieldName);
                }
            }
            string sqlOrderBy = string.Empty;
            if (listSortFields.Count > 0)
            {
                sqlOrderBy = " order by ";

                foreach (string listSortField in listSortFields)
                {
                    // Each name is bracket-quoted with "]" doubled. Example: grouping columns
                    // owneridname and statuscodename give " order by
                    // [owneridname],[statuscodename]," before the trailing comma is removed below.
                    sqlOrderBy += "[" + listSortField.Replace("]", "]]") + "]" + ",";
                }
                sqlOrderBy = sqlOrderBy.Remove(sqlOrderBy.Length - 1);
            }

            string sqlClause = string.Empty;
            // The key column is the entity name plus "id", except for the listed activity
            // entities, which use "activityid". Example: "account" gives "accountid",
            // "appointment" gives "activityid".
            string entityIdName = entityName;
            switch (entityName.ToLower())
            {
                case "activitypointer":
                case "campaignactivity":
                case "campaignresponse":
                case "serviceappointment":
                case "appointment":
                    entityIdName = "activity";
                    break;
            }
            entityIdName += "id";
            // Searched again because the inserted joins moved the where clause.
            whereIndex = fetchClause.IndexOf(" where ");
            if (whereIndex > 0)
            {
                // The select part keeps the joins but drops the translated filter. The result is
                // an RDL expression such as ="select ... where account.accountid in (select
                // accountid from (" & Parameters!CRM_Filteredaccount.Value & ") as t) order by
                // ...", so at run time the filtered entity parameter, whose default is the full
                // SQL, decides which rows are included.
                string selectClause = fetchClause.Substring(0, whereIndex);
                sqlClause = string.Format("=\"{0} where {1}.{2} in (select {2} from (\" & Parameters!{3}.Value & \") as t) {4}\"", selectClause, entityName, entityIdName, entityNameFiltered, sqlOrderBy);
            }
            else
            {
                // Without a where clause the whole SQL is used as the select part; the parameter
                // subquery still supplies the filter.
                sqlClause = string.Format("=\"{0} where {1}.{2} in (select {2} from (\" & Parameters!{3}.Value & \") as t) {4}\"", fetchClause, entityName, entityIdName, entityNameFiltered, sqlOrderBy);
            }
            // Trace output covers the rewritten fetch, the dataset expression and the plain SQL,
            // which together show every transformation above.
            if (Logger.IsTraceEnabled())
            {
                Logger.Log2File(xmlFetchDoc.OuterXml, "GetReportDefinition - xmlFetchDoc", System.Diagnostics.EventLogEntryType.Information);
                Logger.Log2File(sqlClause, "GetReportDefinition - sqlClause", System.Diagnostics.EventLogEntryType.Information);
                Logger.Log2File(fetchClause, "GetReportDefinition - sqlText", System.Diagnostics.EventLogEntryType.Information);
            }
            // The writer fills a StringBuilder that becomes the return value after Flush and Close
            // at the end.
            StringBuilder xmlSB = new StringBuilder();
            XmlTextWriter xtw = new XmlTextWriter(new StringWriter(xmlSB));
            xtw.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
            // Root element uses the 2003/10 report definition namespace plus the report designer
            // namespace for the rd: prefixed elements.
            xtw.WriteStartElement("Report");
            xtw.WriteAttributeString("xmlns", null, "http://schemas.microsoft.com/sqlserver/reporting/2003/10/reportdefinition");
            xtw.WriteAttributeString("xmlns:rd", null, "http://schemas.microsoft.com/SQLServer/reporting/reportdesigner");
            xtw.WriteElementString("rd:DrawGrid", XmlConvert.ToString(true));
            xtw.WriteElementString("rd:SnapToGrid", XmlConvert.ToString(true));

            // Half-inch margins on all sides; the page size choice depends on layoutLandscape,
            // which GetLayoutColumns set earlier in this call. Portrait writes no PageHeight, so
            // the report's default height applies.
            xtw.WriteElementString("RightMargin", "0.5in");
            xtw.WriteElementString("TopMargin", "0.5in");
            xtw.WriteElementString("BottomMargin", "0.5in");
            xtw.WriteElementString("LeftMargin", "0.5in");
            if (layoutLandscape)
            {
                xtw.WriteElementString("Width", "10in");
                xtw.WriteElementString("PageWidth", "11in");
                xtw.WriteElementString("PageHeight", "8.25in");
            }
            else
            {
                xtw.WriteElementString("Width", "7.5in");
                xtw.WriteElementString("PageWidth", "8.25in");
            }
            // Define the datasource
            xtw.WriteStartElement("DataSources");
            // One data source named "CRM" with the registry connection string and integrated
            // security; all three datasets below query it.
            xtw.WriteStartElement("DataSource");
            xtw.WriteAttributeString("Name", "CRM");
            xtw.WriteStartElement("ConnectionProperties");
            xtw.WriteElementString("DataProvider", "SQL");
            xtw.WriteElementString("ConnectString", CrmRegistry.ConnectionString);
            xtw.WriteElementString("IntegratedSecurity", XmlConvert.ToString(true));
            xtw.WriteEndElement();
            xtw.WriteEndElement();
            xtw.WriteEndElement();

            // The Dataset nodes
            xtw.WriteStartElement("DataSets");
            // UserInfo returns the full name of the system user whose domain name equals
            // SUSER_SNAME(), the login running the query; it feeds CRM_FullName.
            xtw.WriteStartElement("DataSet");
            xtw.WriteAttributeString("Name", "UserInfo");
            xtw.WriteStartElement("Query");
            xtw.WriteElementString("DataSourceName", "CRM");
            xtw.WriteElementString("CommandType", "Text");
            xtw.WriteElementString("CommandText", "select fullname from FilteredSystemUser where domainname = SUSER_SNAME()");
            xtw.WriteEndElement();
            xtw.WriteStartElement("Fields");
            xtw.WriteStartElement("Field");
            xtw.WriteAttributeString("Name", "fullname");
            xtw.WriteElementString("DataField", "fullname");
            xtw.WriteEndElement();
            xtw.WriteEndElement();
            xtw.WriteEndElement();

            // DSNumandCurrency reads the user's format strings; CRM_Locale, CRM_FormatDate and
            // CRM_FormatTime take defaults from it, and column Format expressions from
            // GetLayoutColumns read it through First(..., "DSNumandCurrency").
            xtw.WriteStartElement("DataSet");
            xtw.WriteAttributeString("Name", "DSNumandCurrency");
            xtw.WriteStartElement("Query");
            xtw.WriteElementString("DataSourceName", "CRM");
            xtw.WriteElementString("CommandType", "Text");
            xtw.WriteElementString("CommandText", "select * from dbo.fn_GetFormatStrings()");
            xtw.WriteEndElement();
            xtw.WriteStartElement("Fields");
            // The field names must match the columns the SQL function returns, since each is
            // mapped by the same name.
            string[] crmDataFields = { "DateFormat", "TimeFormat", "NumberLanguageCode", 
                "NumberFormat_0_Precision", "NumberFormat_1_Precision", "NumberFormat_2_Precision", "NumberFormat_3_Precision", "NumberFormat_4_Precision", "NumberFormat_5_Precision"
                , "CurrencyFormat_0_Precision", "CurrencyFormat_1_Precision", "CurrencyFormat_2_Precision", "CurrencyFormat_3_Precision", "CurrencyFormat_4_Precision", "CurrencyFormat_5_Precision"};
            foreach (string fieldName in crmDataFields)
            {
                xtw.WriteStartElement("Field");
                xtw.WriteAttributeString("Name", fieldName);
                xtw.WriteElementString("DataField", fieldName);
                xtw.WriteEndElement();
            }
            xtw.WriteEndElement();
            xtw.WriteEndElement();

            // GridData is the main dataset; its CommandText is the expression built above, so the
            // query text itself is evaluated when the report runs.
            xtw.WriteStartElement("DataSet");
            xtw.WriteAttributeString("Name", "GridData");
            xtw.WriteStartElement("Query");
            xtw.WriteElementString("DataSourceName", "CRM");
            xtw.WriteElementString("CommandType", "Text");
            xtw.WriteElementString("CommandText", sqlClause);
            xtw.WriteEndElement();
            xtw.WriteStartElement("Fields");
            // Define the fields in the query
            if (dataSetFields.Count > 0)
            {
                foreach (string dataSetField in dataSetFields)
                {
                    xtw.WriteStartElement("Field");
                    xtw.WriteAttributeString("Name", dataSetField.Replace(".", "_"));
                    xtw.WriteElementString("DataField", dataSetField);
                    xtw.WriteEndElement();
                }
            }
            else
            {
                // Otherwise each report column's FieldName is both the field name and the source
                // column. For charts reportCols is empty, so chart fields come only from
                // dataSetFields.
                foreach (ReportColumn rc in reportCols)
                {
                    xtw.WriteStartElement("Field");
                    xtw.WriteAttributeString("Name", rc.FieldName);
                    xtw.WriteElementString("DataField", rc.FieldName);
                    xtw.WriteEndElement();
                }
            }
            xtw.WriteEndElement();
            xtw.WriteEndElement();
            xtw.WriteEndElement();

            // Zero-height page header and footer surround the body.
            xtw.WriteStartElement("PageHeader");
            xtw.WriteElementString("Height", "0in");
            xtw.WriteElementString("PrintOnFirstPage", XmlConvert.ToString(true));
            xtw.WriteElementString("PrintOnLastPage", XmlConvert.ToString(true));
            xtw.WriteEndElement();

            // The body builders append into the writer at this point, between page header and page
            // footer.
            switch (reportType)
            {
                case 1:
                    BuildTableReport(xtw);
                    break;
                case 2:
                    BuildChartReport(xtw);
                    break;
            }

            xtw.WriteStartElement("PageFooter");
            xtw.WriteElementString("Height", "0in");
            xtw.WriteElementString("PrintOnFirstPage", XmlConvert.ToString(true));
            xtw.WriteElementString("PrintOnLastPage", XmlConvert.ToString(true));
            xtw.WriteEndElement();

            // MSCRM holds paramDef and fenmetec holds ReportParams; WriteString escapes both, so
            // the fetch markup inside paramDef is stored as text rather than as child elements.
            xtw.WriteStartElement("Custom");
            xtw.WriteStartElement("MSCRM");
            xtw.WriteAttributeString("xmlns", "mscrm");
            xtw.WriteString(paramDef);
            xtw.WriteEndElement();
            xtw.WriteStartElement("fenmetec");
            xtw.WriteString(reportParams);
            xtw.WriteEndElement();
            xtw.WriteEndElement();

            // Embedded report code: GetArrow returns one of two literal characters when SortField
            // equals SortColumn, chosen by whether SortDirection is "Ascending", and an empty
            // string otherwise.
            xtw.WriteStartElement("Code");
            xtw.WriteString("Function GetArrow(SortField As String, SortColumn As String, SortDirection As String)As String \n" +
                "If SortField = SortColumn  then \n" +
                "If SortDirection = \"Ascending\" then \n" +
                "   Return \"D\" \n" +
                "Else \n" +
                "   Return \"Ñ\" \n" +
                "End If \n" +
                "Else \n" +
                "Return \"\" \n" +
                "End If \n" +
                "End Function");
            xtw.WriteEndElement();

            // Define the parameters
            xtw.WriteStartElement("ReportParameters");
            // Start CRM_FilterText parameter
            xtw.WriteStartElement("ReportParameter");
            // CRM_FilterText is nullable, may be blank and has no default.
            xtw.WriteAttributeString("Name", "CRM_FilterText");
            xtw.WriteElementString("DataType", "String");
            xtw.WriteElementString("Nullable", XmlConvert.ToString(true));
            xtw.WriteElementString("AllowBlank", XmlConvert.ToString(true));
            xtw.WriteElementString("Prompt", "CRM_FilterText");
            xtw.WriteEndElement();

            // Start filtered entity parameter
            xtw.WriteStartElement("ReportParameter");
            // Named after the filtered entity, e.g. CRM_Filteredaccount; its default is the full
            // translated SQL including the filter, which the GridData expression embeds as the
            // subquery that selects row ids.
            xtw.WriteAttributeString("Name", entityNameFiltered);
            xtw.WriteElementString("DataType", "String");
            xtw.WriteElementString("Nullable", XmlConvert.ToString(true));
            xtw.WriteElementString("AllowBlank", XmlConvert.ToString(true));
            xtw.WriteElementString("Prompt", "");
            xtw.WriteStartElement("DefaultValue");
            xtw.WriteStartElement("Values");
            xtw.WriteElementString("Value", fetchClause);
            xtw.WriteEndElement();
            xtw.WriteEndElement();
            xtw.WriteEndElement();

            // Start CRM_Locale parameter
            xtw.WriteStartElement("ReportParameter");
            // No Nullable element here; the default comes from NumberLanguageCode, and the
            // report's Language element at the end reads this parameter.
            xtw.WriteAttributeString("Name", "CRM_Locale");
            xtw.WriteElementString("DataType", "String");
            xtw.WriteElementString("AllowBlank", XmlConvert.ToString(true));
            xtw.WriteElementString("Prompt", "");
            xtw.WriteStartElement("DefaultValue");
            xtw.WriteStartElement("DataSetReference");
            xtw.WriteElementString("DataSetName", "DSNumandCurrency");
            xtw.WriteElementString("ValueField", "NumberLanguageCode");
            xtw.WriteEndElement();
            xtw.WriteEndElement();
            xtw.WriteEndElement();

            // Start CRM_FullName parameter
            xtw.WriteStartElement("ReportParameter");
            // Defaults to the full name returned by the UserInfo dataset.
            xtw.WriteAttributeString("Name", "CRM_FullName");
            xtw.WriteElementString("DataType", "String");
            xtw.WriteElementString("AllowBlank", XmlConvert.ToString(true));
            xtw.WriteElementString("Nullable", XmlConvert.ToString(true));
            xtw.WriteElementString("Prompt", "");
            xtw.WriteStartElement("DefaultValue");
            xtw.WriteStartElement("DataSetReference");
            xtw.WriteElementString("DataSetName", "UserInfo");
            xtw.WriteElementString("ValueField", "fullname");
            xtw.WriteEndElement();
            xtw.WriteEndElement();
            xtw.WriteEndElement();

            // Start CRM_FormatDate parameter
            xtw.WriteStartElement("ReportParameter");
            // Defaults to the DateFormat column of DSNumandCurrency.
            xtw.WriteAttributeString("Name", "CRM_FormatDate");
            xtw.WriteElementString("DataType", "String");
            xtw.WriteElementString("AllowBlank", XmlConvert.ToString(true));
            xtw.WriteElementString("Nullable", XmlConvert.ToString(true));
            xtw.WriteElementString("Prompt", "");
            xtw.WriteStartElement("DefaultValue");
            xtw.WriteStartElement("DataSetReference");
            xtw.WriteElementString("DataSetName", "DSNumandCurrency");
            xtw.WriteElementString("ValueField", "DateFormat");
            xtw.WriteEndElement();
            xtw.WriteEndElement();
            xtw.WriteEndElement();

            // Start CRM_FormatTime parameter
            xtw.WriteStartElement("ReportParameter");
            // Defaults to the TimeFormat column of DSNumandCurrency.
            xtw.WriteAttributeString("Name", "CRM_FormatTime");
            xtw.WriteElementString("DataType", "String");
            xtw.WriteElementString("AllowBlank", XmlConvert.ToString(true));
            xtw.WriteElementString("Nullable", XmlConvert.ToString(true));
            xtw.WriteElementString("Prompt", "");
            xtw.WriteStartElement("DefaultValue");
            xtw.WriteStartElement("DataSetReference");
            xtw.WriteElementString("DataSetName", "DSNumandCurrency");
            xtw.WriteElementString("ValueField", "TimeFormat");
            xtw.WriteEndElement();
            xtw.WriteEndElement();
            xtw.WriteEndElement();

            // Start CRM_NullValue parameter
            xtw.WriteStartElement("ReportParameter");
            // The "(Not Set)" default is what group headers, chart labels and chart values show in
            // place of null field values.
            xtw.WriteAttributeString("Name", "CRM_NullValue");
            xtw.WriteElementString("DataType", "String");
            xtw.WriteElementString("AllowBlank", XmlConvert.ToString(true));
            xtw.WriteElementString("Nullable", XmlConvert.ToString(true));
            xtw.WriteElementString("Prompt", "");
            xtw.WriteStartElement("DefaultValue");
            xtw.WriteStartElement("Values");
            xtw.WriteElementString("Value", "(Not Set)");
            xtw.WriteEndElement();
            xtw.WriteEndElement();
            xtw.WriteEndElement();

            // Start CRM_SortField parameter
            xtw.WriteStartElement("ReportParameter");
            // Default is sortField after GetLayoutColumns may have renamed it, so it names a
            // GridData field; the table's Details sorting reads it through Fields(...).
            xtw.WriteAttributeString("Name", "CRM_SortField");
            xtw.WriteElementString("DataType", "String");
            xtw.WriteElementString("Nullable", XmlConvert.ToString(true));
            xtw.WriteElementString("AllowBlank", XmlConvert.ToString(true));
            xtw.WriteStartElement("DefaultValue");
            xtw.WriteStartElement("Values");
            xtw.WriteElementString("Value", sortField);
            xtw.WriteEndElement();
            xtw.WriteEndElement();
            xtw.WriteEndElement();

            // Start CRM_SortDirection parameter
            xtw.WriteStartElement("ReportParameter");
            // "Ascending" or "Descending" from the fetch's first order element; the table's two
            // SortBy entries test exactly these two strings.
            xtw.WriteAttributeString("Name", "CRM_SortDirection");
            xtw.WriteElementString("DataType", "String");
            xtw.WriteElementString("Nullable", XmlConvert.ToString(true));
            xtw.WriteElementString("AllowBlank", XmlConvert.ToString(true));
            xtw.WriteStartElement("DefaultValue");
            xtw.WriteStartElement("Values");
            xtw.WriteElementString("Value", sortDirection);
            xtw.WriteEndElement();
            xtw.WriteEndElement();
            xtw.WriteEndElement();

            // Start CRM_Url parameter
            xtw.WriteStartElement("ReportParameter");
            // CRM_URL has neither prompt nor default value.
            xtw.WriteAttributeString("Name", "CRM_URL");
            xtw.WriteElementString("DataType", "String");
            xtw.WriteElementString("Nullable", XmlConvert.ToString(true));
            xtw.WriteElementString("AllowBlank", XmlConvert.ToString(true));
            xtw.WriteEndElement();

            xtw.WriteEndElement();

            // Report language follows the locale code from CRM_Locale.
            xtw.WriteElementString("Language", "=Parameters!CRM_Locale.Value");
            xtw.WriteEndElement();

            // Flushing and closing push all buffered output into the StringBuilder before it is
            // read.
            xtw.Flush();
            xtw.Close();

            return xmlSB.ToString();
        }

        /// <summary>
        /// Writes the Body with one Table bound to GridData. Non-grouping columns become table
        /// columns and header, detail and footer cells; each grouping column becomes a nested
        /// TableGroup in list order, so the first grouping column is outermost. A footer row is
        /// written only if a visible column has a summary.
        /// </summary>
        private void BuildTableReport(XmlTextWriter tw)
        {
            // Start body ***************************************************************************
            tw.WriteStartElement("Body");
            tw.WriteElementString("Height", "1.123in");
            tw.WriteStartElement("ReportItems");

            // Start Table1
            tw.WriteStartElement("Table");
            tw.WriteAttributeString("Name", "MainDataTable");
            tw.WriteElementString("DataSetName", "GridData");
            tw.WriteElementString("Top", "0in");
            tw.WriteElementString("Left", "0in");
            tw.WriteElementString("Height", "0in");
            tw.WriteStartElement("Style");
            tw.WriteElementString("FontFamily", "Tahoma");
            tw.WriteElementString("FontSize", "8pt");
            // RTL direction is set on the whole table; per-cell alignment comes from each column's
            // style XML.
            if (rightToLeft)
            {
                tw.WriteElementString("Direction", "RTL");
            }
            tw.WriteStartElement("BorderColor");
            tw.WriteElementString("Default", "#adadad");
            tw.WriteEndElement();
            tw.WriteStartElement("BorderStyle");
            tw.WriteElementString("Default", "Solid");
            tw.WriteEndElement();
            tw.WriteEndElement();

            // Table1 Columns
            tw.WriteStartElement("TableColumns");
            // Determine if we need sums in footer
            bool showFooter = false;
            int totalVisibleCols = 0;
            int groupingVisibleCols = 0;
            float totalWidth = 0;
            // Counts visible and grouping columns and writes one TableColumn per visible column;
            // grouping columns get no column of their own because their values appear in group
            // header rows.
            foreach (ReportColumn reportCol in reportCols)
            {
                if (!reportCol.Grouping)
                {
                    // Any visible column with a non-empty Summary turns on both the group footers
                    // and the table footer.
                    if (reportCol.Summary != null && reportCol.Summary.Length > 0)
                    {
                        showFooter = true;
                    }
                    totalVisibleCols++;
                    tw.WriteStartElement("TableColumn");
                    // Width in inches as computed by GetLayoutColumns, after page fitting.
                    tw.WriteElementString("Width", reportCol.Width.ToString() + "in");
                    tw.WriteEndElement();
                }
                else
                {
                    groupingVisibleCols++;
                }
                totalWidth += reportCol.Width;
            }
            tw.WriteEndElement();
            // End Columns

            if (layoutLandscape)
            {
                tw.WriteElementString("Width", "10in");
            }
            else
            {
                tw.WriteElementString("Width", "8.25in");
            }

            // Table1 Header
            tw.WriteStartElement("Header");
            // The column header row repeats on every page.
            tw.WriteElementString("RepeatOnNewPage", XmlConvert.ToString(true));
            tw.WriteStartElement("TableRows");
            tw.WriteStartElement("TableRow");
            tw.WriteElementString("Height", "0.28in");
            tw.WriteStartElement("TableCells");
            // Write header cells
            int curcell = 0;
            foreach (ReportColumn reportCol in reportCols)
            {
                if (!reportCol.Grouping)
                {
                    tw.WriteStartElement("TableCell");
                    tw.WriteStartElement("ReportItems");
                    tw.WriteStartElement("Textbox");
                    tw.WriteAttributeString("Name", "Header" + reportCol.FieldName.Replace(".", "_") + ++curcell);
                    tw.WriteElementString("ZIndex", "5");
                    tw.WriteElementString("CanGrow", XmlConvert.ToString(true));
                    tw.WriteElementString("Value", reportCol.DisplayName);
                    tw.WriteStartElement("Style");
                    // Header style XML is written raw inside Style, so it must be well-formed
                    // Style child elements; it comes from the layout or
                    // GetDefaultColumnHeaderStyle.
                    tw.WriteRaw(reportCol.HeaderStyleXml);
                    tw.WriteEndElement();
                    tw.WriteEndElement();
                    tw.WriteEndElement();
                    tw.WriteEndElement();
                }
            }
            tw.WriteEndElement();
            tw.WriteEndElement();
            tw.WriteEndElement();
            tw.WriteEndElement();
            // End Header

            // Define table details 
            tw.WriteStartElement("Details");
            // Two sort keys cover both directions: the key for the direction not selected yields
            // "" for every row and so has no effect, while the other sorts by the field named in
            // CRM_SortField. Example: with Descending, rows sort descending on that field.
            tw.WriteStartElement("Sorting");
            tw.WriteStartElement("SortBy");
            tw.WriteElementString("SortExpression", "=IIF(Parameters!CRM_SortDirection.Value=\"Ascending\", Fields(Parameters!CRM_SortField.Value).Value, \"\")");
            tw.WriteElementString("Direction", "Ascending");
            tw.WriteEndElement();
            tw.WriteStartElement("SortBy");
            tw.WriteElementString("SortExpression", "=IIF(Parameters!CRM_SortDirection.Value=\"Descending\", Fields(Parameters!CRM_SortField.Value).Value, \"\")");
            tw.WriteElementString("Direction", "Descending");
            tw.WriteEndElement();
            tw.WriteEndElement();
            tw.WriteStartElement("TableRows");
            tw.WriteStartElement("TableRow");
            tw.WriteElementString("Height", "0.28in");
            tw.WriteStartElement("TableCells");

            // Restarted so detail textbox numbers start at 1; the group headers below continue
            // from where this count ends.
            curcell = 0;
            foreach (ReportColumn reportCol in reportCols)
            {
                if (!reportCol.Grouping)
                {
                    tw.WriteStartElement("TableCell");
                    tw.WriteStartElement("ReportItems");
                    tw.WriteStartElement("Textbox");
                    tw.WriteAttributeString("Name", reportCol.FieldName.Replace(".", "_") + ++curcell);
                    // ExpressionFull is the column expression with a leading "=", built in
                    // GetLayoutColumns.
                    tw.WriteElementString("Value", reportCol.ExpressionFull);
                    tw.WriteStartElement("Style");
                    tw.WriteRaw(reportCol.DetailsStyleXml);
                    tw.WriteEndElement();
                    tw.WriteEndElement();
                    tw.WriteEndElement();
                    tw.WriteEndElement();
                }
            }
            tw.WriteEndElement();
            tw.WriteEndElement();
            tw.WriteEndElement();
            tw.WriteEndElement();
            // End Details

            // Add some grouping
            if (groupingVisibleCols > 0)
            {
                // Group levels count from 1 in the order grouping columns appear in the list; the
                // level picks the row colour, the indentation and the group and textbox names.
                tw.WriteStartElement("TableGroups");
                int groupLevel = 0;
                foreach (ReportColumn reportCol in reportCols)
                {
                    if (reportCol.Grouping)
                    {
                        groupLevel++;
                        // Define grouping 
                        tw.WriteStartElement("TableGroup");
                        tw.WriteStartElement("Header");
                        tw.WriteElementString("RepeatOnNewPage", XmlConvert.ToString(true));
                        tw.WriteStartElement("TableRows");
                        tw.WriteStartElement("TableRow");
                        tw.WriteElementString("Height", "0.28in");
                        tw.WriteStartElement("TableCells");
                        tw.WriteStartElement("TableCell");
                        // A single cell spans every visible column, so the group label fills the
                        // row.
                        tw.WriteElementString("ColSpan", totalVisibleCols.ToString());
                        tw.WriteStartElement("ReportItems");
                        tw.WriteStartElement("Textbox");
                        tw.WriteAttributeString("Name", "Grouping" + reportCol.FieldName.Replace(".", "_") + ++curcell);
                        tw.WriteElementString("ZIndex", "5");
                        tw.WriteElementString("CanGrow", XmlConvert.ToString(true));
                        // Nulls show as the CRM_NullValue parameter, "(Not Set)" by default.
                        string fieldExp = string.Format("Iif(IsNothing({0}), Parameters!CRM_NullValue.Value, {0})", reportCol.Expression);
                        // The format as an argument of format(): an expression without its "=", or a quoted text.
                        string formatArgument = string.Empty;
                        if (reportCol.Format.Length > 0)
                        {
                            // Example: the date format "=First(Fields!DateFormat.Value,
                            // \"DSNumandCurrency\")" becomes the argument
                            // First(Fields!DateFormat.Value, "DSNumandCurrency"), while "yyyy"
                            // becomes "yyyy" in quotes; double quotes inside a literal become
                            // apostrophes so the generated string stays closed.
                            formatArgument = reportCol.Format;
                            if (formatArgument.StartsWith("="))
                            {
                                formatArgument = formatArgument.Substring(1);
                            }
                            else
                            {
                                formatArgument = "\"" + formatArgument.Replace("\"", "'") + "\"";
                            }
                            // Formatted labels show only "DisplayName: value", with no summary.
                            tw.WriteElementString("Value", string.Format("=\"{0}: \" & format({1}, {2})", reportCol.DisplayName, fieldExp, formatArgument));
                        }
                        else
                        {
                            // Unformatted labels can add the column's own aggregate in
                            // parentheses. Example with DisplayName Owner and Summary Count:
                            // ="Owner: " & Iif(IsNothing(x), Parameters!CRM_NullValue.Value, x) &
                            // " (" & Count(Iif(...)) & ")".
                            string summaryExp = string.Empty;
                            if (reportCol.Summary.Length > 0)
                            {
                                summaryExp = string.Format(" & \" (\" & {0}({1}) & \")\"", reportCol.Summary, fieldExp);
                            }
                            tw.WriteElementString("Value", "=\"" + reportCol.DisplayName + ": \" & " + fieldExp + summaryExp);
                        }
                        tw.WriteStartElement("Style");
                        // Each level gets its own background, shared with that level's footer row.
                        tw.WriteElementString("BackgroundColor", GetGroupRowColor(groupLevel));
                        tw.WriteElementString("FontFamily", "Tahoma");
                        tw.WriteElementString("FontSize", "8pt");
                        tw.WriteElementString("Format", reportCol.Format);
                        tw.WriteElementString("FontWeight", "700");
                        if (rightToLeft)
                        {
                            tw.WriteElementString("Direction", "RTL");
                            tw.WriteElementString("TextAlign", "Right");
                        }
                        tw.WriteElementString("PaddingBottom", "2pt");
                        tw.WriteElementString("PaddingTop", "4pt");
                        if (rightToLeft)
                        {
                            tw.WriteElementString("PaddingLeft", "2pt");
                        }
                        else
                        {
                            tw.WriteElementString("PaddingRight", "2pt");
                        }
                        tw.WriteStartElement("BorderColor");
                        tw.WriteElementString("Default", "#adadad");
                        tw.WriteEndElement();
                        tw.WriteStartElement("BorderStyle");
                        tw.WriteElementString("Right", "Solid");
                        tw.WriteElementString("Bottom", "Solid");
                        tw.WriteEndElement();
                        // Indentation grows with depth on the reading-start side: level 1 gets
                        // 2pt, deeper levels get level times 10pt, e.g. level 3 gets 30pt. The
                        // opposite side got 2pt above, so neither side is written twice.
                        string paddingSide = "PaddingLeft";
                        if (rightToLeft)
                        {
                            paddingSide = "PaddingRight";
                        }
                        if (groupLevel > 1)
                        {
                            tw.WriteElementString(paddingSide, (groupLevel * 10).ToString() + "pt");
                        }
                        else
                        {
                            tw.WriteElementString(paddingSide, "2pt");
                        }
                        tw.WriteEndElement();

                        tw.WriteEndElement();
                        tw.WriteEndElement();
                        tw.WriteEndElement();
                        tw.WriteEndElement();
                        // Close the group header's row, rows and header
                        tw.WriteEndElement();
                        tw.WriteEndElement();
                        tw.WriteEndElement();

                        // Define footer for grouping
                        if (showFooter)
                        {
                            tw.WriteStartElement("Footer");
                            tw.WriteStartElement("TableRows");
                            tw.WriteStartElement("TableRow");
                            tw.WriteElementString("Height", "0.28in");
                            tw.WriteStartElement("TableCells");

                            int fieldCell = 0;
                            foreach (ReportColumn summaryCol in reportCols)
                            {
                                if (!summaryCol.Grouping)
                                {
                                    fieldCell++;
                                    tw.WriteStartElement("TableCell");
                                    tw.WriteStartElement("ReportItems");
                                    tw.WriteStartElement("Textbox");
                                    tw.WriteAttributeString("Name", "GroupingSummary_" + groupLevel + "_" + fieldCell);
                                    tw.WriteElementString("ZIndex", "5");
                                    tw.WriteElementString("CanGrow", XmlConvert.ToString(true));
                                    if (summaryCol.Summary != null && summaryCol.Summary.Length > 0)
                                    {
                                        tw.WriteElementString("Value", "=" + summaryCol.Summary + "(" + summaryCol.Expression + ")");
                                    }
                                    else
                                    {
                                        tw.WriteElementString("Value", "");
                                    }
                                    tw.WriteStartElement("Style");
                                    // The details style is reused, with bold weight and the level
                                    // colour appended after it.
                                    tw.WriteRaw(summaryCol.DetailsStyleXml);
                                    tw.WriteElementString("FontWeight", "700");
                                    tw.WriteElementString("BackgroundColor", GetGroupRowColor(groupLevel));
                                    tw.WriteEndElement();
                                    tw.WriteEndElement();
                                    tw.WriteEndElement();
                                    tw.WriteEndElement();
                                }
                            }
                            tw.WriteEndElement();
                            tw.WriteEndElement();
                            tw.WriteEndElement();
                            tw.WriteEndElement();
                        }

                        // The group expression uses the same format as the header label, so values
                        // with equal formatted text fall into one group, e.g. dates formatted
                        // "yyyy" group by year. formatArgument was set above in this same
                        // iteration.
                        tw.WriteStartElement("Grouping");
                        tw.WriteAttributeString("Name", "GroupingField" + groupLevel);
                        tw.WriteStartElement("GroupExpressions");
                        if (reportCol.Format.Length > 0)
                        {
                            tw.WriteElementString("GroupExpression", string.Format("=format({0}, {1})", reportCol.Expression, formatArgument));
                        }
                        else
                        {
                            tw.WriteElementString("GroupExpression", reportCol.ExpressionFull);
                        }

                        tw.WriteEndElement();
                        tw.WriteEndElement();
                        tw.WriteEndElement();
                    }
                }
                tw.WriteEndElement();
            }

            if (showFooter)
            {
                // Define table footer
                tw.WriteStartElement("Footer");
                // Grand-total footer repeats on every page only when there are no groups.
                if (groupingVisibleCols == 0)
                {
                    tw.WriteElementString("RepeatOnNewPage", XmlConvert.ToString(true));
                }
                tw.WriteStartElement("TableRows");
                tw.WriteStartElement("TableRow");
                tw.WriteElementString("Height", "0.28in");
                tw.WriteStartElement("TableCells");
                curcell = 0;
                // Same cell layout as the group footers, but the aggregates run over the whole
                // dataset and the style comes from FooterStyleXml.
                foreach (ReportColumn reportCol in reportCols)
                {
                    if (!reportCol.Grouping)
                    {
                        tw.WriteStartElement("TableCell");
                        tw.WriteStartElement("ReportItems");
                        tw.WriteStartElement("Textbox");
                        tw.WriteAttributeString("Name", "Footer" + reportCol.FieldName.Replace(".", "_") + ++curcell);
                        tw.WriteElementString("ZIndex", "5");
                        tw.WriteElementString("CanGrow", XmlConvert.ToString(true));
                        if (reportCol.Summary != null && reportCol.Summary.Length > 0)
                        {
                            tw.WriteElementString("Value", "=" + reportCol.Summary + "(" + reportCol.Expression + ")");
                        }
                        else
                        {
                            tw.WriteElementString("Value", "");
                        }
                        tw.WriteStartElement("Style");
                        tw.WriteRaw(reportCol.FooterStyleXml);
                        tw.WriteEndElement();
                        tw.WriteEndElement();
                        tw.WriteEndElement();
                        tw.WriteEndElement();
                    }
                }
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                // End Footer
            }

            // Close table
            tw.WriteEndElement();
            tw.WriteEndElement();
            tw.WriteEndElement();
            // End Table1
        }

        /// <summary>
        /// Writes the Body with one 10in by 7in Chart bound to GridData. It parses DataLayout
        /// again; the first child of the resulting root is the series element supplying type,
        /// DataValues, CategoryValues and axis titles. One Value is written per DataValues child,
        /// and categories become nested groupings.
        /// </summary>
        private void BuildChartReport(XmlTextWriter tw)
        {
            // Start body ***************************************************************************
            tw.WriteStartElement("Body");
            tw.WriteElementString("Height", "1.123in");
            tw.WriteStartElement("ReportItems");

            // Start Chart
            tw.WriteStartElement("Chart");
            tw.WriteAttributeString("Name", "Chart1");
            tw.WriteElementString("DataSetName", "GridData");
            tw.WriteElementString("Top", "0in");
            tw.WriteElementString("Left", "0in");
            tw.WriteElementString("Height", "7in");
            tw.WriteElementString("Width", "10in");
            tw.WriteElementString("Palette", "Pastel");

            XmlDocument xmlDataLayout = new XmlDocument();
            xmlDataLayout.LoadXml(dataLayout);
            XmlDocument xmlSeries = new XmlDocument();
            xmlSeries.LoadXml(xmlDataLayout.FirstChild.InnerXml);

            // The layout's type attribute is written unchanged as the chart type and also decides
            // between 3D settings and axis formatting.
            string chartType = xmlSeries.DocumentElement.FirstChild.Attributes.GetNamedItem("type").Value;
            
            tw.WriteElementString("Type", chartType);

            XmlNode dataFieldsNodes = xmlSeries.DocumentElement.FirstChild.Attributes.GetNamedItem("dataSetFields");
            if (dataFieldsNodes != null)
            {
                string[] dataSets = dataFieldsNodes.Value.Split(',');
                foreach (string fieldname in dataSets)
                {
                    if (!dataSetFields.Contains(fieldname))
                    {
                        dataSetFields.Add(fieldname);
                    }
                }
            }

            // Every type except Column, compared case-insensitively, gets 3D rendering and a value
            // label; Column charts get titled axes further down instead.
            if (!chartType.Equals("Column", StringComparison.InvariantCultureIgnoreCase))
            {
                // Some 3D specific settings
                tw.WriteStartElement("ThreeDProperties");
                tw.WriteElementString("Enabled", XmlConvert.ToString(true));
                tw.WriteElementString("Rotation", XmlConvert.ToString(30));
                tw.WriteElementString("Inclination", XmlConvert.ToString(35));
                tw.WriteElementString("Shading", "Simple");
                tw.WriteElementString("WallThickness", XmlConvert.ToString(50));
                tw.WriteEndElement();
            }

            tw.WriteStartElement("ChartData");

            tw.WriteStartElement("ChartSeries");
            tw.WriteStartElement("DataPoints");
            tw.WriteStartElement("DataPoint");
            // start data values
            tw.WriteStartElement("DataValues");
            tw.WriteStartElement("DataValue");
            XmlNode dataValuesNodes = xmlSeries.DocumentElement.FirstChild.SelectSingleNode("DataValues");
            // These keep the values of the last DataValues child after the loop, and the data
            // label below reuses them.
            string dataFieldName = string.Empty;
            string function = string.Empty;
            string expFull = string.Empty;
            // Each child gives an aggregate over the field, with dots in the name turned into
            // underscores. Example: fieldname "estimatedvalue", function "Sum" gives
            // "=sum(Iif(IsNothing(Fields!estimatedvalue.Value), 0, Fields!estimatedvalue.Value))";
            // other functions substitute CRM_NullValue for nulls instead of 0.
            foreach (XmlNode dataValueNode in dataValuesNodes.ChildNodes)
            {
                dataFieldName = dataValueNode.Attributes.GetNamedItem("fieldname").Value.Replace(".", "_");
                function = dataValueNode.Attributes.GetNamedItem("function").Value.ToLower();
                string format = dataValueNode.Attributes.GetNamedItem("datatype").Value;
                string value = function.Equals("sum") ? "0" : "Parameters!CRM_NullValue.Value";
                expFull = string.Format("{0}(Iif(IsNothing(Fields!{1}.Value), {2}, Fields!{1}.Value))", function, dataFieldName, value);
                tw.WriteElementString("Value", "=" + expFull);
            }
            tw.WriteEndElement();
            tw.WriteEndElement();

            tw.WriteStartElement("DataLabel");
            tw.WriteStartElement("Style");
            tw.WriteElementString("FontFamily", "Tahoma");
            tw.WriteElementString("FontSize", "8pt");
            tw.WriteEndElement();

            tw.WriteElementString("Visible", XmlConvert.ToString(true));
            // The label reads "category (percent%, aggregate)", with the category taken from the
            // first CategoryValues child.
            if (!chartType.Equals("Column", StringComparison.InvariantCultureIgnoreCase))
            {
                XmlNode categoryNode = xmlSeries.DocumentElement.FirstChild.SelectSingleNode("CategoryValues").FirstChild;
                string xAxisName = categoryNode.InnerText.Replace(".", "_");

                tw.WriteElementString("Position", "TopLeft");

                string categoryExp = string.Format("Iif(IsNothing(Fields!{0}.Value), Parameters!CRM_NullValue.Value, Fields!{0}.Value)", xAxisName);
                string valueExp = string.Format("Iif(IsNothing(Fields!{0}.Value), Parameters!CRM_NullValue.Value, Fields!{0}.Value)", dataFieldName);
                // Share of the whole dataset: the aggregate within the data point divided by the
                // same aggregate over GridData, times 100, rounded to 2 places. Example: a sum of
                // 25 within a point and 200 overall gives 12.5.
                string percentage = string.Format("round(100 * {1}({0})/{1}({0}, \"GridData\"), 2)", valueExp, function);
                tw.WriteElementString("Value", "=" + categoryExp + " & \" (\" & " + percentage + " & \"%, \" & " + expFull + " & \")\"");
            }
            tw.WriteEndElement();

            tw.WriteStartElement("Marker");
            tw.WriteElementString("Size", "6pt");
            tw.WriteEndElement();

            tw.WriteEndElement();
            tw.WriteEndElement();
            tw.WriteEndElement();
            tw.WriteEndElement();

            tw.WriteStartElement("CategoryGroupings");
            XmlNode categoryNodes = xmlSeries.DocumentElement.FirstChild.SelectSingleNode("CategoryValues");
            // Categories are written in reverse order and named by position. Example: three
            // category children give Grouping3, Grouping2, Grouping1, so the last child comes
            // first.
            for (int i = categoryNodes.ChildNodes.Count; i > 0; i--)
            {
                XmlNode categoryNode = categoryNodes.ChildNodes[i - 1];
                tw.WriteStartElement("CategoryGrouping");
                tw.WriteStartElement("DynamicCategories");
                tw.WriteStartElement("Grouping");
                tw.WriteAttributeString("Name", "Grouping" + i);
                tw.WriteStartElement("GroupExpressions");

                string categoryFieldName = categoryNode.InnerText.Replace(".", "_");
                // The same null-safe expression serves as group expression and label, so null
                // values form one "(Not Set)" category.
                string labelExp = string.Format("=Iif(IsNothing(Fields!{0}.Value), Parameters!CRM_NullValue.Value, Fields!{0}.Value)", categoryFieldName);
                tw.WriteElementString("GroupExpression", labelExp);

                tw.WriteEndElement();
                tw.WriteEndElement();

                tw.WriteElementString("Label", labelExp);
                tw.WriteEndElement();
                tw.WriteEndElement();
            }
            tw.WriteEndElement();

            // Some formatting for Chart1
            tw.WriteStartElement("Style");
            tw.WriteElementString("BackgroundColor", "White");
            tw.WriteElementString("FontFamily", "Tahoma");
            tw.WriteElementString("FontSize", "8pt");
            tw.WriteStartElement("BorderColor");
            tw.WriteElementString("Default", "Gray");
            tw.WriteEndElement();
            tw.WriteStartElement("BorderStyle");
            tw.WriteElementString("Default", "Solid");
            tw.WriteEndElement();
            tw.WriteEndElement();

            tw.WriteStartElement("PlotArea");
            tw.WriteStartElement("Style");
            tw.WriteElementString("BackgroundColor", "White");
            tw.WriteStartElement("BorderWidth");
            tw.WriteElementString("Default", "0.25pt");
            tw.WriteEndElement();
            tw.WriteStartElement("BorderStyle");
            tw.WriteElementString("Default", "Solid");
            tw.WriteEndElement();
            tw.WriteEndElement();
            tw.WriteEndElement();

            // Column charts get value and category axes; a title is written only when AxisYTitle
            // or AxisXTitle exists with non-empty text. The value axis starts at 0 and shows major
            // grid lines.
            if (chartType.Equals("Column", StringComparison.InvariantCultureIgnoreCase))
            {
                // Y-Axis formatting
                tw.WriteStartElement("ValueAxis");
                tw.WriteStartElement("Axis");
                XmlNode textNode = xmlSeries.DocumentElement.FirstChild.SelectSingleNode("AxisYTitle");
                if (textNode != null && textNode.InnerText.Length > 0)
                {
                    tw.WriteStartElement("Title");
                    tw.WriteElementString("Caption", textNode.InnerText);
                    tw.WriteStartElement("Style");
                    tw.WriteElementString("FontFamily", "Tahoma");
                    tw.WriteElementString("FontSize", "10pt");
                    tw.WriteElementString("FontWeight", "700");
                    tw.WriteEndElement();
                    tw.WriteEndElement();
                }
                tw.WriteStartElement("Style");
                tw.WriteElementString("FontFamily", "Tahoma");
                tw.WriteElementString("FontSize", "8pt");
                tw.WriteEndElement();
                tw.WriteElementString("Visible", XmlConvert.ToString(true));
                tw.WriteElementString("MajorTickMarks", "Outside");
                tw.WriteElementString("Min", "0");
                tw.WriteElementString("Margin", XmlConvert.ToString(true));
                tw.WriteElementString("Scalar", XmlConvert.ToString(true));
                tw.WriteStartElement("MajorGridLines");
                tw.WriteElementString("ShowGridLines", XmlConvert.ToString(true));
                tw.WriteStartElement("Style");
                tw.WriteStartElement("BorderColor");
                tw.WriteElementString("Default", "Silver");
                tw.WriteEndElement();
                tw.WriteStartElement("BorderStyle");
                tw.WriteElementString("Default", "Solid");
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteStartElement("MinorGridLines");
                tw.WriteStartElement("Style");
                tw.WriteStartElement("BorderStyle");
                tw.WriteElementString("Default", "Solid");
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();

                // X-Axis formatting
                tw.WriteStartElement("CategoryAxis");
                tw.WriteStartElement("Axis");
                textNode = xmlSeries.DocumentElement.FirstChild.SelectSingleNode("AxisXTitle");
                if (textNode != null && textNode.InnerText.Length > 0)
                {
                    tw.WriteStartElement("Title");
                    tw.WriteElementString("Caption", textNode.InnerText);
                    tw.WriteStartElement("Style");
                    tw.WriteElementString("FontFamily", "Tahoma");
                    tw.WriteElementString("FontSize", "10pt");
                    tw.WriteElementString("FontWeight", "700");
                    tw.WriteEndElement();
                    tw.WriteEndElement();
                }
                tw.WriteStartElement("Style");
                tw.WriteElementString("FontFamily", "Tahoma");
                tw.WriteElementString("FontSize", "8pt");
                tw.WriteEndElement();
                tw.WriteElementString("Visible", XmlConvert.ToString(true));
                tw.WriteElementString("MajorTickMarks", "Outside");
                tw.WriteElementString("Min", "0");
                tw.WriteStartElement("MajorGridLines");
                tw.WriteStartElement("Style");
                tw.WriteStartElement("BorderStyle");
                tw.WriteElementString("Default", "Solid");
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteStartElement("MinorGridLines");
                tw.WriteStartElement("Style");
                tw.WriteStartElement("BorderStyle");
                tw.WriteElementString("Default", "Solid");
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
                tw.WriteEndElement();
            }

            // Closes Chart, ReportItems and Body.
            tw.WriteEndElement();
            tw.WriteEndElement();
            tw.WriteEndElement();
        }

        /// <summary>
        /// Guards names before they are concatenated into SQL text or parameter names: returns the
        /// name unchanged, or throws ArgumentException when it is null, empty, or has any character
        /// other than a letter, digit or underscore. char.IsLetterOrDigit also accepts non-ASCII
        /// letters. Example: "new_field" passes, "my-entity" throws.
        /// </summary>
        private static string CheckSqlName(string name)
        {
            if (name == null || name.Length == 0)
            {
                throw new ArgumentException("Missing entity or attribute name in fetch XML.");
            }
            foreach (char c in name)
            {
                if (!char.IsLetterOrDigit(c) && c != '_')
                {
                    throw new ArgumentException("Invalid entity or attribute name in fetch XML: " + name);
                }
            }
            return name;
        }

        /// <summary>
        /// Maps a group level to a background colour: levels 1 to 6 take the colours in order, and
        /// any level above 6 falls back to the first colour, e.g. level 8 gives the first. Callers
        /// must pass at least 1; BuildTableReport's counter starts there.
        /// </summary>
        private string GetGroupRowColor(int level)
        {
            string[] colors = { "#EEE9E9", "#EEDFCC", "#EED5B7", "#EECFA1", "#EEE9BF", "#EEE8AA" };
            if (level > colors.Length)
            {
                level = 1;
            }
            return colors[level - 1];
        }

        private string GetFieldTitle(AttributeMetadata[] attInfo, string fieldName)
        {
            string fieldTitle = string.Empty;
            foreach (AttributeMetadata am in attInfo)
            {
                if (am.Name.CompareTo(fieldName) == 0)
                {
                    fieldTitle = am.DisplayName;
                    break;
                }
            }
            return fieldTitle;
        }

        /// <summary>
        /// Parses the layout into report columns and, as side effects, adds to dataSetFields, may
        /// rename sortField, and sets layoutWidth and layoutLandscape. Each column element gives
        /// name, title, expression, summary, grouping flag, type-based format and name suffix,
        /// styles and width. Widths are then fitted to the page and the list is reversed for
        /// right-to-left.
        /// </summary>
        private List<ReportColumn> GetLayoutColumns(AttributeMetadata[] attInfo)
        {
            List<ReportColumn> listCols = new List<ReportColumn>();
            // Calculate size of report and adjust relative width of columns

            XmlDocument xmlGridLayout = new XmlDocument();
            // DataLayout wins when it has content; its first child's inner XML is parsed as the
            // layout, just as BuildChartReport does.
            if (dataLayout != null && dataLayout.Length > 0)
            {
                XmlDocument xmlLayout = new XmlDocument();
                xmlLayout.LoadXml(dataLayout);
                xmlGridLayout.LoadXml(xmlLayout.FirstChild.InnerXml);
            }
            else
            {
                xmlGridLayout.LoadXml(gridLayout);
            }
            // Counts of visible columns without and with an explicit width, used to share out or
            // shrink space after the loop.
            int countNotSet = 0;
            int countSet = 0;
            XmlNode xnDataFields = xmlGridLayout.DocumentElement.FirstChild.Attributes.GetNamedItem("dataSetFields");
            if (xnDataFields != null)
            {
                string[] dataSets = xnDataFields.Value.Split(',');
                foreach (string fieldname in dataSets)
                {
                    if (!dataSetFields.Contains(fieldname))
                    {
                        dataSetFields.Add(fieldname);
                    }
                }
            }

            // Charts stop here, after dataSetFields is collected, so widths, sortField and
            // layoutLandscape are not touched for them.
            if (reportType == 2)
            {
                // Since it's a chart, we don't need the column definitions
                return listCols;
            }

            // Parse the layout and get a list of columns and their size
            foreach (XmlNode xnColumn in xmlGridLayout.DocumentElement.FirstChild.ChildNodes)
            {
                ReportColumn col = new ReportColumn();
                // OrigFieldName keeps the layout's name; FieldName may gain a "name" suffix below.
                col.OrigFieldName = col.FieldName = xnColumn.Attributes.GetNamedItem("name").Value;
                col.DisplayName = xnColumn.Attributes.GetNamedItem("title").Value;

                col.Expression = string.Empty;
                col.Format = string.Empty;

                string format = string.Empty;
                if (xnColumn.Attributes.GetNamedItem("format") != null)
                {
                    format = xnColumn.Attributes.GetNamedItem("format").Value;
                }

                if (xnColumn.Attributes.GetNamedItem("expression") != null)
                {
                    // A leading "=" is dropped so Expression is always bare; ExpressionFull adds
                    // it back at the end.
                    col.Expression = xnColumn.Attributes.GetNamedItem("expression").Value.Trim();
                    if (col.Expression.Length > 0 && col.Expression.StartsWith("="))
                    {
                        col.Expression = col.Expression.Substring(1);
                    }
                }
                XmlNode summaryNode = xnColumn.Attributes.GetNamedItem("summary");
                if (summaryNode != null)
                {
                    col.Summary = summaryNode.Value;
                }

                XmlNode groupingNode = xnColumn.Attributes.GetNamedItem("grouping");
                if (groupingNode != null)
                {
                    // Only the exact value "1" marks a grouping column; a missing attribute leaves
                    // the default.
                    col.Grouping = groupingNode.Value.Equals("1");
                }

                // Get field type
                string dataType = string.Empty;
                XmlNode dataTypeNode = xnColumn.Attributes.GetNamedItem("datatype");
                if (dataTypeNode != null)
                {
                    dataType = dataTypeNode.Value;
                }

                // Get field type from attInfo when the layout doesn't give it
                string appendNameSuffix = string.Empty;
                // Without a datatype attribute the type comes from attribute metadata with an
                // exact, case-sensitive name match, lowercased, e.g. a money attribute gives
                // "money".
                if (dataType.Length == 0)
                {
                    foreach (AttributeMetadata am in attInfo)
                    {
                        if (am.Name.CompareTo(col.FieldName) == 0)
                        {
                            dataType = am.Type.ToString().ToLower();
                            break;
                        }
                    }
                }

                // Datetime format codes: "1" date only, "3" time only, "4" weekday name, "5" month
                // name, "6" year; any other code, including none, gives date and time. Decimal,
                // float and money use the two-decimal currency format. Lookup-like types and bit
                // read the "name" column, e.g. "ownerid" becomes "owneridname".
                switch (dataType)
                {
                    case "datetime":
                        {
                            switch (format)
                            {
                                case "1":
                                    col.Format = "=First(Fields!DateFormat.Value, \"DSNumandCurrency\")";
                                    break;
                                case "3":
                                    col.Format = "=First(Fields!TimeFormat.Value, \"DSNumandCurrency\")";
                                    break;
                                case "4":
                                    col.Format = "dddd";
                                    break;
                                case "5":
                                    col.Format = "MMMM";
                                    break;
                                case "6":
                                    col.Format = "yyyy";
                                    break;
                                default:
                                    col.Format = "=First(Fields!DateFormat.Value +\" \"+ Fields!TimeFormat.Value, \"DSNumandCurrency\")";
                                    break;
                            }
                            break;
                        }
                    case "decimal":
                    case "float":
                    case "money":
                        col.Format = "=First(Fields!CurrencyFormat_2_Precision.Value, \"DSNumandCurrency\")";
                        break;
                    case "customer":
                    case "picklist":
                    case "lookup":
                    case "status":
                    case "state":
                    case "owner":
                    case "bit":
                        appendNameSuffix = "name";
                        break;
                }
                if (appendNameSuffix.Length > 0)
                {
                    col.FieldName += appendNameSuffix;
                }

                // Check for sorted column
                if (col.OrigFieldName.Equals(sortField))
                {
                    sortField = col.FieldName;
                }

                // Get column cell style
                XmlNode columnCellStyleNode = xnColumn.SelectSingleNode("HeaderStyle");
                if (columnCellStyleNode != null && columnCellStyleNode.InnerXml.Length > 0)
                {
                    col.HeaderStyleXml = columnCellStyleNode.InnerXml;
                }
                else
                {
                    col.HeaderStyleXml = GetDefaultColumnHeaderStyle();
                }
                columnCellStyleNode = xnColumn.SelectSingleNode("DetailsStyle");
                if (columnCellStyleNode != null && columnCellStyleNode.InnerXml.Length > 0)
                {
                    col.DetailsStyleXml = columnCellStyleNode.InnerXml;
                }
                else
                {
                    col.DetailsStyleXml = GetDefaultColumnDetailsStyle(col);
                }
                col.FooterStyleXml = GetDefaultColumnFooterStyle(col);

                // Widths are pixels at 96 per inch, e.g. "150" becomes 1.5625in. An empty or "0"
                // width leaves the column to be sized later. Every non-grouping column needs a
                // width attribute; grouping columns keep width 0 and are skipped.
                if (!col.Grouping)
                {
                    string size = xnColumn.Attributes.GetNamedItem("width").Value.Trim();

                    if (size.Length == 0 || size.Equals("0"))
                    {
                        col.Width = 0;
                        countNotSet++;
                    }
                    else
                    {
                        countSet++;
                        float width = float.Parse(size);
                        width = width / 96;
                        layoutWidth += width;
                        col.Width = width;
                    }
                }

                // A column without expression reads its own field with dots turned into
                // underscores, e.g. "contact.fullname" gives "Fields!contact_fullname.Value".
                // Columns named with the "___expfield" prefix keep an empty expression.
                if (col.Expression.Length == 0)
                {
                    if (!col.OrigFieldName.StartsWith("___expfield"))
                    {
                        col.Expression = "Fields!" + col.FieldName.Replace(".", "_") + ".Value";
                    }
                }
                else if (col.Expression.StartsWith("=Fields!", StringComparison.InvariantCultureIgnoreCase) || col.Expression.StartsWith("Fields!", StringComparison.InvariantCultureIgnoreCase))
                {
                    // A single field reference without spaces is rebuilt: the 8- or 7-character
                    // prefix and the 6-character ".Value" are stripped, and if the remaining name
                    // has a dot it is rebuilt with underscores, e.g.
                    // "Fields!contact.fullname.Value" becomes "Fields!contact_fullname.Value".
                    if (col.Expression.EndsWith(".Value", StringComparison.InvariantCultureIgnoreCase) && col.Expression.IndexOf(" ") == -1)
                    {
                        string fldExp = col.Expression;
                        if (fldExp.StartsWith("="))
                        {
                            fldExp = fldExp.Substring(8);
                        }
                        else
                        {
                            fldExp = fldExp.Substring(7);
                        }
                        fldExp = fldExp.Substring(0, fldExp.Length - 6);
                        if (fldExp.IndexOf(".") > 0)
                        {
                            col.Expression = "Fields!" + fldExp.Replace(".", "_") + ".Value";
                        }
                    }
                }
                // Then every Fields! reference up to the next ".Value" without a space has its
                // dots replaced by underscores in place. Because each replacement keeps the length
                // the same, fieldEnd stays valid. Example: "Fields!a.b.Value + Fields!c.Value"
                // becomes "Fields!a_b.Value + Fields!c.Value".
                int fieldStart = col.Expression.IndexOf("Fields!", StringComparison.InvariantCultureIgnoreCase);
                while (fieldStart >= 0)
                {
                    int fieldEnd = col.Expression.IndexOf(".Value", fieldStart, StringComparison.InvariantCultureIgnoreCase);
                    if (fieldEnd > fieldStart)
                    {
                        string fldExp = col.Expression.Substring(fieldStart, fieldEnd - fieldStart);
                        if (fldExp.IndexOf(" ") == -1)
                        {
                            for (; fieldStart < fieldEnd; fieldStart++)
                            {
                                if (col.Expression[fieldStart].Equals('.'))
                                {
                                    col.Expression = col.Expression.Remove(fieldStart, 1);
                                    col.Expression = col.Expression.Insert(fieldStart, "_");
                                }
                            }
                        }
                    }
                    fieldStart = col.Expression.IndexOf("Fields!", fieldEnd, StringComparison.InvariantCultureIgnoreCase);
                }

                // ExpressionFull stays unset when there is no expression.
                if (col.Expression.Length > 0)
                {
                    col.ExpressionFull = "=" + col.Expression;
                }
                // Runs after the sort check and expression building: every underscore is removed,
                // e.g. "___expfield2" becomes "expfield2" in both names.
                if (col.OrigFieldName.StartsWith("___expfield"))
                {
                    col.FieldName = col.OrigFieldName = col.OrigFieldName.Replace("_", "");
                }

                listCols.Add(col);
            }

            // Landscape is chosen when the explicit widths add up to more than 8.25in.
            layoutLandscape = layoutWidth > 8.25F;

            float overhead;
            // Landscape aims at 10in. If the sized columns exceed it, the excess is split evenly
            // and subtracted from each sized column: widths 6 and 5 (11in) are 1in over, so each
            // loses 0.5 and they become 5.5 and 4.5. Portrait keeps 8.25 minus the sum, which is
            // never negative there.
            if (layoutLandscape)
            {
                overhead = 10 - layoutWidth;
                if (overhead < 0)
                {
                    // Layout is wider than the page, shrink the sized columns to fit
                    overhead = overhead * -1;
                    overhead = overhead / countSet;
                    foreach (ReportColumn reportCol in listCols)
                    {
                        if (!reportCol.Grouping && reportCol.Width > 0)
                        {
                            reportCol.Width = reportCol.Width - overhead;
                        }
                    }
                }
            }
            else
            {
                overhead = 8.25F - layoutWidth;
            }

            // Columns left without a width share overhead equally. Example in portrait: sized
            // columns total 4.25in and two are unsized, so overhead is 4 and each gets 2in.
            if (overhead > 0 && countNotSet > 0)
            {
                // There were columns with size not set,  
                // Adjust their size according to the amount left of the page width
                float colsWidth = overhead / countNotSet;
                foreach (ReportColumn reportCol in listCols)
                {
                    if (!reportCol.Grouping && reportCol.Width == 0)
                    {
                        reportCol.Width = colsWidth;
                    }
                }
            }

            // Reversing the list reverses everything that follows its order: visible columns, the
            // nesting of grouping columns and the SQL ORDER BY built from them.
            if (rightToLeft)
            {
                List<ReportColumn> tempList = new List<ReportColumn>();

                foreach (ReportColumn reportCol in listCols)
                {
                    tempList.Add(reportCol);
                }
                listCols.Clear();
                for (int i = tempList.Count - 1; i >= 0; i--)
                {
                    listCols.Add(tempList[i]);
                }
            }

            return listCols;
        }

        /// <summary>
        /// Returns a run of sibling Style child elements, without a wrapper, that BuildTableReport
        /// writes raw into a header cell's Style: centred bold text on a grey background with left
        /// and bottom borders.
        /// </summary>
        private string GetDefaultColumnHeaderStyle()
        {
            StringBuilder sb = new StringBuilder();
            XmlTextWriter xtw = new XmlTextWriter(new StringWriter(sb));
            xtw.WriteElementString("BackgroundColor", "#e9e9e9");
            xtw.WriteElementString("FontFamily", "Tahoma");
            xtw.WriteElementString("FontSize", "8pt");
            xtw.WriteElementString("TextAlign", "Center");
            xtw.WriteElementString("FontWeight", "700");
            xtw.WriteElementString("PaddingBottom", "2pt");
            xtw.WriteElementString("PaddingTop", "2pt");
            xtw.WriteElementString("PaddingLeft", "2pt");
            xtw.WriteElementString("PaddingRight", "2pt");
            xtw.WriteStartElement("BorderColor");
            xtw.WriteElementString("Default", "#adadad");
            xtw.WriteEndElement();
            xtw.WriteStartElement("BorderStyle");
            xtw.WriteElementString("Left", "Solid");
            xtw.WriteElementString("Bottom", "Solid");
            xtw.WriteEndElement();
            xtw.Flush();
            xtw.Close();
            return sb.ToString();
        }

        /// <summary>
        /// Detail cell style carrying the column's Format, so the computed date or currency format
        /// applies to the value; right-to-left reports also right-align it. Right and bottom
        /// borders form the grid lines.
        /// </summary>
        private string GetDefaultColumnDetailsStyle(ReportColumn rc)
        {
            StringBuilder sb = new StringBuilder();
            XmlTextWriter xtw = new XmlTextWriter(new StringWriter(sb));
            xtw.WriteElementString("FontFamily", "Tahoma");
            xtw.WriteElementString("FontSize", "8pt");
            xtw.WriteElementString("Format", rc.Format);
            if (rightToLeft)
            {
                xtw.WriteElementString("TextAlign", "Right");
            }
            xtw.WriteElementString("PaddingBottom", "2pt");
            xtw.WriteElementString("PaddingTop", "4pt");
            xtw.WriteElementString("PaddingLeft", "2pt");
            xtw.WriteElementString("PaddingRight", "2pt");
            xtw.WriteStartElement("BorderColor");
            xtw.WriteElementString("Default", "#adadad");
            xtw.WriteEndElement();
            xtw.WriteStartElement("BorderStyle");
            xtw.WriteElementString("Right", "Solid");
            xtw.WriteElementString("Bottom", "Solid");
            xtw.WriteEndElement();
            xtw.Flush();
            xtw.Close();
            return sb.ToString();
        }

        /// <summary>
        /// Footer cell style: bold on the header grey with the column's Format, so totals show in
        /// the same number or date format as the details.
        /// </summary>
        private string GetDefaultColumnFooterStyle(ReportColumn rc)
        {
            StringBuilder sb = new StringBuilder();
            XmlTextWriter xtw = new XmlTextWriter(new StringWriter(sb));
            xtw.WriteElementString("BackgroundColor", "#e9e9e9");
            xtw.WriteElementString("FontFamily", "Tahoma");
            xtw.WriteElementString("FontSize", "8pt");
            xtw.WriteElementString("FontWeight", "700");
            xtw.WriteElementString("Format", rc.Format);
            xtw.WriteElementString("PaddingBottom", "2pt");
            xtw.WriteElementString("PaddingTop", "4pt");
            xtw.WriteElementString("PaddingLeft", "2pt");
            xtw.WriteElementString("PaddingRight", "2pt");
            xtw.WriteStartElement("BorderColor");
            xtw.WriteElementString("Default", "#adadad");
            xtw.WriteEndElement();
            xtw.WriteStartElement("BorderStyle");
            xtw.WriteElementString("Right", "Solid");
            xtw.WriteElementString("Bottom", "Solid");
            xtw.WriteEndElement();
            xtw.Flush();
            xtw.Close();
            return sb.ToString();
        }
    }
}
