/*
 * Looks up display text by code in an XML captions file and keeps each loaded file as an
 * XmlDocument in the ASP.NET cache. The one- and two-argument overloads fall through to the
 * three-argument one, using the file name ReportBuilder and an empty fallback. On a cache miss,
 * the file <installed folder><fileName>.xml is loaded if it exists; otherwise the embedded
 * ReportBuilder.xml resource is used. The result is cached against that file path. A code with no
 * matching Caption element yields the fallback value.
 */
using System;
using System.IO;
using System.Web;
using System.Xml;
using System.Xml.XPath;
using System.Reflection;

namespace RenlaTra.ReportBuilder.Library
{
    /// <summary>
    /// Captions
    /// </summary>
    public class Captions
    {
        /// <summary>
        /// GetCaption
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string GetCaption(string code)
        {
            return GetCaption(code, string.Empty);
        }

        /// <summary>
        /// GetCaption
        /// </summary>
        /// <param name="code"></param>
        /// <param name="emptyValue"></param>
        /// <returns></returns>
        public static string GetCaption(string code, string emptyValue)
        {
            return GetCaption("ReportBuilder", code, emptyValue);
        }

        /// <summary>
        /// GetCaption
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="code"></param>
        /// <param name="emptyValue"></param>
        /// <returns></returns>
        public static string GetCaption(string fileName, string code, string emptyValue)
        {
            string caption = emptyValue;
            // A null or empty file name falls back to the same default file the shorter overloads
            // use.
            if (fileName == null || fileName.Length == 0)
                fileName = "ReportBuilder";

            string cacheName = "RenlaTra.ReportBuilder.Captions." + fileName;
            object cache = HttpContext.Current.Cache[cacheName];
            if (cache == null)
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml("<Captions />");

                string captionPath = string.Format("{0}{1}.xml", Utils.GetInstalledFolder, fileName);
                if (File.Exists(captionPath))
                {
                    try
                    {
                        doc.Load(captionPath);
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteWarning(
                            string.Format("Failed to load the captions file: {0}. Reason: {1}",
                                        captionPath, ex.Message));
                    }
                }
                else //load default captions
                {
                    doc = Utils.GetResourceData(Assembly.GetExecutingAssembly(),
                                        "RenlaTra.ReportBuilder.Library.res.ReportBuilder.xml");
                }
                // The dependency on the file path drops the cache entry when that file changes, so
                // the next call reloads it.
                HttpContext.Current.Cache.Insert(cacheName, doc, new System.Web.Caching.CacheDependency(captionPath));
                cache = HttpContext.Current.Cache[cacheName];
            }
            if (cache != null)
            {
                XmlDocument doc = (XmlDocument)cache;
                // Example: code "Save" selects the first Caption element whose code attribute is
                // exactly "Save" and returns its text. With no such element, caption keeps
                // emptyValue.
                XmlNode xn = doc.SelectSingleNode(string.Format("Captions/Caption[@code='{0}']", code));
                if (xn != null)
                {
                    caption = xn.InnerText;
                }
            }
            return caption;
        }
    }
}
