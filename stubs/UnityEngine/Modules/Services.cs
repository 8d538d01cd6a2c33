// Stand-in for UnityEngine.Profiling, UnityEngine.Networking (web requests over HttpClient, finished on the main
// thread in the frame they complete) and asset bundles (none exist here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetTotalAllocatedMemory() => GC.GetTotalMemory(false);
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] m_Data;
        public string contentType { get; set; }
    }
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data);
    }
    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static readonly List<(UnityWebRequest req, Task<HttpResponseMessage> task, AsyncOperation op)> s_Pending = new List<(UnityWebRequest, Task<HttpResponseMessage>, AsyncOperation)>();
        readonly List<(string, string)> m_Headers = new List<(string, string)>();
        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        [Obsolete] public bool isError => error != null && responseCode == 0;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public void SetRequestHeader(string name, string value) => m_Headers.Add((name, value));

        /// <summary>Starts the request; the operation is done in the first frame after the answer came.
        /// A request to a bare IP address is refused: the game talks to named hosts only.</summary>
        [Obsolete] public AsyncOperation Send()
        {
            var op = new AsyncOperation();
            Task<HttpResponseMessage> task;
            try
            {
                var uri = new Uri(url);
                if (IPAddress.TryParse(uri.Host.Trim('[', ']'), out _)) throw new InvalidOperationException("requests to a fixed IP address are refused");
                var msg = new HttpRequestMessage(new HttpMethod(method), uri);
                if (uploadHandler?.m_Data != null) msg.Content = new ByteArrayContent(uploadHandler.m_Data);
                foreach (var (n, v) in m_Headers)
                    if (!msg.Headers.TryAddWithoutValidation(n, v)) { msg.Content ??= new ByteArrayContent(new byte[0]); msg.Content.Headers.Remove(n); msg.Content.Headers.TryAddWithoutValidation(n, v); }
                task = s_Http.SendAsync(msg);
            }
            catch (Exception e) { task = Task.FromException<HttpResponseMessage>(e); }
            s_Pending.Add((this, task, op));
            return op;
        }

        internal static void StepAll()
        {
            foreach (var p in s_Pending.Where(p => p.task.IsCompleted).ToList())
            {
                s_Pending.Remove(p);
                if (p.task.IsCompletedSuccessfully)
                {
                    var r = p.task.Result;
                    p.req.responseCode = (long)r.StatusCode;
                    if (p.req.downloadHandler != null) p.req.downloadHandler.data = r.Content.ReadAsByteArrayAsync().Result;
                    if (!r.IsSuccessStatusCode) p.req.error = "HTTP/1.1 " + p.req.responseCode + " " + r.ReasonPhrase;
                }
                else p.req.error = p.task.Exception?.GetBaseException().Message ?? "Request aborted";
                p.op.Complete();
            }
        }

        public void Dispose() { }
    }
}

namespace UnityEngine
{
    /// <summary>There is no bundle format here: a load fails as Unity's does on a file that is no bundle.</summary>
    public class AssetBundle : Object
    {
        AssetBundle() { }
        public static AssetBundle LoadFromFile(string path)
        {
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var r = new AssetBundleRequest();
            r.Complete();
            return r;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleManifest : Object { }
}
