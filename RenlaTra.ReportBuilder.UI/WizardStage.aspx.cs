/*
 * Chooses which wizard entry page to render for the current user. The user's role privileges are
 * first fetched from CRM and searched for one specific privilege id. Without that id, an error
 * page is shown. If the user has it but the license is invalid, an error page with the license
 * message is shown. Otherwise the wizard page is shown with its script, a loading-image URL, an
 * optional trial notice and captions. Each branch only picks a stylesheet resource and fills in
 * parameters; the shared code at the end then loads that stylesheet and transforms a <root />
 * document into the response.
 */
using RenlaTra.AddOns.Common.CRMServiceLink;
using RenlaTra.ReportBuilder.Library;
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Xsl;

namespace RenlaTra.ReportBuilder.UI
{
    public partial class WizardStage : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Expires = -1;

            // Starts false, so a user whose privilege list lacks the id, or is empty, gets the
            // error page.
            bool canCreateReport = false;

            //Get user privileges
            CrmService service = CRMHelper.InitCrmService();
            RetrieveUserPrivilegesRequest retrieveUserPrivileges = new RetrieveUserPrivilegesRequest();
            // WhoAmI supplies the calling user's id, so the privileges fetched are those of the
            // current user.
            retrieveUserPrivileges.UserId = CRMHelper.WhoAmI(service).UserId;
            RetrieveUserPrivilegesResponse userPrivilegesResponse = (RetrieveUserPrivilegesResponse)service.Execute(retrieveUserPrivileges);

            //Search for privilege create report
            for (int i = 0; i < userPrivilegesResponse.RolePrivileges.Length; i++)
            {
                // The id is compared as text ignoring case, so the mixed-case constant matches
                // whatever letter case the id's string form uses.
                if (userPrivilegesResponse.RolePrivileges[i].PrivilegeId.ToString().Equals("5D7341B2-F571-4b57-B7DA-87E05928B9A7", StringComparison.InvariantCultureIgnoreCase))
                {
                    canCreateReport = true;
                    // Stops at the first match, since one match is enough.
                    break;
                }
            }

            // The license is fetched before branching but is only checked once the privilege test
            // has passed, so missing privileges take precedence over an invalid license.
            License license = LicenseManager.GetLicense("649d12a1-7ada-4ace-aad2-765bd77c0386");

            //Dispay wizard
            Stream manifestResourceStream;
            XsltArgumentList xsltParams = new XsltArgumentList();
            XmlDocument xsltSource = new XmlDocument();
            // param1 and param2 mean different things per stylesheet: here they are the error
            // heading and detail text, while in the wizard branch they are the script and the
            // image URL.
            if (!canCreateReport)
            {
                //Display error message
                manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.ErrorPage.xsl");
                xsltParams.AddParam("caption1", "", Captions.GetCaption("SystemError"));
                xsltParams.AddParam("caption2", "", Captions.GetCaption("wzTitle"));
                xsltParams.AddParam("param1", "", Captions.GetCaption("wzInsufficientPrivileges"));
                xsltParams.AddParam("param2", "", Captions.GetCaption("wzInsufficientPrivilegesDescription"));
                xsltSource.LoadXml("<root />");
            }
            else if (!license.IsValid)
            {
                manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.ErrorPage.xsl");
                xsltParams.AddParam("caption1", "", Captions.GetCaption("SystemError"));
                xsltParams.AddParam("caption2", "", Captions.GetCaption("wzTitle"));
                xsltParams.AddParam("param1", "", Captions.GetCaption("wzInvalidLicense"));
                // The license's own error message becomes the detail text shown to the user.
                xsltParams.AddParam("param2", "", license.ErrorMessage);
                xsltSource.LoadXml("<root />");
            }
            else
            {
                manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.WizardStage.xsl");

                //Add styles
                xsltParams.AddParam("styles", "", Common.GetStylesContent());

                //Add javascript code
                System.IO.Stream manifestScript = Assembly.GetExecutingAssembly().GetManifestResourceStream("RenlaTra.ReportBuilder.UI.wizard.res.WizardStage.js");
                using (System.IO.StreamReader srScript = new System.IO.StreamReader(manifestScript))
                    xsltParams.AddParam("param1", "", srScript.ReadToEnd());

                // GetWebResourceUrl returns a WebResource.axd URL for the embedded image, so the
                // browser can load the gif directly from the assembly.
                xsltParams.AddParam("param2", "", Page.ClientScript.GetWebResourceUrl(this.GetType(), "RenlaTra.ReportBuilder.UI.wizard.res.loading.gif"));

                // watermark text
                if (license.TrialVersion)
                {
                    // A time-limited trial formats the caption with the days left, e.g. 12
                    // replaces {0}. Without a trial, param3 is not passed and the stylesheet
                    // default applies.
                    if (license.TimeLimited)
                    {
                        xsltParams.AddParam("param3", "", string.Format(Captions.GetCaption("wzTrialVersionExpiration"), license.TotalDaysLeft));
                    }
                    else
                    {
                        xsltParams.AddParam("param3", "", Captions.GetCaption("wzTrialVersion"));
                    }
                }

                //Captions
                xsltParams.AddParam("caption1", "", Captions.GetCaption("wzTitle"));
                xsltParams.AddParam("caption2", "", Captions.GetCaption("wzPreview"));
                xsltParams.AddParam("caption3", "", Captions.GetCaption("wzBack"));
                xsltParams.AddParam("caption4", "", Captions.GetCaption("wzNext"));
                xsltParams.AddParam("caption5", "", Captions.GetCaption("wzFinish"));
                xsltParams.AddParam("caption6", "", Captions.GetCaption("wzCancel"));
                xsltParams.AddParam("caption7", "", Captions.GetCaption("wzStepOutOf"));

                xsltSource.LoadXml("<root />");
            }

            // Loading is done after the branches because each branch chooses a different
            // stylesheet stream; the using block disposes the reader once compiling is done.
            XslCompiledTransform xslt = new XslCompiledTransform();
            using (XmlTextReader xslReader = new XmlTextReader(manifestResourceStream))
                xslt.Load(xslReader);
            xslt.Transform(xsltSource.CreateNavigator(), xsltParams, Response.OutputStream);
        }
    }
}
