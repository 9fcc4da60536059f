// Part of the CRM server stand-in: reading SOAP requests and writing SOAP answers and faults.
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Xml;
using System.Xml.Serialization;

namespace CrmServerStandIn
{
    static class Soap
    {
        public const string EnvelopeNs = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <summary>The first element of the request's SOAP body.</summary>
        public static XmlElement ReadBody(HttpRequest request)
        {
            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(request.InputStream);
            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("soap", EnvelopeNs);
            var body = doc.SelectSingleNode("/soap:Envelope/soap:Body", ns);
            foreach (XmlNode child in body.ChildNodes)
                if (child is XmlElement) return (XmlElement)child;
            throw new InvalidOperationException("The SOAP body is empty.");
        }

        /// <summary>The text of a child element of a wrapped request, by local name.</summary>
        public static string Arg(XmlElement call, string name)
        {
            foreach (XmlNode child in call.ChildNodes)
                if (child.LocalName == name) return child.InnerText;
            return null;
        }

        /// <summary>Writes a SOAP answer whose body (and header, if any) holds the given XML.</summary>
        public static void Write(HttpResponse response, string bodyXml, string headerXml = null)
        {
            response.ContentType = "text/xml; charset=utf-8";
            response.Write("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"" + EnvelopeNs +
                "\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">" +
                (headerXml == null ? "" : "<soap:Header>" + headerXml + "</soap:Header>") + "<soap:Body>" +
                bodyXml + "</soap:Body></soap:Envelope>");
        }

        static readonly Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();

        /// <summary>
        /// An object as XML, under the given element name and namespace, with no declaration; serialized
        /// as the given type (its own by default), so that a base type writes the object's xsi:type.
        /// </summary>
        public static string Serialize(object value, string element, string ns, Type type = null)
        {
            type = type ?? value.GetType();
            string key = type.FullName + " " + element + " " + ns;
            XmlSerializer serializer;
            lock (serializers)
                if (!serializers.TryGetValue(key, out serializer))
                    serializers[key] = serializer = new XmlSerializer(type, new XmlRootAttribute(element) { Namespace = ns });
            var sw = new StringWriter();
            using (var w = XmlWriter.Create(sw, new XmlWriterSettings { OmitXmlDeclaration = true }))
                serializer.Serialize(w, value);
            return sw.ToString();
        }

        /// <summary>A blank GIF image, for the images that are not here.</summary>
        public static readonly byte[] BlankGif = Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==");

        /// <summary>Writes the answer of a wrapped call: its response element, holding the given XML.</summary>
        public static void WriteResponse(HttpResponse response, string method, string ns, string innerXml, string headerXml = null)
        {
            Write(response, string.Format("<{0}Response xmlns=\"{1}\">{2}</{0}Response>", method, ns, innerXml), headerXml);
        }

        /// <summary>Writes the answer of a wrapped call that returns one value.</summary>
        public static void WriteResult(HttpResponse response, string method, string ns, string resultXml)
        {
            WriteResponse(response, method, ns, string.Format("<{0}Result>{1}</{0}Result>", method, resultXml));
        }

        public static void WriteFault(HttpResponse response, string message)
        {
            response.StatusCode = 500;
            Write(response, "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>" + Escape(message) +
                "</faultstring><detail><error><description>" + Escape(message) + "</description></error></detail></soap:Fault>");
        }

        public static string Escape(string text)
        {
            var sw = new StringWriter();
            using (var w = new XmlTextWriter(sw)) w.WriteString(text ?? "");
            return sw.ToString();
        }
    }
}
