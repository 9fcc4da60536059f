/*
 * Decides whether an add-on assembly may run by decrypting its .lic file from the installed
 * Licenses folder and checking its terms against the current environment. GetPurchasedLicenseCount
 * decrypts and parses the file and fills the shared fields licenseType, outlookClient, timeLimit
 * and licenseContent. It keys the file by organization name on a server, or by user and
 * organization ID segments on the Outlook laptop edition, and caches the result until the file
 * changes. Validate calls it, then ResolveTimeLimit, then judges the time limit, the client
 * edition, or purchased against CRM-granted seats. GetOutlookOfflineLicense re-encrypts the stored
 * license XML for a given user and organization.
 */
#region

using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.Services.Protocols;
using System.Xml;
using RenlaTra.AddOns.Common.CRMServiceLink;
using Microsoft.Crm.Platform.Proxy;
using Microsoft.Win32;

#endregion

namespace RenlaTra.AddOns.Common
{
	/// <summary>
	///     License Manager
	/// </summary>
	public partial class License
	{
		#region Constructors/Destructors

		/// <summary>
		///     Constrcutor
		/// </summary>
		/// <param name="assemblyName"></param>
		public License(string assemblyName)
		{
			this.assemblyname = assemblyName;
			// The path is fixed at construction. It is the file that DecryptLicenseFile reads and
			// the cache dependency that evicts the stored license data when the file changes.
			licFilePath = string.Format("{0}Licenses\\{1}.lic", Utils.GetInstalledFolder, assemblyName);
		}

		#endregion

		#region Methods

		/// <summary>
		///     Validate the license.
		/// </summary>
		/// <returns>True if license is valid.</returns>
		public bool Validate()
		{
			// Starts false, so a missing file, any rejected check or any exception caught below
			// yields an invalid result.
			bool valid = false;
			try
			{
				cOutlookClient = new OutlookClient(assemblyname, true);

				if (!File.Exists(licFilePath))
				{
					Logger.LogMessage(string.Format("License file {0} not found.", licFilePath), logsource,
					                  EventLogEntryType.Warning);
				}
				else
				{
					int granedLicenceCount;

					// Must run first because it fills the fields read by IsTimeLimited and the
					// outlookClient checks. Exceptions other than SOAP faults, such as a file that
					// cannot be decrypted, come out of it and land in the catch below.
					int purchasedLicenseCount = GetPurchasedLicenseCount();
					ResolveTimeLimit();

					// Time-limited licenses skip the seat count. On the laptop edition they also
					// need the OutlookClient flag.
					if (IsTimeLimited) //Time trial user
					{
						if (cOutlookClient.IsLaptopEdition)
						{
							if (!outlookClient)
							{
								Logger.LogMessage("Current license file does not support Outlook laptop version (time limited).",
								                  logsource, EventLogEntryType.Warning);
							}
							else if (IsTimeLimitExpired)
							{
								Logger.LogMessage("The current license file has expired. ", logsource,
								                  EventLogEntryType.Warning);
							}
							else
							{
								valid = true;
							}
						}
						else if (IsTimeLimitExpired)
						{
							Logger.LogMessage("The current license file has expired. ", logsource, EventLogEntryType.Warning);
						}
						else
						{
							valid = true;
						}
					}
					else if (cOutlookClient.IsLaptopEdition)
					{
						// Without a time limit, the laptop edition is accepted on the
						// OutlookClient flag alone, with no seat count.
						if (!outlookClient)
						{
							Logger.LogMessage("Current license file does not support Outlook laptop version.", logsource,
							                  EventLogEntryType.Warning);
						}
						else
						{
							valid = true;
						}
					}
					else
					{
						// Server case: valid when the file's Total covers the seats CRM reports as
						// granted. For example, Total 30 with 25 granted passes, equal counts
						// pass, and Total 25 with 30 granted is logged and rejected.
						granedLicenceCount = GetGrantedLicenseCount();
						if (purchasedLicenseCount < granedLicenceCount)
						{
							Logger.LogMessage(
								string.Format(
									"Invalid license file for {0}. Reason - granted license count ({1}), total purchased license count ({2}).",
									assemblyname, granedLicenceCount, purchasedLicenseCount), logsource, EventLogEntryType.Warning);
						}
						else
						{
							valid = true;
						}
					}
				}
			}
			catch (Exception exc)
			{
				// Any exception, including the "Invalid license file" ones thrown by
				// GetPurchasedLicenseCount, is logged and leaves valid false.
				Logger.LogErrorMessage(string.Format("Invalid license file for {0}.\nReason: {1}", assemblyname, exc.Message),
				                       logsource);
			}

			return valid;
		}

