// Stand-in for Unity's UnityEngine (web request module): AsyncOperation and UnityEngine.Networking's UnityWebRequest,
// upload and download handlers. Requests really go out over HTTP (HttpClient) and complete on a later engine frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> m_Completed;

        internal AsyncOperation()
        {
        }

        public bool isDone { get; private set; }

        public float progress { get; internal set; }

        /// <summary>Raised once when the operation is done; a handler added afterwards is called at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (isDone) value?.Invoke(this);
                else m_Completed += value;
            }
            remove => m_Completed -= value;
        }

        /// <summary>Marks the operation done and raises `completed` (stand-ins call it from the frame loop).</summary>
        internal void Complete()
        {
            if (isDone) return;
            isDone = true;
            progress = 1f;
            Action<AsyncOperation> handlers = m_Completed;
            m_Completed = null;
            handlers?.Invoke(this);
        }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;

        internal UploadHandler()
        {
        }

        public byte[] data => m_Data;

        /// <summary>
        /// Empty in this stub; in Unity, disposing an upload handler frees its native buffer.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            m_Data = data;
        }
    }

    public class DownloadHandler : IDisposable
    {
        private byte[] m_Data;

        internal DownloadHandler()
        {
        }

        public bool isDone { get; private set; }

        public byte[] data => m_Data;

        /// <summary>The received bytes as UTF-8 text ("" before anything arrived).</summary>
        public string text => m_Data == null ? "" : Encoding.UTF8.GetString(m_Data);

        internal void Receive(byte[] data)
        {
            m_Data = data ?? Array.Empty<byte>();
            isDone = true;
        }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";

        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private sealed class Response
        {
            public long code;
            public string reason;
            public byte[] body;
            public string error;
        }

        private static readonly HttpClient s_Client = new HttpClient();
        private static readonly List<UnityWebRequest> s_Pending = new List<UnityWebRequest>();
        private static bool s_Hooked;

        private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        private UnityWebRequestAsyncOperation m_Operation;
        private Task<Response> m_Task;
        private CancellationTokenSource m_Cancel;
        private int m_SentFrame;

        public UnityWebRequest()
        {
        }

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public bool isDone { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public void SetRequestHeader(string name, string value)
        {
            m_Headers[name] = value;
        }

        /// <summary>Starts the HTTP request; the operation completes on a later Engine.Frame.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin sending the request again");
            }
            m_Operation = new UnityWebRequestAsyncOperation(this);
            m_SentFrame = Time.frameCount;
            m_Cancel = new CancellationTokenSource();

            HttpRequestMessage message;
            try
            {
                message = BuildMessage();
            }
            catch (Exception e)
            {
                message = null;
                m_Task = Task.FromResult(new Response { error = e is UriFormatException ? "Malformed URL" : e.Message });
            }
            if (message != null)
            {
                CancellationToken token = m_Cancel.Token;
                m_Task = Task.Run(() => Send(message, token));
            }

            if (!s_Hooked)
            {
                s_Hooked = true;
                Engine.Frame += OnFrame;
            }
            s_Pending.Add(this);
            return m_Operation;
        }

        private HttpRequestMessage BuildMessage()
        {
            var message = new HttpRequestMessage(new HttpMethod(string.IsNullOrEmpty(method) ? kHttpVerbGET : method),
                new Uri(url, UriKind.Absolute));
            byte[] body = uploadHandler?.data;
            bool sendsBody = body != null || (message.Method != HttpMethod.Get && message.Method != HttpMethod.Head);
            if (sendsBody)
            {
                message.Content = new ByteArrayContent(body ?? Array.Empty<byte>());
            }
            foreach (KeyValuePair<string, string> header in m_Headers)
            {
                if (message.Content != null && header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                {
                    message.Content.Headers.Remove(header.Key);
                    message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                else
                {
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return message;
        }

        private static async Task<Response> Send(HttpRequestMessage message, CancellationToken token)
        {
            try
            {
                using (message)
                using (HttpResponseMessage response = await s_Client.SendAsync(message, token).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    return new Response { code = (long)response.StatusCode, reason = response.ReasonPhrase, body = body };
                }
            }
            catch (OperationCanceledException)
            {
                return new Response { error = "Request aborted" };
            }
            catch (Exception e)
            {
                Exception inner = e;
                while (inner.InnerException != null) inner = inner.InnerException;
                return new Response { error = "Cannot connect to destination host (" + inner.Message + ")" };
            }
        }

        /// <summary>
        /// Completes the requests whose answer is in. While some are still in flight, the frame first waits for them up to
        /// its deltaTime of real time, so engine time spent waiting for a server is also real time.
        /// </summary>
        private static void OnFrame()
        {
            var waiting = new List<Task>();
            foreach (UnityWebRequest request in s_Pending)
            {
                if (Time.frameCount <= request.m_SentFrame) continue;
                if (request.m_Task.IsCompleted)
                {
                    waiting.Clear();
                    break;
                }
                waiting.Add(request.m_Task);
            }
            // Unity's player loop never blocks a frame on network traffic; this stub blocks the
            // calling thread for up to Time.deltaTime seconds here. It waits only when no request
            // that is old enough to finish has completed yet.
            if (waiting.Count > 0) Task.WaitAny(waiting.ToArray(), TimeSpan.FromSeconds(Mathf.Max(Time.deltaTime, 0f)));

            foreach (UnityWebRequest request in s_Pending.ToArray())
            {
                if (!request.m_Task.IsCompleted || Time.frameCount <= request.m_SentFrame) continue;
                s_Pending.Remove(request);
                try
                {
                    request.Finish(request.m_Task.Result);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private void Finish(Response response)
        {
            if (response.error != null)
            {
                result = Result.ConnectionError;
                error = response.error;
                responseCode = 0;
            }
            else
            {
                responseCode = response.code;
                downloadHandler?.Receive(response.body);
                if (response.code >= 400)
                {
                    result = Result.ProtocolError;
                    error = "HTTP/1.1 " + response.code + " " + response.reason;
                }
                else
                {
                    result = Result.Success;
                }
            }
            isDone = true;
            m_Operation.Complete();
        }

        /// <summary>Gives up a request in flight: it completes with a connection error on a later frame.</summary>
        public void Abort()
        {
            if (m_Cancel != null && !isDone) m_Cancel.Cancel();
        }

        /// <summary>
        /// Here Dispose only aborts the request. In Unity it also disposes the upload and download
        /// handlers by default, which this stub leaves alone.
        /// </summary>
        public void Dispose()
        {
            Abort();
        }
    }
}
