/*
 * Keeps every add-on's XML settings in one encrypted file: Config.dat, or <userid>.dat for
 * user-specific settings. The file holds Base64 text of DES-encrypted UTF-8 XML shaped like
 * <Settings><Setting addonid="…">…</Setting></Settings>. The decrypted document is cached with a
 * dependency on the file, so Settings instances for the same file share one XmlDocument, and Load
 * and Save lock on it. Save changes that document in place and rewrites the whole file, which also
 * drops the cache entry.
 */
using System;
using System.IO;
using System.Resources;
using System.Web;
using System.Web.Caching;
using System.Web.UI;
using System.Xml;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Crm.Platform.Proxy;

namespace RenlaTra.AddOns.Common
{
	public class Settings
	{
		#region Default Constructors

		public Settings(string addonid):this(addonid, false)
		{}

		/// <summary>
		/// User-specific settings call WhoAmI, so they need a working CRM service. The user id is
		/// added to the cache key, giving each user's document its own entry.
		/// </summary>
		public Settings(string addonid, bool userspecific)
		{
			this.addonid = addonid;
			this.filename = Utils.GetInstalledFolder + "Data"; 

			if (!Directory.Exists(this.filename))
				Directory.CreateDirectory(this.filename);

			if (userspecific)
			{
				string userId = CrmHelper.WhoAmI(CrmHelper.InitCrmService()).UserId.ToString();
				this.filename += "\\" + userId + ".dat";
				this.cacheKey += "." + userId;
			}
			else
				this.filename += "\\Config.dat";	
		}
	    #endregion

		#region Constants

		const string logsource	=	"ConfigManager";
		string cacheKey			=	"RenlaTra.AddOns.GlobalSettings";
		/// <summary>
		/// The ASCII bytes of this 8-character string serve as both the DES key and the IV, and DES
		/// needs 8 bytes for each.
		/// </summary>
		string encryptKey		=	"CRMeXten";

		#endregion

		#region Private Properties

		string addonid;
		string filename;

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns a separate document built from the add-on's Setting content, so changes to it do
		/// not touch the cached copy. An add-on with no Setting gets &lt;Config /&gt;.
		/// </summary>
		public XmlDocument Load()
		{
			XmlDocument result = new XmlDocument();
			XmlDocument globalSettings = this.GetGlobalSettings();

			// The cached document is shared by the requests: Save changes it under the same lock.
			lock (globalSettings)
			{
				// e.g. addonid "Foo" selects Settings/Setting[@addonid='Foo'].
				XmlNode settings = globalSettings.SelectSingleNode(string.Format("Settings/Setting[@addonid='{0}']", this.addonid));
				if (settings != null)
					result.LoadXml(settings.InnerXml);
				else
					result.LoadXml("<Config />");
			}
			
			return result;
		}

		/// <summary>
		/// settings must be a well-formed XML fragment. A Setting element is created the first time
		/// an add-on saves.
		/// </summary>
		public void Save(string settings)
		{   
			XmlDocument globalSettings = this.GetGlobalSettings();
			lock (globalSettings)
			{
				XmlNode addonSettings = globalSettings.SelectSingleNode(string.Format("Settings/Setting[@addonid='{0}']", this.addonid));

				if (addonSettings == null)
				{
					addonSettings = globalSettings.DocumentElement.AppendChild(globalSettings.CreateElement("Setting"));
					addonSettings.Attributes.SetNamedItem(globalSettings.CreateAttribute("addonid")).Value = this.addonid;
				}
				
				// Only the first child is removed, so a Setting written with one root element
				// holds exactly one after the append.
				if (addonSettings.FirstChild != null)
					addonSettings.RemoveChild(addonSettings.FirstChild);

				XmlDocumentFragment settingsContainer = globalSettings.CreateDocumentFragment();
				settingsContainer.InnerXml = settings;
				addonSettings.AppendChild(settingsContainer);
				
				// Rewriting the file ends the cache dependency, so the next GetGlobalSettings
				// decrypts the file again.
				this.EncryptFile(globalSettings);
			}
		}

