// Stand-in for UnityEngine.Networking.UnityWebRequest: a real HTTP GET on a worker thread (honouring
// WebRequest.DefaultWebProxy), ending with an error after a few seconds at most.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private readonly string _url;
        private volatile bool _isDone;

        private UnityWebRequest(string url)
        {
            _url = url;
        }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isDone => _isDone;
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        public void Dispose()
        {
        }

        /// <summary>
        /// A second call here starts another GET and later overwrites data and error, whereas Unity
        /// throws InvalidOperationException on a request that has already been sent.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            WebGet.Start(_url, (data, e) =>
            {
                downloadHandler.data = data;
                error = e;
                _isDone = true;
            });
            return new UnityWebRequestAsyncOperation(this);
        }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : CustomYieldInstruction
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }
        public bool isDone => webRequest.isDone;
        public override bool keepWaiting => !isDone;
    }

    internal static class WebGet
    {
        private const int TimeoutMs = 5000;

        public static void Start(string url, Action<byte[], string> done)
        {
            int finished = 0;
            Action<byte[], string> finish = (data, error) =>
            {
                if (Interlocked.Exchange(ref finished, 1) == 0)
                    done(data, error);
            };
            Task.Run(() =>
            {
                try
                {
                    var request = (HttpWebRequest)WebRequest.Create(url);
                    request.Timeout = TimeoutMs;
                    request.ReadWriteTimeout = TimeoutMs;
                    using (var response = request.GetResponse())
                    using (var memory = new MemoryStream())
                    {
                        response.GetResponseStream().CopyTo(memory);
                        finish(memory.ToArray(), null);
                    }
                }
                catch (WebException e)
                {
                    finish(null, Message(e));
                }
                catch (Exception e)
                {
                    finish(null, e.Message);
                }
            });
            // Every request here ends after five seconds with "Request timeout", even while data
            // is still arriving, and a later result is dropped; Unity's UnityWebRequest.timeout
            // defaults to 0, which sets no time limit.
            Task.Delay(TimeoutMs).ContinueWith(t => finish(null, "Request timeout"));
        }

        private static string Message(WebException e)
        {
            if (e.Response is HttpWebResponse response)
                return "HTTP/1.1 " + (int)response.StatusCode + " " + response.StatusDescription;
            return e.Status switch
            {
                WebExceptionStatus.NameResolutionFailure => "Cannot resolve destination host",
                WebExceptionStatus.ConnectFailure => "Cannot connect to destination host",
                WebExceptionStatus.Timeout => "Request timeout",
                _ => e.Message
            };
        }
    }
}
