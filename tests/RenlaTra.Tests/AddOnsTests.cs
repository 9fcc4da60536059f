/*
 * Checks, against the running site, what the RenlaTra add-ons do to a CRM account edit page, to
 * their settings files and to the preferences page. Each test drives the site over HTTP through
 * Site and then reads the side effects: the event log, the nginx access log, files under the
 * add-ons folder and the Mono registry. xUnit builds a new instance for each test and calls
 * Dispose afterwards, so a licence file written by one test does not carry over to the next. The
 * test that switches the CRM version restores version 4 in a finally block, because the other
 * tests expect it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace RenlaTra.Tests
{
    public class AddOnsTests : IDisposable
    {
        const string EditPage = "/sfa/accts/edit.aspx?id=3f2504e0-4f89-11d3-9a0c-0305e82c3301";
        /// <summary>
        /// This is where the add-on looks for its licence, under the add-ons install folder. The
        /// licence test writes it here and Dispose removes it after every test.
        /// </summary>
        readonly string licenseFile = Path.Combine(Site.AddOns, "Licenses", "RenlaTra.AddOns.ClickOnce.lic");

        public void Dispose()
        {
            File.Delete(licenseFile);
        }

        /// <summary>
        /// Reads the log from a byte offset to the end. Take the offset from AccessLogLength before
        /// a request and this returns only the lines logged since then. FileShare.ReadWrite lets
        /// the file open while nginx still holds it for writing.
        /// </summary>
        static string AccessLogSince(long position)
        {
            using (var log = new FileStream(Path.Combine(Site.Run, "nginx", "access.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                log.Position = position;
                return new StreamReader(log).ReadToEnd();
            }
        }

        /// <summary>
        /// The current size in bytes, used as the start offset for AccessLogSince.
        /// </summary>
        static long AccessLogLength()
        {
            return new FileInfo(Path.Combine(Site.Run, "nginx", "access.log")).Length;
        }

        [Fact]
        public void EditPageStaysUnchangedWithoutAValidAddOnLicense()
        {
            string page = Site.GetText(EditPage);
            // With no licence, the stock save handler stays as it is, and neither the extra save
            // button nor the add-on menu is injected.
            Assert.Contains("onclick=\"crmForm.Save();\"", page);
            Assert.DoesNotContain("Save and New", page);
            Assert.DoesNotContain("mnuRenlaTra", page);
            Assert.Contains("RenlaTra.AddOns.ClickOnce.lic not found.", Site.EventLog());
        }

        [Fact]
        public void LicenseThatDoesNotDecryptForTheOrganizationIsRefusedOnBothCrmVersions()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(licenseFile));
            // Eight bytes in valid base64: the file reads, but it cannot decrypt into a licence
            // for the test organization.
            File.WriteAllText(licenseFile, Convert.ToBase64String(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }));
            const string refused = "Invalid license file for RenlaTra.AddOns.ClickOnce.\nReason: Invalid license file. (Organization: RenlaTra Test Organization)";
            try
            {
                foreach (string version in new[] { "4.0.7333.3", "3.0.5300.0" })
                {
                    // Passing true restarts the CRM application, so the next request runs with the
                    // version set here.
                    Site.SetMachineValue(@"Software\Microsoft\MSCRM", "CRM_Server_Version", version, true);
                    // Split yields one more piece than there are matches. For example, a log
                    // holding 2 refusals splits into 3 pieces, and one new refusal makes it 4.
                    // Comparing with before + 1 therefore proves that the request logged exactly
                    // one refusal.
                    int before = Site.EventLog().Split(new[] { refused }, StringSplitOptions.None).Length;
                    long position = AccessLogLength();
                    Assert.DoesNotContain("Save and New", Site.GetText(EditPage));
                    Assert.Equal(before + 1, Site.EventLog().Split(new[] { refused }, StringSplitOptions.None).Length);
                    // CRM 4 asks BizUser for the organization; CRM 3 asks the CRM service for the business unit.
                    string calls = AccessLogSince(position);
                    Assert.Equal(version.StartsWith("4."), calls.Contains("/mscrmservices/BizUser.srf"));
                    Assert.Equal(version.StartsWith("3."), calls.Contains("/mscrmservices/2006/crmservice.asmx"));
                }
            }
            finally
            {
                // This runs even when an assertion fails, so later tests still see CRM 4.
                Site.SetMachineValue(@"Software\Microsoft\MSCRM", "CRM_Server_Version", "4.0.7333.3", true);
            }
        }

        /// <summary>
        /// Runs the built example under Mono with the add-on name and the settings as arguments,
        /// and returns what it prints to standard output. MONO_REGISTRY_PATH points it at the
        /// site's registry folder, and MONO_IOMAP=all lets Mono resolve Windows-style paths
        /// regardless of case. Standard output is read to the end before WaitForExit so that a full
        /// pipe cannot stall the child.
        /// </summary>
        static string RunSettingsExample(string addOn, string settings)
        {
            var start = new ProcessStartInfo("mono", Path.Combine(Site.Run, "..", "examples", "SettingsExample", "bin", "Debug", "net48", "SettingsExample.exe") +
                " " + addOn + " \"" + settings + "\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Site.Run, "registry");
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process example = Process.Start(start))
            {
                string output = example.StandardOutput.ReadToEnd().Trim();
                example.WaitForExit();
                return output;
            }
        }

        [Fact]
        public void SettingsExampleSavesConfigThatPageServesWithItsTicks()
        {
            // The example prints the settings it saved.
            Assert.Equal("<Config><Color>blue</Color></Config>", RunSettingsExample("RenlaTra.AddOns.Test", "<Config><Color>blue</Color></Config>"));
            var response = Site.Get("/RenlaTra/Common/Page.aspx?sync=config");
            // The first fetch returns the file together with a Ticks header. Sending those ticks
            // back returns neither header nor body, because the file has not changed since.
            string ticks = response.Headers.GetValues("Ticks").Single();
            Assert.Equal(File.ReadAllText(Path.Combine(Site.AddOns, "Data", "Config.dat")), response.Content.ReadAsStringAsync().Result);
            var again = Site.Get("/RenlaTra/Common/Page.aspx?sync=config&ticks=" + ticks);
            Assert.False(again.Headers.Contains("Ticks"));
            Assert.Equal("", again.Content.ReadAsStringAsync().Result);

            // A settings file that can't be read, here one cut off while it was written, is left as it is.
            string config = Path.Combine(Site.AddOns, "Data", "Config.dat");
            // The first 12 characters imitate a file that was cut off mid-write. The example for
            // another add-on then prints nothing and leaves the file exactly as it was.
            string partial = File.ReadAllText(config).Substring(0, 12);
            File.WriteAllText(config, partial);
            Assert.Equal("", RunSettingsExample("RenlaTra.AddOns.Other", "<Config />"));
            Assert.Equal(partial, File.ReadAllText(config));
            // Removed so that the other tests start without a saved config.
            File.Delete(config);
        }

        [Fact]
        public void PageServesAUsersFileButNothingOutsideData()
        {
            Directory.CreateDirectory(Path.Combine(Site.AddOns, "Data"));
            File.WriteAllText(Path.Combine(Site.AddOns, "Data", Site.Author + ".dat"), "user settings");
            File.WriteAllText(Path.Combine(Site.AddOns, "outside.dat"), "not to be served");
            var user = Site.Get("/RenlaTra/Common/Page.aspx?sync=user&userid=" + Site.Author);
            Assert.True(user.Headers.Contains("Ticks"));
            Assert.Equal("user settings", user.Content.ReadAsStringAsync().Result);
            // The userid ../outside would point at outside.dat, one folder above Data. An empty
            // answer shows the lookup stays inside Data.
            Assert.Equal("", Site.GetText("/RenlaTra/Common/Page.aspx?sync=user&userid=../outside"));
            // Another user's file is not served to the signed-in user.
            File.WriteAllText(Path.Combine(Site.AddOns, "Data", Site.ReadOnlyUser + ".dat"), "another user's settings");
            Assert.Equal("", Site.GetText("/RenlaTra/Common/Page.aspx?sync=user&userid=" + Site.ReadOnlyUser));
            // No licence file: the licence command serves nothing.
            Assert.Equal("", Site.GetText("/RenlaTra/Common/Page.aspx?sync=lic&assemblyname=RenlaTra.AddOns.ClickOnce&userid={" + Site.Author + "}&orgid={0b6a3f40-8a55-4d2e-9c1e-5f2a7d3b9e10}"));
        }

        [Fact]
        public void PreferencesListsOnlyAddOnsWithPreferences()
        {
            // No restart is needed; the preferences page reads this value on the request.
            Site.SetMachineValue(@"Software\RenlaTra\Add-Ons\Reports", "Preferences", "1", false);
            string page = Site.GetText("/RenlaTra/Common/Preferences.aspx");
            // Mono keeps registry key names in lower case.
            Assert.Contains("<a href=\"/RenlaTra/reports/Preferences.aspx\" target=\"preferences\" id=\"addon_reports\">reports</a>", page, StringComparison.OrdinalIgnoreCase);
            Assert.DoesNotContain("addon_clickonce", page, StringComparison.OrdinalIgnoreCase);
        }
    }
}
