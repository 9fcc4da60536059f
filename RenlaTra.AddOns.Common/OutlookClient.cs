/*
 * Reads registry values that describe the local client install, exposes them as read-only
 * properties and, when asked, pulls three files from the web application into the local install
 * folder: a license, the shared config and the current user's settings. The constructor takes the
 * registry subkey name from the assembly name, then calls ParseSystemEnvironment, and only then
 * Sync, so Sync already has the URL, user, org and edition flags. Sync sends the tick values it
 * knows so the server can skip files that have not changed. It copies only non-empty downloads
 * over local files and stores each new Ticks response header back in the registry through
 * SetSychInfo.
 */
using System;
using System.Web;
using System.IO;
using System.Net;
using Microsoft.Win32;

namespace RenlaTra.AddOns.Common
{
	public class OutlookClient
	{
		#region Constructors

		/// <summary>
		/// With an empty name, Split returns one empty element, so registryEntryName is empty too.
		/// </summary>
		public OutlookClient():this(string.Empty, false)
		{
		}

		public OutlookClient(string assemblyName):this(assemblyName, false)
		{
		}

		/// <summary>
		/// A null assemblyName throws from Split before any registry value is read.
		/// </summary>
		public OutlookClient(string assemblyName, bool syncSettings)
		{
			this.assemblyname = assemblyName;
			string[] splitted = assemblyName.Split(new char[]{'.'});
			// The last dot-separated segment names the per-add-on subkey, e.g.
			// "RenlaTra.AddOns.Foo" gives "Foo" and the key Software\RenlaTra\Add-Ons\Foo; a name
			// with no dot is used whole.
			this.registryEntryName = splitted[splitted.Length-1];

			this.ParseSystemEnvironment();
			
			if (syncSettings)
				this.Sync();
		}

		#endregion
	    
		#region Constants

		const string logsource = "OutlookClient" ;

		#endregion

		#region Private Methods

		/// <summary>
		/// If the per-user key is absent, or any read throws, every field keeps its default (false
		/// or null), because the catch swallows all errors.
		/// </summary>
		private void ParseSystemEnvironment()
		{
			try 
			{
				RegistryKey localMachine = Registry.LocalMachine ;
				RegistryKey localMachineKey = localMachine.OpenSubKey("Software\\Microsoft\\MSCRM");

				RegistryKey currentUser = Registry.CurrentUser ;
				RegistryKey currentUserKey = currentUser.OpenSubKey("Software\\Microsoft\\MSCRMClient");

				if (currentUserKey != null)
				{
					// Laptop edition means the per-user key exists while the machine-wide key does
					// not.
					this.isLaptopEdition = localMachineKey == null;
					this.isDesktopEdition = currentUserKey.GetValue("LightClient", "0").ToString() == "1";
					// Convert.ToString turns a missing value into an empty string, so a missing
					// RCOffline counts as offline and Sync then does nothing.
					this.isOnline = Convert.ToString(currentUserKey.GetValue("RCOffline")) == "0";
					this.businessUnitID = Convert.ToString(currentUserKey.GetValue("BusinessId"));
					this.orgID = Convert.ToString(currentUserKey.GetValue("OrgId"));
					this.userID = Convert.ToString(currentUserKey.GetValue("UserId"));
					this.database = currentUserKey.GetValue("database", "").ToString();
					this.metabase = currentUserKey.GetValue("metabase", "").ToString();
					// The raw values are kept as they are, and a copy with the provider segments
					// removed is derived for each.
					this.databaseConnectionString = GetConnectionString(this.database);
					this.metabaseConnectionString = GetConnectionString(this.metabase);
					this.webAppUrl = Convert.ToString(currentUserKey.GetValue("WebAppUrl"));
					this.serverUrl = Convert.ToString(currentUserKey.GetValue("ServerUrl"));
				}
			}
			catch {}
		}

		
		/// <summary>
		/// A missing value reads as "0". If the Add-Ons key is missing, the ticks keep their
		/// current values. A non-numeric value throws, is logged, and stops the reads that come
		/// after it.
		/// </summary>
		private void LoadSychInfo()
		{
			try
			{
				RegistryKey localMachine = Registry.LocalMachine ;
				RegistryKey IKey = localMachine.OpenSubKey("Software\\RenlaTra\\Add-Ons");
				
				if (IKey != null)
				{
					this.ticksConfig = Convert.ToInt64(IKey.GetValue("TicksConfig", "0").ToString());
					this.ticksUser = Convert.ToInt64(IKey.GetValue("TicksUser", "0").ToString());
					IKey.Close();

					// Without a per-add-on subkey, the license ticks reset to 0, so the server is
					// asked for the license without a known version.
					IKey = localMachine.OpenSubKey("Software\\RenlaTra\\Add-Ons\\" + this.registryEntryName);

					if (IKey != null)
					{
						this.ticksLicense = Convert.ToInt64(IKey.GetValue("TicksLicense", "0").ToString());
						IKey.Close();
					}
					else
						this.ticksLicense = 0;
				}
			}
			catch (Exception er)
			{
				Logger.LogErrorMessage("LoadSychInfo: " + er.Message, logsource) ;
			}
		}

