#region

using System.IO;
using System.Web;
using System.Web.Caching;
using System.Xml;

#endregion

namespace RenlaTra.AddOns.Common
{
	/// <summary>
	///     Description of Captions.
	/// </summary>
	public class Captions
	{
		#region Constructors/Destructors

		/// <summary>
		///     Contructor.
		/// </summary>
		/// <param name="assemblyName">Add-On Assembly name.</param>
		public Captions(string assemblyName)
		{
			this.assemblyName = assemblyName;
		}

		#endregion

		#region Methods

		/// <summary>
		///     Gets Add-On assembly captions.
		/// </summary>
		/// <param name="code">Caption Code.</param>
		/// <param name="emptyValue">Default empty.</param>
		/// <returns>Caption.</returns>
		public string GetCaption(string code, string emptyValue)
		{
			var returnStr = emptyValue;

			// Each add-on assembly has its own cache entry, so each captions file is loaded and
			// refreshed separately.
			string cacheKey = string.Format("RenlaTra.AddOns.{0}.Captions", assemblyName);
			object cache = HttpContext.Current.Cache[cacheKey];
			if (cache == null)
			{
				//Read Xml into Cache
				var cDocument = new XmlDocument();
				// With no resolver, external DTDs and entities in the captions file are not
				// fetched.
				cDocument.XmlResolver = null;
				string fpath = string.Format("{0}Captions\\{1}.xml", Utils.GetInstalledFolder, assemblyName);
				if (File.Exists(fpath))
				{
					// On a load failure the cache stays null: emptyValue is returned and the load
					// is tried again on the next call.
					try
					{
						cDocument.Load(fpath);
						// The file dependency evicts the entry when the XML changes, so edits show
						// up without a restart.
						HttpContext.Current.Cache.Insert(cacheKey, cDocument, new CacheDependency(fpath));
						cache = HttpContext.Current.Cache[cacheKey];
					}
					catch
					{
					}
				}
			}

			if (cache != null)
			{
				var document = (XmlDocument) cache;
				XmlNode node = document.SelectSingleNode(string.Format("Captions/Caption[@code='{0}']", code));
				if (node != null)
				{
					returnStr = node.InnerText;
				}
			}

			return returnStr;
		}

		#endregion

		#region Constants

		/// <summary> Log Source Name </summary>
		private const string logsource = "CaptionsManager";

		#endregion

		#region Members

		/// <summary> Add-On Assembly Name </summary> 
		private readonly string assemblyName;

		#endregion
	}
}
