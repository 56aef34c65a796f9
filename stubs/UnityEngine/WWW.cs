// Part of the stand-in for the Unity engine: an HTTP GET running in the background.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {

public class WWW : IDisposable {
    static readonly HttpClient client = new HttpClient();

    readonly Task task;
    byte[] m_Bytes;
    string m_Error;
    volatile bool m_Done;

    public WWW(string url) {
        task = Fetch(url);
    }

    async Task Fetch(string url) {
        try {
            using (HttpResponseMessage r = await client.GetAsync(url).ConfigureAwait(false)) {
                m_Bytes = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!r.IsSuccessStatusCode) m_Error = (int)r.StatusCode + " " + r.ReasonPhrase;
            }
        } catch (Exception e) {
            m_Error = (e.InnerException ?? e).Message;
            m_Bytes = new byte[0];
        }
        m_Done = true;
    }

    internal void Wait(int milliseconds) {
        task.Wait(milliseconds);
    }

    public bool isDone { get { return m_Done; } }
    public string error { get { return m_Done ? m_Error : null; } }
    public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
    public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : ""; } }

    /// <summary>
    /// Dispose does nothing in this stub, so the request runs on; Unity's WWW aborts its request
    /// when it is disposed.
    /// </summary>
    public void Dispose() { }
}
}