		/// <summary>
		/// Opens the keys for writing. A missing per-add-on subkey is not created, so in that case
		/// the license ticks are not saved. Failures are logged and swallowed.
		/// </summary>
		private void SetSychInfo()
		{
			try
			{
				RegistryKey localMachine = Registry.LocalMachine ;
				RegistryKey IKey = localMachine.OpenSubKey("Software\\RenlaTra\\Add-Ons", true);
				
				if (IKey != null)
				{

					IKey.SetValue("TicksConfig", ticksConfig.ToString());
					
					IKey.SetValue("TicksUser", ticksUser.ToString());
					IKey.Close();
					
					IKey = localMachine.OpenSubKey("Software\\RenlaTra\\Add-Ons\\" + this.registryEntryName, true);

					if (IKey != null)
					{
						IKey.SetValue("TicksLicense", ticksLicense.ToString());
						IKey.Close();
					}

				}
			}
			catch (Exception er)
			{
				Logger.LogErrorMessage("SetSychInfo: " + er.Message, logsource) ;
			}
		}

		/// <summary>
		/// Runs only for an online laptop edition. A flag in the ASP.NET cache makes other calls in
		/// the same application return while a sync is in progress. The flag is removed after
		/// success and after failure.
		/// </summary>
		private void Sync()
		{

			if (!isLaptopEdition || !isOnline)
				return;


			string cacheKey = "RenlaTra.AddOns.Common.OfflineFileDownload";
			try
			{
				
				object o = System.Web.HttpContext.Current.Cache[cacheKey];
				if (o != null)
					return;

				System.Web.HttpContext.Current.Cache.Insert(cacheKey, "1");

				WebClient webClient = new WebClient();
				webClient.Credentials = System.Net.CredentialCache.DefaultCredentials ;
				webClient.Headers.Add("user-agent", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.2; .NET CLR 1.0.3705;)");
				
				// The ticks must be loaded before the URLs are built, because they are appended to
				// them.
				this.LoadSychInfo();
				
				// License File
				//
				string url1 = string.Format("{0}/RenlaTra/Common/Page.aspx?sync=lic&assemblyname={1}&userid={2}&orgid={3}", this.webAppUrl, assemblyname, this.userID, this.orgID);
				
				string localLicenseFolderPath = Utils.GetInstalledFolder + "\\" + "Licenses"; 
				if (!Directory.Exists(localLicenseFolderPath))
					Directory.CreateDirectory(localLicenseFolderPath);

				string localLicenseFile = localLicenseFolderPath + "\\" + this.assemblyname + ".lic"; 
				string tempLicenseFile = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache) + "\\" + "4F48AD6A-" + this.assemblyname + ".tmp"; 
				// The ticks go only with the license request when a temp file from an earlier run
				// exists. If the server's file has the same ticks, it sends an empty body, the
				// download is zero bytes, and nothing is copied.
				if (System.IO.File.Exists(tempLicenseFile))
					url1 += "&ticks=" + this.ticksLicense.ToString();
					
				webClient.DownloadFile(url1, tempLicenseFile);

				// A zero-length download means the file has not changed, so the local copy is
				// kept.
				if (System.IO.File.Exists(tempLicenseFile) && (new System.IO.FileInfo(tempLicenseFile)).Length > 0)
					File.Copy(tempLicenseFile, localLicenseFile, true);

				// The server sets Ticks only when it sends content, so the stored value changes
				// only when a new file arrived.
				if (webClient.ResponseHeaders["Ticks"] != null)
					this.ticksLicense = Convert.ToInt64(webClient.ResponseHeaders["Ticks"]);


				// Config File
				//
				string url2 = string.Format("{0}/RenlaTra/Common/Page.aspx?sync=config", this.webAppUrl);

				string localConfigFolderPath = Utils.GetInstalledFolder + "\\" + "Data"; 
				if (!Directory.Exists(localConfigFolderPath))
					Directory.CreateDirectory(localConfigFolderPath);

				string localConfigFile = localConfigFolderPath + "\\" + "Config.dat";
				string tempConfigFile = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache) + "\\" + "3F38AD6A-8E59-4232-ABC1-F6796A485A24.tmp"; 
				// Without a local Config.dat, no ticks are sent, which forces a full download.
				if (System.IO.File.Exists(localConfigFile))
					url2 += "&ticks=" + this.ticksConfig.ToString();
					
