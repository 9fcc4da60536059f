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

        public static string Root
        {
            get
            {
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "RenlaTra.slnx"))) dir = dir.Parent;
                return Path.Combine(dir.FullName, "run", "site");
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
