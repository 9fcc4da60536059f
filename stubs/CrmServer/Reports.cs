// Part of the CRM server stand-in: /AppWebServices/Reports.asmx. BuildReportQueries turns the fetch
// XML of each ReportEntity of a ReportFilter into the SELECT over the Filtered views that the report
// builder expects (the entity aliased by its name, link-entities joined, a lookup's or picklist's
// name column beside it); condition values become SQL parameters, listed after the queries, never
// literal text. GetRelatedReports lists the reports saved for an entity type code.
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Xml;

namespace CrmServerStandIn
{
    static class Reports
    {
        const string Ns = "http://schemas.microsoft.com/crm/2006/WebServices";
        static readonly Dictionary<string, string> operators = new Dictionary<string, string>
        {
            { "eq", "=" }, { "ne", "<>" }, { "neq", "<>" }, { "gt", ">" }, { "ge", ">=" }, { "lt", "<" }, { "le", "<=" },
            { "like", "like" }, { "not-like", "not like" }
        };
        static readonly string[] nameSuffixed = { "Lookup", "Customer", "Owner", "Picklist", "State", "Status" };

        public static void Process(HttpContext context, XmlElement call)
        {
            var data = new CrmData();
            string result;
            if (call.LocalName == "BuildReportQueries")
                result = BuildReportQueries(data, Soap.Arg(call, "reportFilter"));
            else if (call.LocalName == "GetRelatedReports")
                result = GetRelatedReports(data, Soap.Arg(call, "objectTypeCode"));
            else
                throw new NotSupportedException("The CRM stand-in's reports service does not answer " + call.LocalName + ".");
            Soap.WriteResult(context.Response, call.LocalName, Ns, Soap.Escape(result));
        }

        static string Name(XmlElement e, string attribute)
        {
            string name = e.GetAttribute(attribute);
            foreach (char c in name)
                if (!char.IsLetterOrDigit(c) && c != '_') throw new ArgumentException("Invalid name in fetch XML: " + name);
            return name;
        }

        static string BuildReportQueries(CrmData data, string reportFilter)
        {
            var filter = new XmlDocument();
            filter.XmlResolver = null;
            filter.LoadXml(reportFilter);
            var result = new StringBuilder("<ReportFilter>");
            var parameters = new StringBuilder();
            int count = 0;
            foreach (XmlElement reportEntity in filter.DocumentElement.SelectNodes("ReportEntity"))
            {
                var entity = (XmlElement)reportEntity.SelectSingleNode("fetch/entity");
                string alias = Name(entity, "name");
                var columns = new List<string>();
                var joins = new StringBuilder();
                var conditions = new List<string>();
                Columns(data, entity, alias, alias, columns);
                if (!columns.Contains(alias + "." + alias + "id")) columns.Add(alias + "." + alias + "id");
                foreach (XmlElement link in entity.SelectNodes("link-entity"))
                {
                    string linkName = Name(link, "name");
                    // Every link-entity becomes an inner join whatever its link-type, and
                    // link-entities nested inside a link-entity are not read, while fetch XML
                    // allows outer links and nesting.
                    joins.AppendFormat(" inner join Filtered{0} as {0} on ({1}.{2} = {0}.{3})", linkName, alias, Name(link, "to"), Name(link, "from"));
                    Columns(data, link, linkName, linkName + ".", columns);
                    Conditions(link, linkName, conditions, parameters, ref count);
                }
                Conditions(entity, alias, conditions, parameters, ref count);
                string sql = "select " + string.Join(", ", columns.ToArray()) + " from Filtered" + alias + " as " + alias + joins +
                    (conditions.Count > 0 ? " where " + string.Join(" and ", conditions.ToArray()) : "");
                result.AppendFormat("<ReportEntity paramname=\"{0}\">{1}</ReportEntity>", Soap.Escape(reportEntity.GetAttribute("paramname")), Soap.Escape(sql));
            }
            return result.Append("<Parameters>").Append(parameters).Append("</Parameters></ReportFilter>").ToString();
        }

        /// <summary>The entity's chosen attributes; a linked entity's are named "entity.attribute".</summary>
        static void Columns(CrmData data, XmlElement entity, string alias, string prefix, List<string> columns)
        {
            XmlElement metadata = Metadata.Entity(data, entity.GetAttribute("name"));
            foreach (XmlElement attribute in entity.SelectNodes("attribute"))
            {
                string name = Name(attribute, "name");
                var type = (XmlElement)metadata.SelectSingleNode("attribute[@name='" + name + "']");
                var names = new List<string> { name };
                if (type != null && Array.IndexOf(nameSuffixed, type.GetAttribute("type")) >= 0)
                    names.Add(name + "name");
                foreach (string column in names)
                    columns.Add(prefix == alias ? alias + "." + column : string.Format("{0}.{1} as [{2}{1}]", alias, column, prefix));
            }
        }

        static void Conditions(XmlElement entity, string alias, List<string> conditions, StringBuilder parameters, ref int count)
        {
            // Only conditions directly under a filter element are read, and all of them are joined
            // with "and"; fetch XML's filter type="or" and nested filters are not honoured here.
            foreach (XmlElement condition in entity.SelectNodes("filter/condition"))
            {
                string column = alias + "." + Name(condition, "attribute");
                string op = condition.GetAttribute("operator");
                if (op == "null") { conditions.Add(column + " is null"); continue; }
                if (op == "not-null") { conditions.Add(column + " is not null"); continue; }
                string sqlOperator;
                // Operators outside the table above, such as fetch XML's in or between, throw
                // here, though fetch XML accepts them.
                if (!operators.TryGetValue(op, out sqlOperator)) throw new NotSupportedException("Condition operator " + op + ".");
                string parameter = "@p" + count++;
                conditions.Add(string.Format("({0} {1} {2})", column, sqlOperator, parameter));
                parameters.AppendFormat("<Parameter name=\"{0}\">{1}</Parameter>", parameter, Soap.Escape(condition.GetAttribute("value")));
            }
        }

        static string GetRelatedReports(CrmData data, string objectTypeCode)
        {
            var result = new StringBuilder("<relatedreports>");
            foreach (XmlElement report in data.Root.SelectNodes("reports/report"))
                if (report.GetAttribute("objecttypecode") == objectTypeCode)
                    result.AppendFormat("<report id=\"{0}\" name=\"{1}\" />", report.GetAttribute("id"), Soap.Escape(report.GetAttribute("name")).Replace("\"", "&quot;"));
            return result.Append("</relatedreports>").ToString();
        }
    }
}
