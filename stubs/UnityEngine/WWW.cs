// Stand-in for UnityEngine.WWW and WWWForm: real HTTP through HttpClient (a file:// address reads
// the local file). A GET without a body, a POST with one; the response headers are kept with
// upper-case names and the status line under "STATUS", as Unity's WWW does. A coroutine that
// yields the WWW waits for the answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IYieldWait
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        /// <summary>How long (real time) one poll of isDone may wait for the answer.</summary>
        internal static TimeSpan pollWait = TimeSpan.FromSeconds(10);
        readonly Task m_Task;
        byte[] m_Bytes = new byte[0];
        string m_Error;
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        Texture2D m_Texture;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            Uri file;
            if (Uri.TryCreate(url, UriKind.Absolute, out file) && file.IsFile)
            {
                // A file:// address reads the local file, as Unity's WWW does.
                m_Task = Task.Run(() => Read(file.LocalPath));
                return;
            }
            var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) req.Content = new ByteArrayContent(postData);
            if (headers != null)
                foreach (var h in headers)
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                    {
                        req.Content.Headers.Remove(h.Key);
                        req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
            m_Task = Send(req);
        }

        async Task Send(HttpRequestMessage req)
        {
            try
            {
                HttpResponseMessage res = await s_Client.SendAsync(req).ConfigureAwait(false);
                m_Bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                m_Headers["STATUS"] = "HTTP/1.1 " + (int)res.StatusCode + " " + res.ReasonPhrase;
                foreach (var h in res.Headers.Concat(res.Content.Headers)) m_Headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                if (!res.IsSuccessStatusCode) m_Error = (int)res.StatusCode + " " + res.ReasonPhrase;
            }
            catch (Exception e)
            {
                m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        void Read(string path)
        {
            try
            {
                m_Bytes = System.IO.File.ReadAllBytes(path);
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
        }

        public bool isDone { get { return m_Task.Wait(pollWait); } }
        bool IYieldWait.keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? m_Error : null; } }
        byte[] bytes { get { return isDone ? m_Bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Dictionary<string, string> responseHeaders { get { return isDone ? m_Headers : new Dictionary<string, string>(); } }
        /// <summary>The PNG or JPEG bytes as a texture (a blank one where they are neither).</summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null) { m_Texture = new Texture2D(8, 8); m_Texture.LoadImage(bytes); }
                return m_Texture;
            }
        }
    }

    /// <summary>Form fields url-encoded into the body (binary data as base64), as the game
    /// hands them on whole.</summary>
    public class WWWForm
    {
        readonly List<byte> m_Data = new List<byte>();
        public byte[] data { get { return m_Data.ToArray(); } }
        public void AddBinaryData(string fieldName, byte[] contents)
        {
            if (m_Data.Count > 0) m_Data.Add((byte)'&');
            m_Data.AddRange(Encoding.UTF8.GetBytes(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(Convert.ToBase64String(contents))));
        }
    }
}
