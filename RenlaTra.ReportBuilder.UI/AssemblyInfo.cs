using System.Web.UI;

// The wizard's images, served through WebResource.axd (blank placeholders).
[assembly: WebResource("RenlaTra.ReportBuilder.UI.wizard.res.rt1.gif", "image/gif")]
[assembly: WebResource("RenlaTra.ReportBuilder.UI.wizard.res.rt2.gif", "image/gif")]
[assembly: WebResource("RenlaTra.ReportBuilder.UI.wizard.res.loading.gif", "image/gif")]
