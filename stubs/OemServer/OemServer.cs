// Stand-in for the OEM ("Биржа Бонусов") registration and loyalty server: answers pings, till registration
// and guest authorization from the tills' key pairs and the guests' balances in data.json.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OemServer
{
    /// <summary>
    /// Сервер OEM на 127.0.0.1.
    /// </summary>
    public sealed class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly JObject _data;

        public Server(int port, string dataFile)
        {
            _data = JObject.Parse(File.ReadAllText(dataFile));
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        public static void Main(string[] args)
        {
            var dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
            using (new Server(int.Parse(args[0]), dataFile))
            {
                Console.WriteLine($"OEM: http://127.0.0.1:{args[0]}/, Ctrl+C — остановить");
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Dispose() => _listener.Close();

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return;
            }

            var request = context.Request;
            var (status, answer) = Answer(request.Url.AbsolutePath.Trim('/'), request.Headers["X-Key-Id"], request.Headers["X-Secret-Key"],
                JObject.Parse(new StreamReader(request.InputStream).ReadToEnd() is var body && body.Length > 0 ? body : "{}"));
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private (int, object) Answer(string path, string keyId, string secretKey, JObject body)
        {
            if (path == "ping")
            {
                return (200, new { status = "ok" });
            }

            if (!_data["tills"].Any(t => (string) t["keyId"] == keyId && (string) t["secretKey"] == secretKey))
            {
                return (401, new { error = "Неизвестная пара ключей кассы." });
            }

            if (path == "register")
            {
                return (200, new { status = "registered" });
            }

            if (path != "authorize")
            {
                return (404, new { error = $"Неизвестный запрос: {path}" });
            }

            var clientId = (int) body["clientId"];
            var guest = _data["guests"].FirstOrDefault(g => (int) g["code"] == clientId);
            return guest == null
                ? (404, new { error = $"Гость с кодом {clientId} не найден." })
                : (200, (object) new { bonusSum = Math.Min((decimal) guest["balance"], (decimal) body["orderSum"]) });
        }
    }
}