		/// <summary>
		///     Gets Outlook Client offline license.
		/// </summary>
		/// <param name="userid">User ID.</param>
		/// <param name="orgid">Organization ID.</param>
		/// <returns>Base64 text of the offline license.</returns>
		public string GetOutlookOfflineLicense(string userid, string orgid)
		{
			string base64License = string.Empty;
			if (File.Exists(licFilePath))
			{
				// Called to set licenseContent, the decrypted license XML, from cache or file; the
				// returned count is discarded.
				GetPurchasedLicenseCount(); // Retrieve license options.

				//Create Crypto Stream
				byte[] toEncrypt = Encoding.UTF8.GetBytes(licenseContent);
				var ms = new MemoryStream();

				var des = new DESCryptoServiceProvider();
				// Key and IV are the first GUID segments, eight ASCII characters as DES requires.
				// This matches the laptop branch of GetPurchasedLicenseCount, which decrypts with
				// the user ID segment as key and the organization ID segment as IV.
				des.Key = Encoding.ASCII.GetBytes(GetGUIDEncryptKey(userid));
				des.IV = Encoding.ASCII.GetBytes(GetGUIDEncryptKey(orgid));

				ICryptoTransform encryptor = des.CreateEncryptor();
				var csm = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
				csm.Write(toEncrypt, 0, toEncrypt.Length);
				// FlushFinalBlock writes the padded last block. ToArray below still returns the
				// bytes after the streams are closed.
				csm.FlushFinalBlock();
				csm.Close();
				ms.Close();
				base64License = Convert.ToBase64String(ms.ToArray());
			}

			return base64License;
		}

		/// <summary>
		///     Get the CRM Granted License.
		/// </summary>
		/// <returns>Count of Granted Licenses</returns>
		private static int GetGrantedLicenseCount()
		{
			int result = 0;
			try
			{
				// The key has no assembly name, so all add-ons share one granted count, cached for
				// 15 minutes absolute.
				string cacheKey = "RenlaTra.AddOns.Core.GrantedLicenseCount";
				object cache = HttpContext.Current.Cache[cacheKey];
				if (cache != null)
				{
					result = (int) cache;
				}
				else
				{
					// The organization is found by following the calling user's business unit to
					// its organizationid.
					CrmService service = CrmHelper.InitCrmService();

					//Get Business unit ID.
					WhoAmIResponse whoAmI = CrmHelper.WhoAmI(service);

					var target = new TargetRetrieveBusinessUnit();
					target.EntityId = whoAmI.BusinessUnitId;

					var columns = new ColumnSet();
					columns.Attributes = new[] {"organizationid", "name"};

					var buRequest = new RetrieveRequest();
					buRequest.Target = target;
					buRequest.ColumnSet = columns;

					var buResponse = (RetrieveResponse) service.Execute(buRequest);
					Guid orgid = ((businessunit) buResponse.BusinessEntity).organizationid.Value;
					string orgName = ((businessunit) buResponse.BusinessEntity).name;

					//Get Granted Licenses.
					var request = new RetrieveLicenseCountRequest();
					request.OrganizationId = orgid;
					var retlicensesresponse = (RetrieveLicenseCountResponse) service.Execute(request);
					result = retlicensesresponse.GrantedLicenseCount;
					HttpContext.Current.Cache.Insert(cacheKey, result, null, DateTime.Now.AddMinutes(15), TimeSpan.Zero);
				}
			}
			catch (SoapException soapExc)
			{
				// On a SOAP fault the result stays 0 and nothing is cached, so the next call
				// queries CRM again. Other exceptions propagate to the caller.
				Logger.LogErrorMessage(soapExc.Message, logsource);
			}

			return result;
		}

