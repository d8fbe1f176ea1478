using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PlayerIOClient.Internal
{
    /// <summary>
    /// An HTTP request read from a socket, in as many pieces as it arrives.
    /// </summary>
    class HttpRequest
    {
        private MemoryStream received = new MemoryStream();

        /// <summary>
        /// Header names are lower case.
        /// </summary>
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public string Resource;
        public Stream Body;

        /// <summary>
        /// Returns true once the request is whole: its headers, and its body by Content-Length,
        /// or the 8 key bytes that follow an old-style WebSocket upgrade.
        /// </summary>
        public bool AddBytes(byte[] bytes, int start, int count)
        {
            received.Write(bytes, start, count);
            var data = received.ToArray();
            var text = Encoding.ASCII.GetString(data);
            var end = text.IndexOf("\r\n\r\n");
            if (end < 0)
                return false;

            var lines = text.Substring(0, end).Split(new string[] { "\r\n" }, StringSplitOptions.None);
            var requestLine = lines[0].Split(' ');
            Resource = requestLine.Length > 1 ? requestLine[1] : "/";
            Headers.Clear();
            for (int i = 1; i < lines.Length; i++)
            {
                var colon = lines[i].IndexOf(':');
                if (colon > 0)
                    Headers[lines[i].Substring(0, colon).Trim().ToLowerInvariant()] = lines[i].Substring(colon + 1).Trim();
            }

            string contentLength;
            var bodyLength = Headers.ContainsKey("sec-websocket-key1") ? 8 : Headers.TryGetValue("content-length", out contentLength) ? int.Parse(contentLength) : 0;
            if (data.Length - end - 4 < bodyLength)
                return false;
            Body = new MemoryStream(data, end + 4, bodyLength);
            return true;
        }
    }

    class HttpResponse
    {
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public string ContentType = "text/html";
        public byte[] Content = new byte[0];
    }
}
