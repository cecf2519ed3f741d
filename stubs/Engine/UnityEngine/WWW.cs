// Stand-in for Unity's UnityEngine.WWW (engine stand-in; not the real engine), written for this project's callers.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Reads a file:// URL, a plain path, or an http:// URL on a loopback host in the background; yield it to wait.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient();
        readonly Task m_Task;
        byte[] m_Bytes;
        string m_Error;

        readonly string url;

        public WWW(string url)
        {
            this.url = url;
            m_Task = Task.Run(Fetch);
        }

        async Task Fetch()
        {
            try
            {
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    Uri uri = new Uri(url);
                    // Only loopback hosts are fetched in this stub, and any other host ends with
                    // this error text, whereas Unity's WWW requests any host.
                    if (!IsLoopback(uri.Host)) { m_Error = "Only loopback hosts are allowed: " + uri.Host; return; }
                    using (HttpResponseMessage resp = await s_Http.GetAsync(uri).ConfigureAwait(false))
                    {
                        if (!resp.IsSuccessStatusCode) { m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase; return; }
                        m_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    }
                }
                else
                {
                    string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
                    int q = path.IndexOf('?');
                    if (q >= 0) path = path.Substring(0, q);
                    m_Bytes = File.ReadAllBytes(path);
                }
            }
            catch (Exception e) { m_Error = e.Message; }
        }

        static bool IsLoopback(string host) =>
            host.Equals("localhost", StringComparison.OrdinalIgnoreCase) || (IPAddress.TryParse(host.Trim('[', ']'), out IPAddress ip) && IPAddress.IsLoopback(ip));

        public bool isDone => m_Task.IsCompleted;

        /// <summary>Error text, or null when the read worked.</summary>
        public string error { get { Wait(); return m_Error; } }

        public byte[] bytes { get { Wait(); return m_Bytes ?? new byte[0]; } }

        public string text { get { Wait(); return m_Bytes == null ? "" : Encoding.UTF8.GetString(m_Bytes); } }

        void Wait() => m_Task.Wait();

        /// <summary>
        /// Dispose does nothing in this stub, unlike Unity, where it aborts a request still in
        /// progress.
        /// </summary>
        public void Dispose() { }
    }
}
