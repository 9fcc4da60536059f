/*
 * Tests the report builder's wizard page against different license-file states and user
 * privileges. Each test writes or omits a license file at one fixed path, fetches the page through
 * the Site helper and checks the error text. Dispose removes that file and signs the author back
 * in, so each test starts without a license file.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using Xunit;

namespace RenlaTra.Tests
{
    public class WizardStageTests : IDisposable
    {
        readonly string licenseFile = Path.Combine(Site.Root, "ReportBuilder", "test.lic");

        /// <summary>
        /// xUnit calls this after each test on a fresh instance, so a file saved by one test does
        /// not leak into the next.
        /// </summary>
        public void Dispose()
        {
            File.Delete(licenseFile);
            Site.SignIn(Site.Author);
        }

        static XmlDocument LicenseFile()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<License><Product>649d12a1-7ada-4ace-aad2-765bd77c0386</Product><Type>full</Type>" +
                        "<Organization>RenlaTra Test Organization</Organization><TotalUsers>100</TotalUsers></License>");
            return doc;
        }

        [Fact]
        public void AuthorWithoutLicenseFileGetsInvalidLicensePage()
        {
            Site.SignIn(Site.Author);
            string page = Site.GetText("/ReportBuilder/WizardStage.aspx");
            Assert.Contains("Invalid license", page);
            Assert.Contains("License file was not found in folder: ", page);
        }

        [Fact]
        public void UnsignedLicenseFileIsRefused()
        {
            LicenseFile().Save(licenseFile);
            Assert.Contains("Invalid license file (no signature found).", Site.GetText("/ReportBuilder/WizardStage.aspx"));
        }

        [Fact]
        public void LicenseFileSignedByAnotherKeyIsRefused()
        {
            XmlDocument doc = LicenseFile();
            // A freshly generated RSA key that the site cannot expect, so the signature is
            // well-formed but should not verify.
            var signed = new SignedXml(doc) { SigningKey = new RSACryptoServiceProvider(1024) };
            // An empty URI signs the whole document, and the enveloped transform leaves out the
            // Signature element appended below.
            var reference = new Reference("");
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signed.AddReference(reference);
            signed.ComputeSignature();
            doc.DocumentElement.AppendChild(doc.ImportNode(signed.GetXml(), true));
            doc.Save(licenseFile);
            Assert.Contains("Invalid license file (invalid signature).", Site.GetText("/ReportBuilder/WizardStage.aspx"));
        }

        [Fact]
        public void UserWithoutCreateReportPrivilegeGetsInsufficientPrivilegesPage()
        {
            Site.SignIn(Site.ReadOnlyUser);
            string page = Site.GetText("/ReportBuilder/WizardStage.aspx");
            Assert.Contains("Insufficient privileges", page);
            // No license file exists here, so this passes only if the privilege check is reported
            // instead of the license error.
            Assert.DoesNotContain("Invalid license", page);
        }
    }
}
