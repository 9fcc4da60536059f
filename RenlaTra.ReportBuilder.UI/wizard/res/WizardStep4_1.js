// Step 4.1: the table's columns. They start from the query's layout; the toolbar adds a calculated
// column, deletes or moves the selected one; each has a title, width (pixels), function (summary),
// grouping, format and expression. The answer is the <grid><row dataSetFields><cell .../></row></grid>
// layout that GenerateReport reads.
var columns = [];
var selected = -1;
var editing = -1;

// The toolbar's buttons run the script of their "action" attribute through window.execScript.
if (!window.execScript)
    window.execScript = function (code) { return window.eval(code); };

function Init()
{
    var buttons = document.querySelectorAll("[action]");
    for (var i = 0; i < buttons.length; i++)
        buttons[i].action = buttons[i].getAttribute("action");
    if (columns.length == 0)
        LoadFromQuery();
    var fields = DataFields(), list = document.getElementById("expressionField");
    for (var j = 0; j < fields.length; j++)
        list.options.add(new Option(fields[j], "Fields!" + fields[j] + ".Value"));
    Render();
}

function Query()
{
    return JSON.parse(sessionStorage.getItem("RenlaTra.ReportBuilder.Query") || "{}");
}

function Parse(xml)
{
    return new DOMParser().parseFromString(xml || "<none />", "text/xml");
}

