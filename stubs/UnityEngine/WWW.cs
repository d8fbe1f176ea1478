// Stand-in for the Unity engine: a web request that runs in the background while frames go on.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient Client = new HttpClient();

        volatile bool _isDone;

        /// <summary>Starts posting postData to url.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            // Always sends a POST; Unity's WWW makes a GET when postData is null.
            Task.Run(() => Send(url, postData, headers));
        }

        public bool isDone
        {
            get { return _isDone; }
        }

        /// <summary>Null on success; otherwise the status line or the reason it failed.</summary>
        public string error { get; private set; }

        public byte[] bytes { get; private set; }

        /// <summary>Form-encodes s, so a space becomes '+'.</summary>
        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        async Task Send(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Content = new ByteArrayContent(postData);
                foreach (var header in headers)
                {
                    if (string.Equals(header.Key, "host", StringComparison.OrdinalIgnoreCase))
                    {
                        request.Headers.Host = header.Value;
                    }
                    else if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    {
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using (var response = await Client.SendAsync(request).ConfigureAwait(false))
                {
                    bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            _isDone = true;
        }
    }
}
