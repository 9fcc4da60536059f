// Part of the CRM server stand-in: its data, one XML file (App_Data/crm.xml), read on every request
// so that a change to it (such as the signed-in user) shows at once.
using System;
using System.IO;
using System.Web;
using System.Xml;

namespace CrmServerStandIn
{
    class CrmData
    {
        static readonly object fileLock = new object();
        public readonly XmlDocument Doc = new XmlDocument();

        public static string FilePath
        {
            get { return Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "crm.xml"); }
        }

        public CrmData()
        {
            Doc.XmlResolver = null;
            lock (fileLock) Doc.Load(FilePath);
        }

        public void Save()
        {
            lock (fileLock) Doc.Save(FilePath);
        }

        public XmlElement Root { get { return Doc.DocumentElement; } }

        public XmlElement Organization { get { return (XmlElement)Root.SelectSingleNode("organization"); } }

        public XmlElement SignedInUser { get { return User(new Guid(Root.GetAttribute("signedInUser"))); } }

        public XmlElement User(Guid id) { return ById("user", id); }

        public XmlElement ById(string element, Guid id)
        {
            foreach (XmlElement e in Root.SelectNodes(element))
                if (new Guid(e.GetAttribute("id")) == id) return e;
            throw new InvalidOperationException(string.Format("No {0} with id {1}.", element, id));
        }
    }
}
