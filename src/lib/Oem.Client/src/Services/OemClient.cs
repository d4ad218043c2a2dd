/*
 * Sends the till's HTTP requests to the OEM registration and loyalty hosts. The host checks and
 * Authorize read the saved settings afresh on each call, while Register uses the settings passed
 * to it. All requests go through Send, which adds the key pair as headers, parses the JSON reply
 * and turns an HTTP error reply into an InvalidOperationException carrying the reply's error text.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Oem.Client.Interfaces;
using Oem.Client.Models;
using Plugin.Sdk.Services;

namespace Oem.Client.Services
{
    /// <inheritdoc />
    public class OemClient : IOemClient
    {
        private readonly ConfigurationService<OemConfig> _configurationService;

        /// <param name="configurationService">Сохранённые настройки OEM.</param>
        public OemClient(ConfigurationService<OemConfig> configurationService)
        {
            _configurationService = configurationService;
        }

        /// <inheritdoc />
        public bool CheckRegistrationHost()
        {
            var config = _configurationService.Load();
            return Ping(config, config.RegistrationHost);
        }

        /// <inheritdoc />
        public bool CheckLoyaltyHost()
        {
            var config = _configurationService.Load();
            return Ping(config, config.ProcessingHost);
        }

        /// <inheritdoc />
        public void Register(OemConfig config)
        {
            Send(config, config.RegistrationHost, "register", new { });
        }

        /// <inheritdoc />
        public decimal Authorize(int clientId, decimal orderSum)
        {
            var config = _configurationService.Load();
            return Send(config, config.ProcessingHost, "authorize", new { clientId, orderSum }).Value<decimal>("bonusSum");
        }

        private static bool Ping(OemConfig config, string host)
        {
            // The catch filter does not apply when the host is empty, so Send's not-configured
            // exception escapes and an unset host is reported as an error rather than as false.
            try
            {
                Send(config, host, "ping", null);
                return true;
            }
            catch (Exception) when (!string.IsNullOrEmpty(host))
            {
                return false;
            }
        }

        private static JObject Send(OemConfig config, string host, string path, object body)
        {
            if (string.IsNullOrEmpty(host))
            {
                throw new InvalidOperationException("Плагин не настроен: укажите хосты и ключи OEM.");
            }

            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers["Content-Type"] = "application/json";
                client.Headers["X-Key-Id"] = config.KeyId ?? string.Empty;
                client.Headers["X-Secret-Key"] = config.SecretKey ?? string.Empty;
                var uri = new Uri(host.TrimEnd('/') + "/" + path);
                try
                {
                    // A null body means a GET through DownloadString, which only Ping uses; any
                    // other body is posted as JSON through UploadString, so new { } is sent as
                    // "{}".
                    return JObject.Parse(body == null ? client.DownloadString(uri) : client.UploadString(uri, JsonConvert.SerializeObject(body)));
                }
                catch (WebException e) when (e.Response != null)
                {
                    // Only failures that carry an HTTP response reach here, such as a 401 reply,
                    // and its JSON "error" field becomes the message; a timeout or unreachable
                    // host has no response and escapes as a WebException.
                    using (var reader = new StreamReader(e.Response.GetResponseStream(), Encoding.UTF8))
                    {
                        throw new InvalidOperationException(JObject.Parse(reader.ReadToEnd()).Value<string>("error"));
                    }
                }
            }
        }
    }
}
