/*
 * Validates a product license read from a signed XML .lic file in the application folder and
 * checks it against the live Microsoft CRM organization. GetLicense first returns any License
 * cached under the product id. Otherwise it picks the first .lic file whose Product element
 * matches, verifies the file's XML signature with an RSA public key from an embedded resource, and
 * copies the license fields into a License value. It then compares those fields with CRM data.
 * InitCrmData stores the organization id and name in static fields, and the license count methods
 * read that id, so InitCrmData must run before them, as it does inside GetLicense. Only a fully
 * valid license is cached, for at most one hour or until its file changes.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Caching;
using System.Xml;
using System.Xml.XPath;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

using RenlaTra.AddOns.Common.CRMServiceLink;

namespace RenlaTra.ReportBuilder.Library
{
    /// <summary>
    /// License
    /// </summary>
    public struct License
    {
        /// <summary>
        /// These backing fields stay at their defaults until GetLicense fills them from a file
        /// whose signature passed. A failure before that point leaves everything except
        /// errorMessage unset.
        /// </summary>
        string licenseType;
        string productID;
        string orgName;
        int totalUsers;
        bool timeLimited;
        DateTime timeLimit;
        int totalDaysLeft;
        bool trialVersion;
        bool isValid;
        string errorMessage;

        public string LicenseType
        {
            set { licenseType = value; }
            get { return licenseType; }
        }

        public string ProductID
        {
            set { productID = value; }
            get { return productID; }
        }

        public string Organization
        {
            set { orgName = value; }
            get { return orgName; }
        }

        public int TotalUsers
        {
            set { totalUsers = value; }
            get { return totalUsers; }
        }

        public bool TimeLimited
        {
            set { timeLimited = value; }
            get { return timeLimited; }
        }

        public DateTime TimeLimit
        {
            set { timeLimit = value; }
            get { return timeLimit; }
        }

        public int TotalDaysLeft
        {
            set { totalDaysLeft = value; }
            get { return totalDaysLeft; }
        }

        public bool TrialVersion
        {
            // Computed, not stored: true only when the Type text equals this fixed value exactly,
            // using an ordinal, case-sensitive comparison.
            get { return licenseType.Equals("7373cb5f-866a-40aa-b253-5e4e0906e011"); }
        }

        public bool IsValid
        {
            set { isValid = value; }
            get { return isValid; }
        }

        public string ErrorMessage
        {
            set { errorMessage = value; }
            get { return errorMessage; }
        }
    }

    /// <summary>
    /// LicenseManager
    /// </summary>
    public class LicenseManager
    {
        /// <summary>
        /// Filled by InitCrmData and read by the license count methods and by the organization
        /// check in GetLicense. They are static, so all callers share them.
        /// </summary>
        static string crmorgname;
        static Guid crmorgid;

        /// <summary>
        /// InitCrmData
        /// </summary>
        static void InitCrmData()
        {
            CrmService crm = CRMHelper.InitCrmService();
            //===================================================
            // get the reference the system user information
            //===================================================
            WhoAmIResponse who = CRMHelper.WhoAmI(crm);
            TargetRetrieveSystemUser target = new TargetRetrieveSystemUser();
            target.EntityId = who.UserId;
            RetrieveRequest sysUserRequest = new RetrieveRequest();
            sysUserRequest.Target = target;
            // Only organizationid is requested. Its value is reused below as the id for the
            // organization retrieve.
            sysUserRequest.ColumnSet = new ColumnSet { Attributes = new string[] { "organizationid" } };
            RetrieveResponse sysUserRetrieve = (RetrieveResponse)crm.Execute(sysUserRequest);
            systemuser sysUser = (systemuser)sysUserRetrieve.BusinessEntity;
            crmorgid = sysUser.organizationid.Value;
            //===================================================
            //===================================================
            // get the reference organization information
            //===================================================
            TargetRetrieveOrganization target2 = new TargetRetrieveOrganization();
            target2.EntityId = sysUser.organizationid.Value;
            // The same request object is reused with a new target and column set to fetch the
            // organization name.
            sysUserRequest.Target = target2;
            sysUserRequest.ColumnSet = new ColumnSet { Attributes = new string[] { "name" } };
            RetrieveResponse orgRetrieve = (RetrieveResponse)crm.Execute(sysUserRequest);
            organization org = (organization)orgRetrieve.BusinessEntity;
            crmorgname = org.name;
        }

        /// <summary>
        /// GetCrmAvailableLicenseCount
        /// </summary>
        /// <returns></returns>
        public static int GetCrmAvailableLicenseCount()
        {
            CrmService crm = CRMHelper.InitCrmService();
            RetrieveLicenseCountRequest availableLicRequest = new RetrieveLicenseCountRequest();
            // Uses the id stored by InitCrmData, so the result is only meaningful after that
            // method has run.
            availableLicRequest.OrganizationId = crmorgid;
            RetrieveLicenseCountResponse licResp = 
                (RetrieveLicenseCountResponse)crm.Execute(availableLicRequest);
            return licResp.AvailableCount;
        }

        /// <summary>
        /// GetCrmGrantedLicenseCount
        /// </summary>
        /// <returns></returns>
        public static int GetCrmGrantedLicenseCount()
        {
            CrmService crm = CRMHelper.InitCrmService();
            RetrieveLicenseCountRequest availableLicRequest = new RetrieveLicenseCountRequest();
            availableLicRequest.OrganizationId = crmorgid;
            RetrieveLicenseCountResponse licResp = 
                (RetrieveLicenseCountResponse)crm.Execute(availableLicRequest);
            // Same request as GetCrmAvailableLicenseCount; only the returned field differs.
            return licResp.GrantedLicenseCount;
        }

        /// <summary>
        /// GetLicense
        /// </summary>
        /// <param name="productID"></param>
        public static License GetLicense(string productID)
        {
            #region Cache the license information
            // The cache key is the product id itself, and only valid licenses are ever inserted. A
            // hit therefore means a license that passed every check.
            object cache = HttpContext.Current.Cache[productID];
            if (cache != null)
            {
                return (License)cache;
            }
            #endregion

            License lic;
            lic = new License();

            XmlDocument licDoc = new XmlDocument();
            licDoc.XmlResolver = null;
            bool licFound = false;
            string licPath = string.Empty;

            #region Load the license file
            DirectoryInfo dirInfo = new DirectoryInfo(Utils.GetInstalledFolder);
            // Files that fail to load, or that lack a matching Product element, are skipped
            // silently. The loop stops at the first match, so when several files match, the one
            // used depends on enumeration order.
            FileInfo[] fileInfoList = dirInfo.GetFiles("*.lic");
            foreach (FileInfo fileInfo in fileInfoList)
            {
                try
                {
                    licDoc.Load(fileInfo.FullName);
                    XmlNode xp = licDoc.DocumentElement.SelectSingleNode("Product");
                    if (xp != null && xp.InnerText.Equals(productID))
                    {
                        licPath = fileInfo.FullName;
                        licFound = true;
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }
            #endregion

            if (licFound)
            {
                bool validLicense = false;

                #region Validate the license signature
                // The public key comes from an embedded resource in RSA key XML form. It is used
                // here only to verify, never to sign.
                XmlDocument pkDoc = Utils.GetResourceData(Assembly.GetExecutingAssembly(), "RenlaTra.ReportBuilder.Library.res.pk.xml");
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(pkDoc.OuterXml);

                SignedXml signedXml = new SignedXml(licDoc);
                bool signatureLoaded = false;
                try
                {
                    // A missing or malformed Signature element in the XML-DSig namespace makes
                    // LoadXml throw. That exception is caught and reported as no signature found.
                    XmlNode xn =
                        licDoc.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#")[0];
                    signedXml.LoadXml((XmlElement)xn);
                    signatureLoaded = true;
                }
                catch
                {
                    lic.ErrorMessage = "Invalid license file (no signature found).";
                }

                // CheckSignature is only reached when the signature loaded, so at most one of the
                // two error messages is set here.
                if (signatureLoaded && signedXml.CheckSignature(rsa))
                {
                    validLicense = true;
                }
                else if (signatureLoaded)
                {
                    lic.ErrorMessage = "Invalid license file (invalid signature).";
                }
                #endregion

                if (validLicense)
                {
                    #region If license signature is valid, then check for expiration date
                    // Only direct children of the root with these names are read. Other elements
                    // are ignored, and a missing element leaves its field at the default.
                    foreach (XmlNode n in licDoc.DocumentElement.ChildNodes)
                    {
                        switch (n.Name)
                        {
                            case "Product":
                                lic.ProductID = n.InnerText;
                                break;
                            case "Type":
                                lic.LicenseType = n.InnerText;
                                break;
                            case "Organization":
                                lic.Organization = n.InnerText;
                                break;
                            case "TotalUsers":
                                // Convert.ToInt32 and DateTime.Parse throw on malformed text and
                                // are not caught here. Such a file makes GetLicense throw after
                                // its signature has passed.
                                lic.TotalUsers = Convert.ToInt32(n.InnerText);
                                break;
                            case "ExpiresOn":
                                lic.TimeLimited = true;
                                lic.TimeLimit = DateTime.Parse(n.InnerText);

                                // Days counts whole days and truncates. For example, an ExpiresOn
                                // of today+10 gives 10, today gives 0 (still valid), and yesterday
                                // gives -1, which fails the check below.
                                TimeSpan ts = lic.TimeLimit - DateTime.Today;
                                lic.TotalDaysLeft = ts.Days;
                                break;
                        }
                    }
                    bool validConfig = true;

                    // Must run before GetCrmGrantedLicenseCount, which reads the organization id
                    // this call stores.
                    InitCrmData();

                    // The organization name must match exactly, including case and spacing.
                    if (lic.Organization != crmorgname)
                    {
                        lic.ErrorMessage = 
                            "License organization name does not match the Microsoft CRM organization name";
                        validConfig = false;
                    }
                    // Example: 30 granted CRM licenses against a TotalUsers of 25 fails, while 25
                    // against 25 passes. A file without TotalUsers leaves 0, so any granted
                    // license fails.
                    if (GetCrmGrantedLicenseCount() > lic.TotalUsers)
                    {
                        lic.ErrorMessage = 
                            "The number of granted Microsoft CRM licenses is greater than the Report Builder purchased licenses";
                        validConfig = false;
                    }
                    // Each failing check overwrites ErrorMessage. When several checks fail, the
                    // caller sees only the last one, so expiry takes precedence.
                    if (lic.TotalDaysLeft < 0)
                    {
                        lic.ErrorMessage = 
                            string.Format("The license file has expired on {0}", lic.TimeLimit.ToShortDateString());
                        validConfig = false;
                    }
                    if (validConfig)
                    {
                        #region Cache the license information
                        lic.IsValid = true;
                        // The entry expires one hour after insertion, or earlier if the license
                        // file changes. TimeSpan.Zero disables sliding expiration.
                        HttpContext.Current.Cache.Insert(productID,
                                                        lic,
                                                        new CacheDependency(licPath),
                                                        DateTime.Now.AddHours(1),
                                                        TimeSpan.Zero);
                        #endregion
                    }
                    else
                    {
                        Logger.WriteWarning(lic.ErrorMessage);
                    }
                    #endregion
                }
                else
                {
                    Logger.WriteWarning(lic.ErrorMessage);
                }
            }
            else
            {
                // No file matched, so the returned License has IsValid false and only this message
                // set. Nothing is logged in this branch.
                lic.ErrorMessage = string.Format("License file was not found in folder: {0}", Utils.GetInstalledFolder); ;
            }

            return lic;

        }
    }
}
