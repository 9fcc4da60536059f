using System;
using Microsoft.Win32;

namespace RenlaTra.ReportBuilder.Library
{
    /// <summary>
    /// Class used to access CRM properties from windows registry
    /// </summary>
    public class CrmRegistry
    {
        /// <summary>
        /// Return the root registry key for Microsoft CRM
        /// </summary>
        /// <returns>registry key</returns>
        private static RegistryKey GetMSCRMEntry()
        {
            RegistryKey localMachine = Registry.LocalMachine;
            // Returns null when the CRM key is missing, and every property below then throws
            // NullReferenceException. The key is opened once and kept for every later read.
            if (mscrmEntry == null)
                mscrmEntry = localMachine.OpenSubKey(@"Software\Microsoft\MSCRM");
            return mscrmEntry;
        }

        private static RegistryKey mscrmEntry;

        private static RegistryKey GetRenlaTraEntry()
        {
            RegistryKey localMachine = Registry.LocalMachine;
            return localMachine.OpenSubKey(@"Software\\RenlaTra\\Add-Ons");
        }

        /// <summary>
        /// ParseConnectionString
        /// </summary>
        /// <param name="database"></param>
        /// <returns></returns>
        static string ParseConnectionString(string database)
        {
            string connectionString = string.Empty;

            try
            {
                // Removes every "Provider=..." entry and re-appends ";" after each remaining part,
                // so "Provider=X;Data Source=s" becomes "Data Source=s;".
                string[] dbProperties = database.Split(';');
                for (int i = 0; i < dbProperties.Length; i++)
                {
                    // Matches any part whose lowercased text starts with "provider", including
                    // ones with leading spaces removed or not.
                    if (!dbProperties[i].ToLower().StartsWith("provider"))
                    {
                        connectionString += dbProperties[i] + ";";
                    }
                }
            }
            catch
            {
                //do nothing
            }
            return connectionString;
        }

        /// <summary>
        /// Return the path where Microsoft CRM was installed
        /// </summary>
        public static string WebSitePath
        {
            get
            {
                return GetMSCRMEntry().GetValue("WebSitePath", string.Empty).ToString();
            }
        }

        /// <summary>
        /// Return SQL Reporting Services server url
        /// </summary>
        public static string SqlRSServerUrl
        {
            get
            {
                return GetMSCRMEntry().GetValue("SQLRSServerURL", string.Empty).ToString();
            }
        }

        /// <summary>
        /// Return the Microsoft Server url where Microsoft CRM was installed
        /// </summary>
        public static string ServerUrl
        {
            get
            {
                return GetMSCRMEntry().GetValue("ServerUrl", string.Empty).ToString();
            }
        }

        /// <summary>
        /// Return the connection string used to connect Microsoft CRM database
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                // The "database" value has no default, so this throws when the value is absent
                // from the registry.
                return CrmRegistry.ParseConnectionString(GetMSCRMEntry().GetValue("database").ToString());
            }
        }

        /// <summary>
        /// Return the connection string used to connect Microsoft CRM metabase database
        /// </summary>
        public static string MetabaseConnectionString
        {
            get
            {
                return CrmRegistry.ParseConnectionString(GetMSCRMEntry().GetValue("metabase").ToString());
            }
        }

        /// <summary>
        /// Return the value telling if Report Schedule Add-On was installed or not
        /// </summary>
        public static bool IsReportScheduleInstalled
        {
            get
            {
                // Only the exact string "1" counts as installed; a missing value defaults to "0".
                return GetMSCRMEntry().GetValue("ReportScheduleAddOnInstalled", "0").ToString() == "1";
            }
        }

        /// <summary>
        /// Return a custom property from registry.
        /// Custom properties are defined by users (IT Administrators for Microsoft CRM)
        /// </summary>
        /// <param name="key">custom property key</param>
        /// <returns>registry value</returns>
        public static string GetPropertyValue(string key)
        {
            return GetPropertyValue(key, string.Empty);
        }

        /// <summary>
        /// Return a custom property from registry.
        /// Custom properties are defined by users (IT Administrators for Microsoft CRM)
        /// </summary>
        /// <param name="key">custom property key</param>
        /// <param name="defaultValue">custom property default value</param>
        /// <returns>registry value</returns>
        public static string GetPropertyValue(string key, string defaultValue)
        {
            // Custom properties are read from the CRM key, not from the add-on key.
            return GetMSCRMEntry().GetValue(key, defaultValue).ToString();
        }
    }
}