		#endregion

		#region Private Methods
		
		/// <summary>
		/// If the cache cannot be read or written, for example with no HttpContext, the file is
		/// decrypted on every call. Load failures are logged and rethrown.
		/// </summary>
		private XmlDocument GetGlobalSettings()
		{
			object obj = null;
			try 
			{
				obj = HttpContext.Current.Cache[cacheKey];
			}
			catch {}

			if ( obj != null )
			{
				return (XmlDocument) obj;
			}
			
			XmlDocument globalSettings = new XmlDocument();
			// With no resolver, parsing does not fetch DTDs or other external resources.
			globalSettings.XmlResolver = null;
			try
			{
				string xmlString = this.DecryptFile();
				globalSettings.LoadXml(xmlString);
			}
			catch(Exception er) 
			{
				// The file is left as it is: empty settings written over it would lose all of them.
				Logger.LogErrorMessage(string.Format("Failed to load decrypted data. Reason: {0}", er.Message), logsource);
				throw;
			}

			try
			{
				HttpContext.Current.Cache.Insert(cacheKey, globalSettings, new CacheDependency(this.filename));
			}
			catch {}
			
			return globalSettings;
		}

		/// <summary>
		/// Turns the XML into UTF-8 bytes, encrypts them with DES using the provider's default mode
		/// and padding, and overwrites the file with the Base64 text of the result.
		/// </summary>
		private void EncryptFile(XmlDocument xmlDoc)
		{
			byte[] xmlBytes = Encoding.UTF8.GetBytes(xmlDoc.OuterXml);

			MemoryStream memoryStream = new MemoryStream();
			DESCryptoServiceProvider des = new DESCryptoServiceProvider();
			des.Key = Encoding.ASCII.GetBytes(this.encryptKey) ;
			des.IV = Encoding.ASCII.GetBytes(this.encryptKey);
		
			ICryptoTransform tr = des.CreateEncryptor();
			CryptoStream cryStream = new CryptoStream(memoryStream, tr, CryptoStreamMode.Write);
	
			cryStream.Write(xmlBytes, 0,xmlBytes.Length) ;
			cryStream.FlushFinalBlock();
			cryStream.Close();

			//write the memory stream wrapped in a textwriter
			//we are writing it as a string... as the base64 byte-string
			StreamWriter writer = new StreamWriter(this.filename, false);
			writer.Write(Convert.ToBase64String(memoryStream.ToArray()));
			writer.Close();
		}

		/// <summary>
		/// A missing file gives "&lt;Settings /&gt;", so the first Save creates the root. Bad
		/// Base64 or bad padding throws to GetGlobalSettings.
		/// </summary>
		private string DecryptFile()
		{
			if (File.Exists(this.filename))
			{
				StreamReader reader = new StreamReader(this.filename);
				string content = reader.ReadToEnd();
				reader.Close();
			
				byte[] sourcebytes = Convert.FromBase64String(content);

				MemoryStream memoryStream = new MemoryStream();
				CryptoStream cryStream;
				DESCryptoServiceProvider des = new DESCryptoServiceProvider();
				des.Key = Encoding.ASCII.GetBytes(this.encryptKey) ;
				des.IV = Encoding.ASCII.GetBytes(this.encryptKey);
		
				ICryptoTransform tr = des.CreateDecryptor();
				// Writing the ciphertext through a decrypting stream leaves the plain bytes in
				// memoryStream, and ToArray still works after Close.
				cryStream = new CryptoStream(memoryStream, tr, CryptoStreamMode.Write);
	
				cryStream.Write(sourcebytes, 0,sourcebytes.Length);
				cryStream.FlushFinalBlock();
				cryStream.Close();

				return Encoding.UTF8.GetString(memoryStream.ToArray());
			}
			
			return "<Settings />";
		}

		#endregion
	}
}