				webClient.DownloadFile(url2, tempConfigFile);

				if (System.IO.File.Exists(tempConfigFile) && (new System.IO.FileInfo(tempConfigFile)).Length > 0)
					File.Copy(tempConfigFile, localConfigFile, true);

				if (webClient.ResponseHeaders["Ticks"] != null)
					this.ticksConfig = Convert.ToInt64(webClient.ResponseHeaders["Ticks"]);


				
				// User Settings File
				//
				string url3 = string.Format("{0}/RenlaTra/Common/Page.aspx?sync=user&userid={1}", this.webAppUrl, new Guid(this.userID).ToString());

				// Parsing UserId as a Guid normalises its text form. An empty or malformed UserId
				// throws here, which ends Sync before any ticks are saved.
				string localSettingsFile = Utils.GetInstalledFolder + "Data\\" + new Guid(this.userID).ToString() + ".dat";
				string tempSettingsFile = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache) + "\\" + "F7DD7D1D-719C-4CFA-84E1-851C11DCCBA6.tmp"; 

				if (System.IO.File.Exists(localSettingsFile))
					url3 += "&ticks=" + this.ticksUser.ToString();
					
				webClient.DownloadFile(url3, tempSettingsFile);

				if (System.IO.File.Exists(tempSettingsFile) && (new System.IO.FileInfo(tempSettingsFile)).Length > 0)
					File.Copy(tempSettingsFile, localSettingsFile, true);
			
				if (webClient.ResponseHeaders["Ticks"] != null)
					this.ticksUser = Convert.ToInt64(webClient.ResponseHeaders["Ticks"]);


				// The ticks are saved only after all three downloads succeed. A failure part way
				// leaves the old registry values in place, so the next run asks again.
				this.SetSychInfo();

				System.Web.HttpContext.Current.Cache.Remove(cacheKey);
			}
			catch (Exception er)
			{
				System.Web.HttpContext.Current.Cache.Remove(cacheKey);
				Logger.LogErrorMessage("Sync: " + er.Message, logsource);
			}
		}

		/// <summary>
		/// Keeps every ';'-separated segment whose lowercase text does not begin with "provider",
		/// each with a trailing ';'. For example "Provider=P;Data Source=x;Initial Catalog=y" gives
		/// "Data Source=x;Initial Catalog=y;", and "A;B;" gives "A;B;;". Null input is caught and
		/// gives an empty string.
		/// </summary>
		private string GetConnectionString(string database)
		{
			string result = string.Empty;

			try
			{
				string[] splitted = database.Split(new char[]{';'});
				for (int i = 0; i < splitted.Length; i++)
				{
					if (!splitted[i].ToLower().StartsWith("provider"))
						result += splitted[i] + ";";
				}
			}
			catch {} //Ignore all errors.

			return result;
		}

		#endregion
	      
		#region Properties

		public string WebAppUrl
		{
			get {return this.webAppUrl;}
		}

		public string ServerUrl
		{
			get {return this.serverUrl;}
		}

		public bool IsLaptopEdition
		{ 
			get {return this.isLaptopEdition;}
		}

		public bool IsDesktopEdition
		{ 
			get {return this.isDesktopEdition;}
		}

		public bool IsOnline
		{ 
			get {return this.isOnline;}
		}

		public string UserId
		{ 
			get {return this.userID;}
		}

		public string BusinessUnitID
		{ 
			get {return this.businessUnitID;}
		}

		public string DataBase
		{ 
			get {return this.database;}
		}

		public string DataBaseConnectionString
		{ 
			get {return this.databaseConnectionString;}
		}

		public string MetaBase
		{ 
			get {return this.metabase;}
		}

		public string MetaBaseConnectionString
		{ 
			get {return this.metabaseConnectionString;}
		}

		public string OrgID
		{ 
			get {return this.orgID;}
		}

		#endregion

		#region Variables

		private bool isLaptopEdition = false;
		private bool isDesktopEdition = false;
		private bool isOnline = false;

		private string assemblyname;
		private string registryEntryName;
		/// <summary>
		/// UTC last-write ticks of the server files, as echoed in its Ticks header; 0 means none is
		/// known.
		/// </summary>
		private long ticksConfig;
		private long ticksUser;
		private long ticksLicense;

		private string webAppUrl;
		private string serverUrl;
		private string userID;
		private string businessUnitID;
		private string database;
		private string databaseConnectionString;
		private string metabase;
		private string metabaseConnectionString;
		private string orgID;
		
		#endregion      
	}
}
