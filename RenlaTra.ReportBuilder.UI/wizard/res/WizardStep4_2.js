// Step 4.2: the chart settings. The field lists are the query's data set fields; the answer is the
// <chart><series ...> layout that GenerateReport reads.
function Query()
{
    return JSON.parse(sessionStorage.getItem("RenlaTra.ReportBuilder.Query") || "{}");
}

function XmlEscape(text)
{
    return String(text == null ? "" : text).replace(/&/g, "&amp;").replace(/</g, "&lt;").replace(/>/g, "&gt;").replace(/"/g, "&quot;");
}

// The fields of the query's data set: the entity's attributes, then the linked entities' ones.
function DataFields()
{
    var fetch = new DOMParser().parseFromString(Query().fetchXml || "<none />", "text/xml"), fields = [];
    var attributes = fetch.getElementsByTagName("attribute");
    for (var i = 0; i < attributes.length; i++)
    {
        var parent = attributes[i].parentNode;
        fields.push(parent.nodeName == "link-entity" ? parent.getAttribute("name") + "." + attributes[i].getAttribute("name") : attributes[i].getAttribute("name"));
    }
    return fields;
}

function Init()
{
    var fields = DataFields();
    for (var i = 0; i < fields.length; i++)
    {
        document.getElementById("dataField").options.add(new Option(fields[i], fields[i]));
        document.getElementById("categoryField").options.add(new Option(fields[i], fields[i]));
    }
}

function GetStepValue()
{
    var value = function (id) { return XmlEscape(document.getElementById(id).value); };
    return "<chart><series type=\"" + value("chartType") + "\" dataSetFields=\"" + XmlEscape(DataFields().join(",")) + "\">" +
        "<DataValues><value fieldname=\"" + value("dataField") + "\" function=\"" + value("dataFunction") + "\" datatype=\"\" /></DataValues>" +
        "<CategoryValues><field>" + value("categoryField") + "</field></CategoryValues>" +
        "<AxisXTitle>" + value("axisXTitle") + "</AxisXTitle><AxisYTitle>" + value("axisYTitle") + "</AxisYTitle></series></chart>";
}

function SetStepValue(xml)
{
    var chart = new DOMParser().parseFromString(xml, "text/xml");
    var text = function (tag) { var node = chart.getElementsByTagName(tag)[0]; return node ? node.textContent : ""; };
    var series = chart.getElementsByTagName("series")[0], data = chart.getElementsByTagName("value")[0];
    document.getElementById("chartType").value = series.getAttribute("type");
    document.getElementById("dataField").value = data.getAttribute("fieldname");
    document.getElementById("dataFunction").value = data.getAttribute("function");
    document.getElementById("categoryField").value = text("field");
    document.getElementById("axisXTitle").value = text("AxisXTitle");
    document.getElementById("axisYTitle").value = text("AxisYTitle");
}
