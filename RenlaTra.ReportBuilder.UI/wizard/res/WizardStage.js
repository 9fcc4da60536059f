// The wizard stage: loads the steps one after another in the frame, keeps each step's answer
// (GetStepValue of the step page) and, on Finish, opens the report page with the report parameters.
var steps = 5;
var current = 0;
var answers = [];

function Query()
{
    return JSON.parse(sessionStorage.getItem("RenlaTra.ReportBuilder.Query") || "{}");
}

function XmlEscape(text)
{
    return String(text == null ? "" : text).replace(/&/g, "&amp;").replace(/</g, "&lt;").replace(/>/g, "&gt;").replace(/"/g, "&quot;");
}

function StepUrl(index)
{
    var template = "?Template=" + encodeURIComponent(answers[1] || "");
    switch (index)
    {
        case 0: return "WizardStep1.aspx";
        case 1: return "WizardStep2.aspx?ReportType=" + encodeURIComponent(answers[0]);
        case 2: return "WizardStep3.aspx" + template;
        case 3: return (answers[0] == "2" ? "WizardStep4_2.aspx" : "WizardStep4_1.aspx") + template;
        default: return "WizardStep5.aspx" + template;
    }
}

function LoadStep(index)
{
    current = index;
    document.getElementById("loading").style.display = "";
    document.getElementById("stepFrame").src = StepUrl(index);
    var counter = document.getElementById("stepOutOf");
    counter.innerHTML = "";
    counter.appendChild(document.createTextNode(counter.getAttribute("data-format").replace("{0}", index + 1).replace("{1}", steps)));
    document.getElementById("btnBack").disabled = index == 0;
    document.getElementById("btnNext").disabled = index == steps - 1;
    document.getElementById("btnFinish").disabled = index != steps - 1;
}

function StepLoaded()
{
    document.getElementById("loading").style.display = "none";
    var step = document.getElementById("stepFrame").contentWindow;
    if (answers[current] != null && step.SetStepValue)
        step.SetStepValue(answers[current]);
}

// Keeps the answer of the step shown; false when the step refuses to go on.
function SaveStep()
{
    var step = document.getElementById("stepFrame").contentWindow;
    if (!step.GetStepValue)
        return true;
    var value = step.GetStepValue();
    if (value == null)
        return false;
    if (answers[current] != value)
        answers.length = current + 1; // a changed answer invalidates the steps that depend on it
    answers[current] = value;
    return true;
}

function Next()
{
    if (SaveStep() && current < steps - 1)
        LoadStep(current + 1);
}

function Back()
{
    SaveStep();
    if (current > 0)
        LoadStep(current - 1);
}

// The parameters of GenerateReport.aspx: report type, template, header fields, footer fields, data
// layout, then the query.
function ReportParams()
{
    var query = Query();
    var order = [0, 1, 2, 4, 3];
    var xml = "<ReportParams direction=\"" + (document.documentElement.dir == "rtl" ? "rtl" : "ltr") + "\">";
    for (var i = 0; i < order.length; i++)
    {
        var value = answers[order[i]];
        if (value == null)
            value = (order[i] == 2 || order[i] == 4) ? "<Fields />" : "";
        xml += "<step>" + XmlEscape(value) + "</step>";
    }
    xml += "<grid><FetchXml>" + XmlEscape(query.fetchXml) + "</FetchXml><LayoutXml>" + XmlEscape(query.layoutXml) + "</LayoutXml><SortExpression /></grid>";
    return xml + "</ReportParams>";
}

function Finish()
{
    if (!SaveStep())
        return;
    sessionStorage.setItem("RenlaTra.ReportBuilder.ReportParams", ReportParams());
    window.open("GenerateReport.aspx", "_blank");
}

function Cancel()
{
    window.close();
}
