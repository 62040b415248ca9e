// Stand-in for UnityEngine.Networking.UnityWebRequest: an HTTP request, sent at once by SendWebRequest (done by the next frame).
using System;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
        }

        /// <summary>
        /// Every request shares this client with a fixed 10-second timeout, whereas Unity's timeout
        /// defaults to 0, meaning none.
        /// </summary>
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        readonly HttpRequestMessage m_Message;

        UnityWebRequest(HttpMethod method, string url)
        {
            m_Message = new HttpRequestMessage(method, url);
        }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public Result result { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(HttpMethod.Get, uri);

        public static UnityWebRequest Post(string uri, string postData, string contentType)
        {
            var request = new UnityWebRequest(HttpMethod.Post, uri);
            request.m_Message.Content = new StringContent(postData, Encoding.UTF8, contentType);
            return request;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                // This sends the request and reads the whole body before returning, so the caller
                // is blocked; Unity's SendWebRequest returns at once while the request runs in the
                // background.
                using var response = s_Client.Send(m_Message);
                responseCode = (long)response.StatusCode;
                downloadHandler.text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                error = response.IsSuccessStatusCode ? null : "HTTP/1.1 " + responseCode;
            }
            catch (Exception e) when (e is HttpRequestException || e is System.Threading.Tasks.TaskCanceledException || e is InvalidOperationException)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        public void Dispose()
        {
            m_Message.Dispose();
        }
    }
}
