// Stands in for the teaching cloud platform's HTTP server (own small replacement, not the real platform).
// Routes (all POST, as CloudPlatform.cs sends them):
//   /login       JSON body {userName,password,name}  -> JSON ResultData {success,message,code,result{userInfo,token}}
//   /experiment  ?itemID&subID&userAutoid&key        -> plain text: new record id (known user) / 404 + message
//   /step        ?recordid&stepnum&stepscore&stepdesc&totalScore&mode&type -> JSON of what was stored / 404 + message
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace CloudPlatformServer
{
    // Field names mirror the client's UserInfo / ResultData / LoginData.
    public class UserInfo { public string id, userName, realName, avatar, birthday, sex, email, phone, departName, workNo; }
    public class Account { public string userName, password; public UserInfo userInfo; }
    public class LoginData { public string userName, password, name; }
    public class ResultData { public string success, message; public int code; public Result result; }
    public class Result { public UserInfo userInfo; public string token; }
    public class ExperimentRecord { public string recordid, itemID, subID, userAutoid, key; public List<StepReport> steps = new List<StepReport>(); }
    public class StepReport { public string recordid, stepnum, stepscore, stepdesc, totalScore, mode, type; public int stored; }

    public sealed class Server : IDisposable
    {
        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            IncludeFields = true, PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        readonly object gate = new object();
        readonly Dictionary<string, ExperimentRecord> records = new Dictionary<string, ExperimentRecord>();
        List<Account> accounts = new List<Account>();
        HttpListener listener;
        Thread loop;
        int lastRecordId;

        public int Port { get; private set; }
        public string BaseUrl => "http://127.0.0.1:" + Port + "/";
        public IReadOnlyList<Account> Accounts => accounts;

        /// <summary>Loads the accounts file and listens on http://127.0.0.1:port/ (throws if the file or port is bad).</summary>
        public void Start(int port, string accountsFile)
        {
            if (listener != null) throw new InvalidOperationException("already started");
            var list = JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(accountsFile), JsonOptions) ?? new List<Account>();
            foreach (var a in list)
            {
                a.userInfo ??= new UserInfo();
                a.userInfo.userName ??= a.userName;
            }
            accounts = list;
            var httpListener = new HttpListener();
            httpListener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            httpListener.Start();
            listener = httpListener;
            Port = port;
            loop = new Thread(() => Loop(httpListener)) { IsBackground = true, Name = "CloudPlatformServer" };
            loop.Start();
        }

        public void Stop()
        {
            var httpListener = listener;
            listener = null;
            if (httpListener == null) return;
            try { httpListener.Stop(); httpListener.Close(); } catch (Exception) { }
            loop?.Join(2000);
        }

        public void Dispose() => Stop();

        /// <summary>Copy of the step reports stored under a record (null if the record is unknown).</summary>
        public IReadOnlyList<StepReport> StepsOf(string recordId)
        {
            lock (gate) return records.TryGetValue(recordId ?? "", out var r) ? r.steps.ToList() : null;
        }

        void Loop(HttpListener httpListener)
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = httpListener.GetContext(); }
                catch (Exception) { return; } // listener stopped
                Task.Run(() => Handle(ctx));
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            try
            {
                var req = ctx.Request;
                // HttpListener itself already answered 411 to a POST without Content-Length/chunked body: no side effects then.
                if (req.HttpMethod == "POST" && req.Headers["Content-Length"] == null && !(req.Headers["Transfer-Encoding"] ?? "").Contains("chunked"))
                    return;
                string path = (req.Url?.AbsolutePath ?? "/").TrimEnd('/').ToLowerInvariant();
                Func<HttpListenerContext, (int, string, string)> route = path switch
                {
                    "/login" => Login, "/experiment" => Experiment, "/step" => Step, _ => null,
                };
                (int status, string type, string body) = route == null ? (404, "text/plain", "unknown route: " + req.Url?.AbsolutePath)
                    : req.HttpMethod != "POST" ? (405, "text/plain", "use POST")
                    : route(ctx);
                Reply(ctx, status, type, body);
            }
            catch (Exception e)
            {
                try { Reply(ctx, 500, "text/plain", "server error: " + e.Message); } catch (Exception) { }
            }
        }

        static void Reply(HttpListenerContext ctx, int status, string type, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type + "; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        // Login failures still answer HTTP 200: the client (UniTask + UnityWebRequest) throws on HTTP errors
        // and would never show `message`; the failure is in success="false" and code.
        (int, string, string) Login(HttpListenerContext ctx)
        {
            string text;
            using (var rd = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) text = rd.ReadToEnd();
            LoginData data;
            try { data = JsonSerializer.Deserialize<LoginData>(text, JsonOptions); }
            catch (JsonException) { return (400, "application/json", ToJson(Fail(400, "请求数据格式错误"))); }
            ResultData res;
            if (data == null || string.IsNullOrEmpty(data.userName) || string.IsNullOrEmpty(data.password))
                res = Fail(400, "用户名和密码不能为空");
            else
            {
                var acc = accounts.FirstOrDefault(a => a.userName == data.userName);
                res = acc == null || acc.password != data.password
                    ? Fail(401, "用户名或密码错误")
                    : new ResultData { success = "true", message = "登录成功", code = 200, result = new Result { userInfo = acc.userInfo, token = Guid.NewGuid().ToString("N") } };
            }
            return (200, "application/json", ToJson(res));
        }

        (int, string, string) Experiment(HttpListenerContext ctx)
        {
            var q = Query(ctx.Request);
            string user = q.GetValueOrDefault("userAutoid");
            if (string.IsNullOrEmpty(user)) return (400, "text/plain", "缺少参数 userAutoid");
            if (!accounts.Any(a => a.userInfo.id == user)) return (404, "text/plain", "未知用户: " + user);
            lock (gate)
            {
                string id = (++lastRecordId).ToString();
                records[id] = new ExperimentRecord
                {
                    recordid = id, itemID = q.GetValueOrDefault("itemID"), subID = q.GetValueOrDefault("subID"),
                    userAutoid = user, key = q.GetValueOrDefault("key"),
                };
                return (200, "text/plain", id);
            }
        }

        (int, string, string) Step(HttpListenerContext ctx)
        {
            var q = Query(ctx.Request);
            string id = q.GetValueOrDefault("recordid");
            if (string.IsNullOrEmpty(id)) return (400, "text/plain", "缺少参数 recordid");
            lock (gate)
            {
                if (!records.TryGetValue(id, out var rec)) return (404, "text/plain", "未知实验记录: " + id);
                var step = new StepReport
                {
                    recordid = id, stepnum = q.GetValueOrDefault("stepnum"), stepscore = q.GetValueOrDefault("stepscore"),
                    stepdesc = q.GetValueOrDefault("stepdesc"), totalScore = q.GetValueOrDefault("totalScore"),
                    mode = q.GetValueOrDefault("mode"), type = q.GetValueOrDefault("type"),
                };
                rec.steps.Add(step);
                step.stored = rec.steps.Count;
                return (200, "application/json", ToJson(step));
            }
        }

        static ResultData Fail(int code, string message) => new ResultData { success = "false", message = message, code = code };

        static string ToJson<T>(T value) => JsonSerializer.Serialize(value, JsonOptions);

        // The client percent-encodes each value (Uri.EscapeDataString), so values are percent-decoded and '+' stays '+'.
        static Dictionary<string, string> Query(HttpListenerRequest req)
        {
            var result = new Dictionary<string, string>();
            string raw = req.RawUrl ?? "";
            int queryStart = raw.IndexOf('?');
            if (queryStart < 0) return result;
            foreach (string part in raw.Substring(queryStart + 1).Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = part.IndexOf('=');
                string k = Decode(eq < 0 ? part : part.Substring(0, eq)), v = eq < 0 ? "" : Decode(part.Substring(eq + 1));
                result.TryAdd(k, v);
            }
            return result;
        }

        static string Decode(string s)
        {
            try { return Uri.UnescapeDataString(s); } catch (Exception) { return s; }
        }
    }
}
