// Plain stand-in for the Unity engine API (UnityEngine.Networking.UnityWebRequest), so the game's scripts run without Unity.
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine.Networking
{
    public class UploadHandlerRaw
    {
        internal readonly byte[] m_Data;
        public UploadHandlerRaw(byte[] _data) { m_Data = _data; }
    }

    public class DownloadHandlerBuffer
    {
        public byte[] data { get; internal set; }
        public string text => data != null ? System.Text.Encoding.UTF8.GetString(data) : null;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    // Sends a real HTTP request with HttpClient (10 s timeout). The request runs to its end inside
    // SendWebRequest, so a coroutine yielding the operation resumes on the next frame.
    public class UnityWebRequest : System.IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient s_Client = new HttpClient { Timeout = System.TimeSpan.FromSeconds(10) };
        readonly string m_Url, m_Method;
        readonly List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();

        public UploadHandlerRaw uploadHandler;
        public DownloadHandlerBuffer downloadHandler;
        public Result result { get; private set; }
        public string error { get; private set; }

        // Host side, not Unity API: the server that requests go to in place of the one the code names
        // (scheme, host and port; path and query kept). It points at this machine.
        public static string HostServer = "http://127.0.0.1:8545";

        public UnityWebRequest(string _url, string _method)
        {
            m_Url = HostServer == null ? _url : HostServer + new System.Uri(_url).PathAndQuery;
            m_Method = _method;
        }

        public void SetRequestHeader(string _name, string _value) { m_Headers.Add(new KeyValuePair<string, string>(_name, _value)); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(m_Method), m_Url);
                if (uploadHandler != null) request.Content = new ByteArrayContent(uploadHandler.m_Data);
                foreach (var h in m_Headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (HttpResponseMessage response = s_Client.SendAsync(request).GetAwaiter().GetResult())
                {
                    if (downloadHandler != null) downloadHandler.data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    int code = (int)response.StatusCode;
                    result = code >= 400 ? Result.ProtocolError : Result.Success;
                    if (code >= 400) error = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                }
            }
            catch (System.Exception ex) when (ex is HttpRequestException || ex is System.Threading.Tasks.TaskCanceledException || ex is System.UriFormatException || ex is System.InvalidOperationException)
            {
                result = Result.ConnectionError;
                error = ex is System.Threading.Tasks.TaskCanceledException ? "Request timeout"
                    : ex is HttpRequestException h && h.HttpRequestError == HttpRequestError.NameResolutionError ? "Cannot resolve destination host"
                    : "Cannot connect to destination host";
            }
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        // Unity frees the request's native buffers here; the stand-in holds none.
        public void Dispose() { }
    }
}