		/// <summary>
		///     Get the CRM Purchase Licence.
		/// </summary>
		/// <returns>Count of Puchaese Licenses.</returns>
		private int GetPurchasedLicenseCount()
		{
			int result = 0;

			try
			{
				// Cached per assembly until the license file changes, as an ArrayList in fixed
				// order: 0 organization, 1 assembly type, 2 license type, 3 Total, 4 OutlookClient
				// flag, 5 time limit, 6 license XML. The indexed reads below must match the Add
				// calls further down.
				string cacheKey = "RenlaTra.AddOns.Core.PurchasedLicenseCount." + assemblyname;
				object cache = HttpContext.Current.Cache[cacheKey];
				if (cache != null)
				{
					var license = (ArrayList) cache;
					licenseType = license[2].ToString();
					result = (int) license[3];
					outlookClient = (bool) license[4];
					timeLimit = license[5].ToString();
					licenseContent = license[6].ToString(); //Save for offline use.
				}
				else
				{
					var cDocument = new XmlDocument();
					cDocument.XmlResolver = null;

					//Check for license
					cOutlookClient = new OutlookClient();
					string xmlContents;
					if (cOutlookClient.IsLaptopEdition) //Outlook Version
					{
						try
						{
							// Any decryption or XML failure is rethrown as a plain Exception,
							// which this method's SOAP-only catch does not handle.
							xmlContents = DecryptLicenseFile(GetGUIDEncryptKey(cOutlookClient.UserId),
							                                 GetGUIDEncryptKey(cOutlookClient.OrgID));
							cDocument.LoadXml(xmlContents);
						}
						catch
						{
							throw new Exception("Invalid license file. (File - Offline)");
						}
					}
					else
					{
						string orgName = string.Empty;
						// Both branches only find the organization name used as the decryption key
						// below. A false result, including a failed registry read, takes the
						// BizUser path.
						if (IsCrmVersion3)
						{
							CrmService service = CrmHelper.InitCrmService();

							//Get Business unit ID.
							WhoAmIResponse whoAmI = CrmHelper.WhoAmI(service);

							var columns = new ColumnSet();
							columns.Attributes = new[] {"organizationid", "name"};

							var target = new TargetRetrieveBusinessUnit();
							target.EntityId = whoAmI.BusinessUnitId;

							var buRequest = new RetrieveRequest();
							buRequest.Target = target;
							buRequest.ColumnSet = columns;

							var buResponse = (RetrieveResponse) service.Execute(buRequest);
							orgName = ((businessunit) buResponse.BusinessEntity).name;
						}
						else
						{
							//CRM 4.0 online
							string server = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority);
							var bizUser = new BizUser();
							bizUser.Credentials = CredentialCache.DefaultCredentials;
							bizUser.Url = String.Format("{0}/mscrmservices/BizUser.srf", server);
							CUserAuth userAuth = bizUser.WhoAmI();
							var cResult = new XmlDocument();
							cResult.XmlResolver = null;
							cResult.LoadXml(bizUser.RetrieveBusiness(userAuth, userAuth.UserId));
							// The name is taken from the name attribute of the first
							// organizationid element in the returned business XML.
							orgName = cResult.SelectSingleNode(".//organizationid").Attributes["name"].Value;
						}

						//License for special organization license file ?
						try
						{
							// An empty IV argument makes DecryptLicenseFile reuse the key, so the
							// organization name alone decrypts the file.
							xmlContents = DecryptLicenseFile(orgName, string.Empty);
							cDocument.LoadXml(xmlContents);
						}
						catch
						{
							throw new Exception(string.Format("Invalid license file. (Organization: {0})", orgName));
						}
					}

					//Read from the decrypted LicFile
					string assemblyType = cDocument.DocumentElement.SelectSingleNode("AssemblyType").InnerText;
					string org = cDocument.DocumentElement.SelectSingleNode("Organization").InnerText;
					licenseType = cDocument.DocumentElement.SelectSingleNode("LicenseType").InnerText;
					// OutlookClient and TimeLimit are optional. An absent OutlookClient leaves the
					// field at its earlier value, and an absent TimeLimit makes IsTimeLimited
					// false.
					XmlNode node = cDocument.DocumentElement.SelectSingleNode("OutlookClient");
					if (node != null)
					{
						outlookClient = node.InnerText == "1";
					}

					timeLimit = string.Empty;
					node = cDocument.DocumentElement.SelectSingleNode("TimeLimit");
					if (node != null)
					{
						timeLimit = node.InnerText;
					}

					// Total becomes the purchased count. A missing element or non-numeric text
					// throws and reaches Validate's catch.
					result = int.Parse(cDocument.DocumentElement.SelectSingleNode("Total").InnerText);
					var cacheData = new ArrayList();
					cacheData.Add(org);
					cacheData.Add(assemblyType);
					cacheData.Add(licenseType);
					cacheData.Add(result);
					cacheData.Add(outlookClient);
					cacheData.Add(timeLimit);
					cacheData.Add(cDocument.OuterXml);
					HttpContext.Current.Cache.Insert(cacheKey, cacheData, new CacheDependency(licFilePath));
				}
			}
			catch (SoapException soapExc)
			{
				// Only SOAP faults are caught here, and the result then stays 0.
				Logger.LogErrorMessage("GetPurchasedLicenseCount3: " + soapExc.Detail.OuterXml, logsource);
			}

			return result;
		}

