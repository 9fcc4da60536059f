using System.Web.UI;
using RenlaTra.ReportBuilder.Design;

// Templates.GetAll lists only the templates of an assembly that itself carries DesignTemplate.
[assembly: DesignTemplate("RenlaTra.ReportBuilder.Design")]

// The templates' images, served through WebResource.axd (blank placeholders).
[assembly: WebResource("RenlaTra.ReportBuilder.Design.res.img1.gif", "image/gif")]
[assembly: WebResource("RenlaTra.ReportBuilder.Design.res.img2.gif", "image/gif")]
