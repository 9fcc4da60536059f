using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenlaTra.Tests
{
    /// <summary>The program started by start.sh: its address and the folders of its site.</summary>
    static class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("RENLATRA_URL") ?? "http://127.0.0.1:8080";
        public static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        public const string Author = "a1e0d5c2-6f1b-4c39-9d54-2b8f0e7c1a01";
        public const string ReadOnlyUser = "b2f1e6d3-7a2c-4d4a-8e65-3c9f1f8d2b02";

        /// <summary>The checkout's run folder, where start.sh lays the site out.</summary>
        public static string Run
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "RenlaTra.slnx"))) dir = dir.Parent;
                return Path.Combine(dir.FullName, "run");
            }
        }

        public static string Root { get { return Path.Combine(Run, "site"); } }

        /// <summary>The add-ons' install folder (the registry's InstallPath).</summary>
        public static string AddOns { get { return Path.Combine(Run, "addons"); } }

        /// <summary>The text of the event log entries written so far.</summary>
        public static string EventLog()
        {
            var text = new System.Text.StringBuilder();
            string dir = Path.Combine(Run, "eventlog");
            if (Directory.Exists(dir))
                foreach (string file in Directory.GetFiles(dir, "*.log", SearchOption.AllDirectories))
                    text.Append(File.ReadAllText(file));
            return text.ToString();
        }

        /// <summary>
        /// Sets a value of HKEY_LOCAL_MACHINE, which Mono keeps under MONO_REGISTRY_PATH (test.sh points
        /// it at the program's), and restarts the CRM site's application so that it reads it again.
        /// </summary>
        public static void SetMachineValue(string key, string name, string value, bool restartCrm)
        {
            using (var k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key))
                k.SetValue(name, value);
            if (restartCrm)
            {
                File.SetLastWriteTimeUtc(Path.Combine(Root, "web.config"), DateTime.UtcNow);
                System.Threading.Thread.Sleep(2000); // the web host sees the change and unloads the application
            }
        }

        public static HttpResponseMessage Get(string path)
        {
            return Http.GetAsync(Url + path).Result;
        }

        public static string GetText(string path)
        {
            return Get(path).Content.ReadAsStringAsync().Result;
        }

        public static HttpResponseMessage Post(string path, Dictionary<string, string> form)
        {
            return Http.PostAsync(Url + path, new FormUrlEncodedContent(form)).Result;
        }

        /// <summary>Makes the CRM server stand-in run every request as this user.</summary>
        public static void SignIn(string userId)
        {
            string file = Path.Combine(Root, "App_Data", "crm.xml");
            var doc = new XmlDocument();
            doc.Load(file);
            doc.DocumentElement.SetAttribute("signedInUser", userId);
            doc.Save(file);
        }
    }
}
