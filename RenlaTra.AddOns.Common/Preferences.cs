/*
 * Renders the add-on preferences page. It lists every add-on registered with Preferences set to 1,
 * passes that XML through an embedded stylesheet with five localised captions, and streams the
 * result straight into the response. Errors are only logged.
 */
using System.Web;
using System;
using System.Reflection;
using System.Web.UI;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using Microsoft.Win32;

namespace RenlaTra.AddOns.Common
{
	public class Preferences : System.Web.UI.Page
	{
		#region Constants

		const string logsource = "CommonPreferences" ;

		#endregion

		#region Event Handlers

		private void Page_Load(object sender, System.EventArgs e)
		{
			Response.Expires = -1;
			
			try
			{
				XmlDocument data = this.GetValidAddOns();
				
				XslTransform xslt = new XslTransform();
				// The stylesheet document is cached under a name, so later requests reuse it
				// instead of reading the resource again.
				XmlDocument xsltdoc = Utils.GetResourceData(Assembly.GetExecutingAssembly(), "RenlaTra.AddOns.Common.Preferences", "Common.res.Preferences.xsl");
				xslt.Load(xsltdoc, null, null);

				XPathNavigator datanav = data.CreateNavigator();
				XsltArgumentList xslParams = new XsltArgumentList();
		
				//add params, one by one
				Captions captions = new Captions("Common");
				// Parameters are matched to the stylesheet's xsl:param entries by name, in the
				// empty namespace.
				xslParams.AddParam("caption1", "", captions.GetCaption("PreferencesTitle", "Preferences"));
				xslParams.AddParam("caption2", "", captions.GetCaption("PreferencesDialogTitle", "Set RenlaTra AddOns Options"));
				xslParams.AddParam("caption3", "", captions.GetCaption("PreferencesDialogDesc", "Change the settings of a desired add-on to personalize its behaviour."));
				xslParams.AddParam("caption4", "", captions.GetCaption("PreferencesButtonOk", "Ok"));
				xslParams.AddParam("caption5", "", captions.GetCaption("PreferencesButtonCancel", "Cancel"));

				xslt.Transform(datanav, xslParams, HttpContext.Current.Response.OutputStream, new XmlUrlResolver());

			}
			catch (Exception er)
			{
				Logger.LogErrorMessage(er.Message, logsource);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Builds XML such as &lt;AddOns&gt;&lt;AddOn url="/RenlaTra/Foo/Preferences.aspx"
		/// title="…"&gt;Foo&lt;/AddOn&gt;&lt;/AddOns&gt;. A missing Add-Ons key gives an empty
		/// &lt;AddOns /&gt;.
		/// </summary>
		private XmlDocument GetValidAddOns()
		{
			XmlDocument xmlPreferences = new XmlDocument();
			xmlPreferences.LoadXml("<AddOns />");

			RegistryKey localMachine = Registry.LocalMachine ;
			RegistryKey addonsKey = localMachine.OpenSubKey("Software\\RenlaTra\\Add-Ons");

			if (addonsKey != null)
			{
					string[] subKeyNames = addonsKey.GetSubKeyNames();
					foreach (string key in subKeyNames)
					{
						RegistryKey addonKey = addonsKey.OpenSubKey(key);
						// A missing value defaults to "0", so only add-ons whose value is exactly
						// "1" are listed.
						if (addonKey.GetValue("Preferences", "0").ToString().CompareTo("1") == 0)
						{	
							XmlNode newNode = xmlPreferences.DocumentElement.AppendChild(xmlPreferences.CreateElement("AddOn"));
							newNode.InnerText = key;
							string prefUrl = addonKey.GetValue("PreferencesUrl", "").ToString();
							// An empty PreferencesUrl falls back to a path built from the subkey
							// name, e.g. "Foo" gives /RenlaTra/Foo/Preferences.aspx.
							if (prefUrl.Length == 0) //fix up cosmetic issue for addon developers
								prefUrl = string.Format("/RenlaTra/{0}/Preferences.aspx", key);
							newNode.Attributes.SetNamedItem(xmlPreferences.CreateAttribute("url")).Value = prefUrl;
							Captions caption = new Captions(key);
							newNode.Attributes.SetNamedItem(xmlPreferences.CreateAttribute("title")).Value = caption.GetCaption("PreferencesTabName", key);
						}
					}
			}
				
			return xmlPreferences;
		}
	    
		#endregion
	}
}
