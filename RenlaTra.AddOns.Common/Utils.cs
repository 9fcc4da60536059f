/*
 * Static helpers that load XML embedded resources with optional ASP.NET caching, read a node's
 * text with a null guard, return the raw request body, and read the install folder from the
 * registry.
 */
using System.Web;
using System.Xml;
using System.IO ;
using System.Reflection ;
using System.IO.Compression;
using Microsoft.Win32;

namespace RenlaTra.AddOns.Common
{
	public class Utils
	{
		#region Methods
	    
		public static XmlDocument GetResourceData(Assembly assembly, string resourceName)
		{
			return GetResourceData(assembly, null, resourceName);		
		}

		/// <summary>
		/// With a null or empty cacheName, the resource is parsed on every call. Otherwise every
		/// caller gets back the same cached instance.
		/// </summary>
		public static XmlDocument GetResourceData(Assembly assembly, string cacheName, string resourceName)
		{
			bool useCache = (cacheName != null && cacheName.Length > 0);

			object obj;
			if (useCache)
			{
				obj = HttpContext.Current.Cache[cacheName];
				if (obj != null)
					return (XmlDocument) obj;
			}

			Stream xmlStream = assembly.GetManifestResourceStream(resourceName);
			XmlDocument doc = new XmlDocument();
			doc.Load(new XmlTextReader(xmlStream));
			
			if (useCache)
				HttpContext.Current.Cache.Insert(cacheName, doc);

			return doc;
		}

		public static string GetNodeValue(XmlNode xn)
		{
			// A missing node gives an empty string instead of throwing.
			if (xn == null)
				return string.Empty;
			
			return xn.InnerText;
		}

		#endregion

		#region Properties

		public static string GetRequestData
		{
			get 
			{
				// The position is reset to 0 so the whole body is returned even if the stream was
				// read before.
				HttpContext.Current.Request.InputStream.Position=0;
				StreamReader reader = new StreamReader(HttpContext.Current.Request.InputStream);
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// The registry is read on every access. A missing key or missing InstallPath value throws.
		/// Callers append subfolders directly, e.g. InstallPath + "Data\\Config.dat", so the path
		/// they get depends on whether the stored value ends with a separator.
		/// </summary>
		public static string GetInstalledFolder
		{
			get 
			{
				RegistryKey localMachine = Registry.LocalMachine ;
				using (RegistryKey addOnsKey = localMachine.OpenSubKey("Software\\RenlaTra\\Add-Ons"))
					return addOnsKey.GetValue("InstallPath").ToString();
			}
		}
		#endregion
	}
}
