// The save dialog: hands the choice (a new report's name, or an existing report's name and id) back
// to the report page that opened it.
function Ok()
{
    var name, id = "";
    if (document.getElementById("saveExisting").checked)
    {
        var list = document.getElementById("reportId");
        if (list.selectedIndex < 0)
            return;
        id = list.value;
        name = list.options[list.selectedIndex].text;
    }
    else
    {
        name = document.getElementById("reportName").value;
        if (name.length == 0)
            return;
    }
    window.opener.SaveReportAs(name, id);
    window.close();
}
