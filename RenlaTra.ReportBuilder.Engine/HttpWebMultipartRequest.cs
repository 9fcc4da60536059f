using System;
using System.IO;
using System.Net;
using System.Text;

namespace RenlaTra.ReportBuilder.Engine
{
    internal class HttpWebMultipartRequest
    {
        private HttpWebRequest request;
        private MemoryStream body;
        private Encoding encoding;

        private string boundary = "-----------------------------" + DateTime.Now.Ticks.ToString("x");

        public HttpWebMultipartRequest(string uri)
        {
            // This variable holds the boundary that will separate each part
            // of the stream of data in the HTTP POST.

            //Initialize the HTTP Web Request object....
            request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.KeepAlive = true;
            request.ContentType = "multipart/form-data;boundary=" + boundary;

            // This encoding will be used to encode
            // the non-file form inputs.
            encoding = Encoding.UTF8;

            // This MemoryStream will be used to 
            // assemble the HTTP POST. Because we need to 
            // know the content-size to send it over the stream
            // properly, we need to assemble our full request first
            // and THEN send it...
            body = new MemoryStream();

            // Start our output with a boundary...
            WriteBoundaryToMemoryStream();
        }

        public ICredentials Credentials
        {
            set
            {
                request.Credentials = value;
            }
        }

        // Add a string collection. Add as many as you wish. They
        // will be sent as name/value pairs in each section separated
        // by the boundary. The final boundary is sent when we
        // use GetResponse()
        public void AddField(string name, string data)
        {
            // Write the field name ...
            WriteToMemoryStream(string.Format("\r\nContent-Disposition:form-data; name=\"{0}\"\r\n\r\n{1}\r\n", name, data));
            // ... and then a boundary
            WriteBoundaryToMemoryStream();
        }

        // Add a file...
        public void AddFile(string name, string filename, string contentType, Stream data)
        {
            // Write the field name ...
            WriteToMemoryStream(string.Format("\r\nContent-Disposition:form-data; name=\"{0}\"; filename=\"{1}\"", name, filename));
            WriteToMemoryStream(string.Format("\r\nContent-Type:{0}\r\n\r\n", contentType));

            // Write the data stream.
            if (data != null)
            {
                BinaryReader br = new BinaryReader(data);
                WriteToMemoryStream(br.ReadBytes((int)data.Length));
            }
            WriteToMemoryStream("\r\n");

            // ... and then a boundary
            WriteBoundaryToMemoryStream();
        }

        // Add a file with bytes...
        public void AddFile(string name, string filename, string contentType, byte[] data)
        {
            // Write the field name ...
            WriteToMemoryStream(string.Format("\r\nContent-Disposition:form-data; name=\"{0}\"; filename=\"{1}\"", name, filename));
            WriteToMemoryStream(string.Format("\r\nContent-Type:{0}\r\n\r\n", contentType));

            if (data != null)
            {
                WriteToMemoryStream(data);
            }
            WriteToMemoryStream("\r\n");

            // ... and then a boundary
            WriteBoundaryToMemoryStream();
        }

        // Once you initialize your data, call GetResponse to send
        // the HTTP POST to the URL you initialized the object with.
        public HttpWebResponse GetResponse()
        {
            // This is the terminating boundary you need at the end
            // of your form data...
            WriteToMemoryStream("--\r\n");

            request.ContentLength = body.Length;

            using (Stream stream = request.GetRequestStream())
                body.WriteTo(stream);


            // Send the request, read the response.
            return (HttpWebResponse)request.GetResponse();
        }

        #region Helper functions
        // When writing to the memory stream, use this
        // to convert the strings into bytes.
        private void WriteToMemoryStream(string s)
        {
            body.Write(encoding.GetBytes(s), 0, encoding.GetByteCount(s));
        }


        private void WriteToMemoryStream(byte[] bytes)
        {
            body.Write(bytes, 0, bytes.Length);
        }

        // Write the boundary
        private void WriteBoundaryToMemoryStream()
        {
            WriteToMemoryStream("--" + boundary);
        }
        #endregion
    }
}
