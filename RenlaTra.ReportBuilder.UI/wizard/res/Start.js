// The start page: takes the query that the CRM's query page shows (entity type code, fetch XML,
// layout XML), keeps it for the wizard and opens the wizard stage.
function StartWizard()
{
    var page = document.getElementById("advFind").contentWindow.document;
    var query = {
        objectTypeId: page.getElementById("ObjectTypeCode").value,
        fetchXml: page.getElementById("FetchXml").value,
        layoutXml: page.getElementById("LayoutXml").value
    };
    sessionStorage.setItem("RenlaTra.ReportBuilder.Query", JSON.stringify(query));
    window.location.href = "WizardStage.aspx";
}
