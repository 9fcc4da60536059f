// The report page: posts the wizard's report parameters to GenerateReport.aspx, in the report frame,
// to render the report, download its RDL or save it to the CRM (SaveReport.aspx asks where).
var saveDialog = null;

// The toolbar's buttons run the script of their "action" attribute through window.execScript.
if (!window.execScript)
    window.execScript = function (code) { return window.eval(code); };

function Init()
{
    var buttons = document.querySelectorAll("[action]");
    for (var i = 0; i < buttons.length; i++)
        buttons[i].action = buttons[i].getAttribute("action");
    GenerateReport();
}

function Submit(download, save, name, id)
{
    var form = document.getElementById("reportForm");
    var query = JSON.parse(sessionStorage.getItem("RenlaTra.ReportBuilder.Query") || "{}");
    form.ReportParams.value = sessionStorage.getItem("RenlaTra.ReportBuilder.ReportParams") || "";
    form.ObjectTypeId.value = query.objectTypeId || "";
    form.DownloadFile.value = download ? "1" : "0";
    form.SaveFile.value = save ? "1" : "0";
    form.ReportName.value = name || "";
    form.ReportID.value = id || "";
    form.submit();
}

function GenerateReport()
{
    DisplayReportGenerator();
    Submit(false, false);
}

function DownloadFile()
{
    Submit(true, false);
}

function SaveFile()
{
    var query = JSON.parse(sessionStorage.getItem("RenlaTra.ReportBuilder.Query") || "{}");
    saveDialog = window.open("SaveReport.aspx?ObjectTypeId=" + encodeURIComponent(query.objectTypeId || ""), "SaveReport", "width=450,height=300");
}

// Called by the save dialog with the new report's name, or an existing report's name and id.
function SaveReportAs(name, id)
{
    Submit(false, true, name, id);
}

// Called by the answer of a save.
function AfterReportSaved()
{
    document.getElementById("generator").style.display = "none";
    document.getElementById("saved").style.display = "";
}

function DisplayReportGenerator()
{
    document.getElementById("saved").style.display = "none";
    document.getElementById("generator").style.display = "";
}

function CloseWindow()
{
    window.close();
}
