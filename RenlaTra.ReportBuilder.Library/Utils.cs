/*
 * Small static helpers used across the library. They load an embedded XML resource into an
 * XmlDocument with optional caching, read the raw request body, and read a node's text with a null
 * guard. They also return the application base folder, which other code prefixes to file paths.
 */
using System;
using System.IO;
using System.Web;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Reflection;

namespace RenlaTra.ReportBuilder.Library
{
    /// <summary>
    /// Utils
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// GetResourceData
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        public static XmlDocument GetResourceData(Assembly assembly, string resourceName)
        {
            return GetResourceData(assembly, null, resourceName);
        }

        /// <summary>
        /// GetResourceData
        /// </summary>
        /// <param name="assembly"></param>
        /// <param name="cacheName"></param>
        /// <param name="resourceName"></param>
        /// <returns></returns>
        public static XmlDocument GetResourceData(Assembly assembly, string cacheName, string resourceName)
        {
            // Caching applies only when cacheName is non-empty. The entry has no expiry or
            // dependency. Every hit returns the same shared XmlDocument instance, so changes made
            // by one caller are seen by the next.
            bool useCache = (cacheName != null && cacheName.Length > 0);
            if (useCache)
            {
                object cache = HttpContext.Current.Cache[cacheName];
                if (cache != null)
                    return (XmlDocument)cache;
            }

            XmlDocument doc = new XmlDocument();
            // An unknown resource name gives a null stream, and the load then throws.
            using (Stream xmlStream = assembly.GetManifestResourceStream(resourceName))
            using (XmlTextReader xmlReader = new XmlTextReader(xmlStream))
                doc.Load(xmlReader);

            if (useCache)
                HttpContext.Current.Cache.Insert(cacheName, doc);

            return doc;
        }

        /// <summary>
        /// GetRequestData
        /// </summary>
        public static string GetRequestData
        {
            get
            {
                //rewind stream position
                HttpContext.Current.Request.InputStream.Position = 0;
                // Because of the rewind, repeated reads return the whole body each time.
                StreamReader reader = new StreamReader(HttpContext.Current.Request.InputStream);
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// GetNodeValue
        /// </summary>
        /// <param name="xn"></param>
        /// <returns></returns>
        public static string GetNodeValue(XmlNode xn)
        {
            // A missing node gives an empty string, never null.
            if (xn == null)
                return string.Empty;
            else
                return xn.InnerText;
        }

        /// <summary>
        /// GetInstalledFolder
        /// </summary>
        public static string GetInstalledFolder
        {
            get
            {
                // Returned unchanged; callers join file names to it by concatenation.
                string appFolder = AppDomain.CurrentDomain.BaseDirectory;
                return appFolder;
            }
        }
    }
}