		/// <summary>
		///     Identify whether CRM is Version 3.0.
		/// </summary>
		private bool IsCrmVersion3
		{
			get
			{
				var result = false;

				try
				{
					RegistryKey key = Registry.LocalMachine;
					RegistryKey mscrm = key.OpenSubKey("Software\\Microsoft\\MSCRM");
					// A missing key or value throws, which is logged and reported as not version
					// 3. Any version string starting with "3." counts.
					string serverVersion = mscrm.GetValue("CRM_Server_Version").ToString();
					result = serverVersion.StartsWith("3.");
				}
				catch (Exception exc)
				{
					Logger.LogErrorMessage(string.Format("Failed to determine the CRM version. Reason: {0}", exc.Message),
					                       logsource);
				}

				return result;
			}
		}

		/// <summary>
		///     Trim the "{" and the first segment of the GUID string.
		/// </summary>
		/// <param name="guid"></param>
		/// <returns></returns>
		private string GetGUIDEncryptKey(string guid)
		{
			// Drops the first character and keeps the text before the first hyphen, e.g.
			// "{1A2B3C4D-5E6F-...}" gives "1A2B3C4D".
			return guid.Remove(0, 1).Split('-')[0];
		}

		/// <summary>
		///     Decrypt a License File
		/// </summary>
		/// <param name="key">Crytography Key.</param>
		/// <param name="alg">Crytography Alg.</param>
		/// <returns>Decrypted Content</returns>
		private string DecryptLicenseFile(string key, string alg)
		{
			// The file holds the DES ciphertext as Base64 text.
			var read = new StreamReader(licFilePath);
			byte[] toDecrypt = Convert.FromBase64String(read.ReadToEnd());
			read.Close();

			var ms = new MemoryStream();
			var des = new DESCryptoServiceProvider();

			string t_key = key;
			// DES needs an 8-byte key, so longer keys are cut and shorter ones padded with '!'.
			// For example, "Sales" becomes "Sales!!!" and "NorthRegion" becomes "NorthReg". Only
			// the key is adjusted; a non-empty alg must already be 8 ASCII bytes.
			if (t_key.Length > 8)
			{
				t_key = t_key.Substring(0, 8);
			}
			else
			{
				t_key = t_key.PadRight(8, '!');
			}

			if (alg.Length == 0)
			{
				alg = t_key;
			}

			des.Key = Encoding.ASCII.GetBytes(t_key);
			des.IV = Encoding.ASCII.GetBytes(alg);

			ICryptoTransform decryptor = des.CreateDecryptor();
			var csm = new CryptoStream(ms, decryptor, CryptoStreamMode.Write);
			csm.Write(toDecrypt, 0, toDecrypt.Length);
			// A wrong key or IV can make this throw a CryptographicException, which both callers
			// turn into an "Invalid license file" exception.
			csm.FlushFinalBlock();
			csm.Close();
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		#endregion

		#region Properties

		/// <summary>
		///     License Type
		/// </summary>
		public string LicenseType
		{
			get { return licenseType; }
		}

		/// <summary>
		///     Outlook Client?
		/// </summary>
		public bool AllowOutlookClient
		{
			get { return outlookClient; }
		}

		/// <summary>
		///     Gets License File.
		/// </summary>
		public string LicenseFile
		{
			get { return licFilePath; }
		}

		public DateTime TimeLimit
		{
			get { return timeLimitDate; }
		}

		public bool IsTimeLimited
		{
			// A non-empty TimeLimit element in the file marks the license as time-limited.
			get { return timeLimit != null && timeLimit.Length > 0; }
		}

		public bool IsTimeLimitExpired
		{
			// Expired only when the date is before today, so the limit day itself is still valid.
			get { return timeLimitDate.CompareTo(DateTime.Today) < 0; }
		}

		public int TimeLimitDaysLeft
		{
			// Whole days from today: a limit ten days ahead gives 10, and a past limit gives a
			// negative number.
			get { return Convert.ToInt32((timeLimitDate - DateTime.Today).TotalDays); }
		}

		#endregion

		#region Constants

		/// <summary> Logger Source name. </summary>
		private const string logsource = "LicenseManager";

		#endregion

		#region Members

		/// <summary> Add-On Assembly Name</summary>
		private string assemblyname;

		/// <summary> Licene File Path</summary>
		private string licFilePath;

		/// <summary> Outlook Client </summary>
		private OutlookClient cOutlookClient = null;

		/// <summary> License Content </summary>
		private string licenseContent;

		/// <summary>
		///     License Type
		/// </summary>
		private string licenseType;

		/// <summary>
		///     Outlook Client?
		/// </summary>
		private bool outlookClient;

		/// <summary>
		///     License Time Limit
		/// </summary>
		private string timeLimit;

		/// <summary>
		/// Backs TimeLimit and the expiry properties. Validate calls ResolveTimeLimit before
		/// reading them.
		/// </summary>
		private DateTime timeLimitDate;

		#endregion
	}
}
