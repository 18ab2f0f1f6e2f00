// Stand-in for the Unity engine's UnityWebRequest: a real HTTP GET on a pool thread, polled as an
// AsyncOperation. The environment setting UNITY_WEB_REQUEST_HOST (e.g. http://127.0.0.1:8080)
// replaces the scheme and host of every requested address, so that a run or a test can point
// the update check at a server on this machine.
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public const string HostSetting = "UNITY_WEB_REQUEST_HOST";

        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        readonly string url;

        public Result result { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);

        /// <summary>Frees the engine's native buffers; the managed ones here need nothing.</summary>
        public void Dispose() { }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            string host = Environment.GetEnvironmentVariable(HostSetting);
            string address = string.IsNullOrEmpty(host) ? url : host.TrimEnd('/') + new Uri(url).PathAndQuery;
            return new UnityWebRequestAsyncOperation(Task.Run(() => Fetch(address)));
        }

        void Fetch(string address)
        {
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                    downloadHandler.text = client.DownloadString(address);
                result = Result.Success;
            }
            catch (WebException e)
            {
                error = e.Message;
                result = e.Response is HttpWebResponse ? Result.ProtocolError : Result.ConnectionError;
            }
        }
    }

    public class DownloadHandler
    {
        public string text { get; internal set; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly Task request;

        internal UnityWebRequestAsyncOperation(Task request) { this.request = request; }

        public override bool isDone => request.IsCompleted;
    }
}