function XmlEscape(text)
{
    return String(text == null ? "" : text).replace(/&/g, "&amp;").replace(/</g, "&lt;").replace(/>/g, "&gt;").replace(/"/g, "&quot;");
}

// A linked entity's attributes are named after the entity itself (the engine names the join so),
// not after the query's alias.
function FieldName(name, fetch)
{
    var dot = name.indexOf(".");
    if (dot < 0)
        return name;
    var links = fetch.getElementsByTagName("link-entity");
    for (var i = 0; i < links.length; i++)
        if (links[i].getAttribute("alias") == name.substring(0, dot))
            return links[i].getAttribute("name") + name.substring(dot);
    return name;
}

// The fields of the query's data set: the entity's attributes, then the linked entities' ones.
function DataFields()
{
    var fetch = Parse(Query().fetchXml), fields = [];
    var attributes = fetch.getElementsByTagName("attribute");
    for (var i = 0; i < attributes.length; i++)
    {
        var parent = attributes[i].parentNode;
        fields.push(parent.nodeName == "link-entity" ? parent.getAttribute("name") + "." + attributes[i].getAttribute("name") : attributes[i].getAttribute("name"));
    }
    return fields;
}

function LoadFromQuery()
{
    var query = Query(), fetch = Parse(query.fetchXml);
    var cells = Parse(query.layoutXml).getElementsByTagName("cell");
    for (var i = 0; i < cells.length; i++)
    {
        var name = FieldName(cells[i].getAttribute("name"), fetch);
        columns.push({ name: name, title: name, width: cells[i].getAttribute("width") || "100", format: "", expression: "", summary: "", grouping: "0", datatype: "" });
    }
}

function Render()
{
    var rows = document.getElementById("columnRows");
    rows.innerHTML = "";
    for (var i = 0; i < columns.length; i++)
        rows.appendChild(RenderColumn(i));
}

function Cell(row, child)
{
    var td = document.createElement("td");
    td.appendChild(child);
    row.appendChild(td);
    return child;
}

function Bind(input, index, property, value)
{
    input.value = value;
    input.onchange = function () { columns[index][property] = input.type == "checkbox" ? (input.checked ? "1" : "0") : input.value; };
    return input;
}

function RenderColumn(index)
{
    var column = columns[index];
    var row = document.createElement("tr");
    row.id = "column" + index;
    if (index == selected)
        row.className = "selected";
    row.onclick = function () { Select(index); };
    var title = Cell(row, document.createElement("input"));
    title.type = "text";
    Bind(title, index, "title", column.title);
    Bind(Cell(row, document.getElementById("functionTemplate").cloneNode(true)), index, "summary", column.summary).removeAttribute("id");
    var grouping = Cell(row, document.createElement("input"));
    grouping.type = "checkbox";
    grouping.checked = column.grouping == "1";
    Bind(grouping, index, "grouping", "1");
    var width = Cell(row, document.createElement("input"));
    width.type = "text";
    width.size = 5;
    Bind(width, index, "width", column.width);
    Bind(Cell(row, document.getElementById("formatTemplate").cloneNode(true)), index, "format", column.format).removeAttribute("id");
    var expression = Cell(row, document.createElement("a"));
    expression.href = "#";
    expression.appendChild(document.createTextNode(column.expression || "..."));
    expression.onclick = function () { EditExpression(index); return false; };
    return row;
}

function Select(index)
{
    if (selected == index)
        return;
    selected = index;
    var rows = document.getElementById("columnRows").rows;
    for (var i = 0; i < rows.length; i++)
        rows[i].className = i == index ? "selected" : "";
}

function AddColumn()
{
    var number = 1;
    for (var i = 0; i < columns.length; i++)
        if (columns[i].name.indexOf("___expfield") == 0)
            number = Math.max(number, parseInt(columns[i].name.substring(11), 10) + 1);
    columns.push({ name: "___expfield" + number, title: document.getElementById("captionNewColumn").textContent, width: "100", format: "", expression: "", summary: "", grouping: "0", datatype: "string" });
    selected = columns.length - 1;
    Render();
    EditExpression(selected);
}

function DeleteColumn()
{
    if (selected < 0 || selected >= columns.length)
        return;
    columns.splice(selected, 1);
    selected = Math.min(selected, columns.length - 1);
    Render();
}

function MoveColumn(up)
{
    var other = up ? selected - 1 : selected + 1;
    if (selected < 0 || other < 0 || other >= columns.length)
        return;
    var column = columns[selected];
    columns[selected] = columns[other];
    columns[other] = column;
    selected = other;
    Render();
}

function EditExpression(index)
{
    editing = index;
    document.getElementById("expressionValue").value = columns[index].expression;
    document.getElementById("expressionDataType").value = columns[index].datatype || "string";
    document.getElementById("expressionEditor").style.display = "";
}

function AppendField()
{
    var value = document.getElementById("expressionValue");
    value.value += document.getElementById("expressionField").value;
}

function CloseExpression(keep)
{
    if (keep && editing >= 0)
    {
        columns[editing].expression = document.getElementById("expressionValue").value;
        if (columns[editing].name.indexOf("___expfield") == 0)
            columns[editing].datatype = document.getElementById("expressionDataType").value;
        Render();
    }
    editing = -1;
    document.getElementById("expressionEditor").style.display = "none";
}

function GetStepValue()
{
    var xml = "<grid><row dataSetFields=\"" + XmlEscape(DataFields().join(",")) + "\">";
    for (var i = 0; i < columns.length; i++)
    {
        var c = columns[i];
        xml += "<cell name=\"" + XmlEscape(c.name) + "\" title=\"" + XmlEscape(c.title) + "\" width=\"" + XmlEscape(c.width) +
            "\" format=\"" + XmlEscape(c.format) + "\" expression=\"" + XmlEscape(c.expression) + "\" summary=\"" + XmlEscape(c.summary) +
            "\" grouping=\"" + XmlEscape(c.grouping) + "\" datatype=\"" + XmlEscape(c.datatype) + "\" />";
    }
    return xml + "</row></grid>";
}

function SetStepValue(value)
{
    var cells = Parse(value).getElementsByTagName("cell");
    columns = [];
    for (var i = 0; i < cells.length; i++)
        columns.push({ name: cells[i].getAttribute("name"), title: cells[i].getAttribute("title"), width: cells[i].getAttribute("width"),
            format: cells[i].getAttribute("format"), expression: cells[i].getAttribute("expression"), summary: cells[i].getAttribute("summary"),
            grouping: cells[i].getAttribute("grouping"), datatype: cells[i].getAttribute("datatype") });
    Render();
}
