/*
 * Runs the plug-in end to end against an in-memory front host and a local processing server on a
 * free loopback port, with the WPF dialogs swapped for TestDialogService so a test plays the
 * cashier inside OnDialog. The constructor starts the server and saves a configuration pointing
 * both hosts at it. Each test then calls Start to build the host and plug-in, presses menu or
 * order buttons, and checks payments, dialogs, warnings or the log. Parallel runs are disabled
 * because the dialog hooks, PluginContext.Operations and the saved configuration are shared static
 * or file state.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using Autofac;
using Oem.Client.Models;
using Oem.Core.Interfaces;
using Plugin.App.Services;
using Plugin.App.Wpf.ViewModels;
using Plugin.App.Wpf.ViewModels.Configs;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Services;
using Resto.Front.Api;
using Resto.Front.Api.Host;
using Serilog;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.Tests
{
    /// <summary>
    /// xUnit creates one instance per test, so the constructor and Dispose wrap every test.
    /// </summary>
    public sealed class PluginTests : IDisposable
    {
        /// <summary>
        /// The only PIN the host knows when Start is called with user set to true.
        /// </summary>
        private const string Pin = "<IIKO_USER_PIN>";
        private const string BonusType = "Биржа Бонусов";
        private readonly string _url;
        /// <summary>
        /// Uses the same stored configuration the plug-in reads, so a Save here decides what the
        /// plug-in sees when it starts.
        /// </summary>
        private readonly ConfigurationService<OemConfig> _config = new ConfigurationService<OemConfig>();
        /// <summary>
        /// Not readonly because a test may dispose it early to simulate a server that is down.
        /// </summary>
        private OemServer.Server _server;
        private InMemoryHost _host;
        private IFrontPlugin _plugin;

        public PluginTests()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped so the server can bind
            // that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            _url = $"http://127.0.0.1:{port}/";
            _server = new OemServer.Server(port, "data.json");
            // The tests expect this key pair to register and "unknown" to be rejected.
            _config.Save(new OemConfig { ProcessingHost = _url, RegistrationHost = _url, KeyId = "till-1", SecretKey = "secret-1" });
            // The dialog hooks are static and outlive a test, so they are reset here.
            TestDialogService.OnDialog = (vm, scope) => { };
            TestDialogService.Failure = null;
        }

        public void Dispose()
        {
            _plugin?.Dispose();
            _server?.Dispose();
            // A dialog handler's exception is only stored, so it fails the test here, after the
            // plug-in and server are shut down.
            Assert.Null(TestDialogService.Failure);
        }

        private void Start(bool user = true, bool bonusType = true, bool real = false)
        {
            // Without a user the PIN list is empty, and without bonusType only the cash payment
            // type exists.
            _host = new InMemoryHost(user ? new[] { Pin } : new string[0], bonusType ? new[] { "Наличные", BonusType } : new[] { "Наличные" });
            // Set before the plug-in is created so it works against this host.
            PluginContext.Operations = _host;
            // real uses the shipped entry point with its own dialogs; otherwise only the dialogs
            // are replaced.
            _plugin = real ? new EntryPoint() : (IFrontPlugin) new TestEntryPoint();
        }

        [Fact]
        public void StartRegistersButtonsAndProcessor_DisposeRemovesThem()
        {
            Start(real: true);

            Assert.Equal(new[] { "Диагностика Биржа Бонусов", "Настройки Биржа Бонусов" }, _host.PluginsMenu.Select(b => b.Caption).OrderBy(c => c));
            Assert.Equal("Биржа Бонусов", _host.OrderEditScreen.Single().Caption);
            Assert.Single(_host.Processors);

            _plugin.Dispose();
            // Cleared so Dispose does not dispose the plug-in a second time.
            _plugin = null;
            Assert.Empty(_host.PluginsMenu);
            Assert.Empty(_host.OrderEditScreen);
            Assert.Empty(_host.Processors);
        }

        [Fact]
        public void CashRegisterOperationsAreLogged()
        {
            var log = Path.Combine(Path.GetDirectoryName(typeof(EntryPoint).Assembly.Location), "Logs", "plugin.log");
            // Removing the old log means the assertions only see lines from this run.
            File.Delete(log);
            Start(real: true);

            foreach (var operation in new[] { "xreport", "zreport", "opensession", "payin", "payout", "cheque" })
            {
                _host.RunCashRegisterOperation(operation, 100);
            }

            _plugin.Dispose();
            _plugin = null;
            var text = File.ReadAllText(log);
            // Operations map to calls in order, for example "cheque" to BeforeDoCheckAction and
            // AfterDoCheckAction.
            foreach (var call in new[] { "XReport", "ZReport", "OpenSession", "PayIn", "PayOut", "DoCheckAction" })
            {
                Assert.Contains($"Call Before{call}", text);
                Assert.Contains($"Call After{call}", text);
            }
        }

        [Theory]
        [InlineData(true, true, true, "")]
        [InlineData(false, true, true, "")]
        [InlineData(true, false, true, "")]
        [InlineData(true, true, false, "")]
        [InlineData(true, true, true, "wrong/")]
        public void DiagnosticsCheckHostsPaymentTypeAndUser(bool serverUp, bool bonusType, bool user, string registrationPath)
        {
            if (!serverUp)
            {
                // With the server gone, both hosts fail their check.
                _server.Dispose();
                _server = null;
            }

            // A registration host with a wrong path answers the ping with an error status: the host is unavailable.
            var config = _config.Load();
            config.RegistrationHost += registrationPath;
            _config.Save(config);

            Start(user, bonusType);
            _host.PressPluginsMenuButton("Диагностика Биржа Бонусов");

            var items = TestDialogService.Diagnostics;
            // Items come as registration host, processing host, payment type, user; serverUp with
            // "wrong/" expects false, true, true, true.
            Assert.Equal(new[] { serverUp && registrationPath == "", serverUp, bonusType, user }, items.Select(i => i.Success));
            // A passing item has no description and a failing one has some text.
            Assert.All(items, i => Assert.Equal(i.Success, string.IsNullOrEmpty(i.Description)));
            // The first two items are the hosts.
            Assert.All(items.Take(2).Where(i => !i.Success), i => Assert.Contains("недоступен", i.Description));
        }

        [Fact]
        public void SettingsLoadAndSaveRegisterOnlyAKnownKeyPair()
        {
            // Starts from the "old" pair so the test can see whether the saved keys change.
            _config.Save(new OemConfig { ProcessingHost = _url, RegistrationHost = _url, KeyId = "old", SecretKey = "old" });
            Start();
            TestDialogService.OnDialog = (dialog, scope) =>
            {
                var vm = (OemConfigurationViewModel) dialog;
                vm.LoadConfigCommand.Execute().Wait();
                Assert.Equal((_url, _url, "old", "old"), (vm.ProcessingHost, vm.RegistrationHost, vm.KeyId, vm.SecretKey));

                vm.ProcessingHost = null;
                // Saving is blocked while a host is empty.
                Assert.False(vm.SaveConfigCommand.CanExecute.FirstAsync().Wait());

                vm.ProcessingHost = _url;
                Assert.True(vm.SaveConfigCommand.CanExecute.FirstAsync().Wait());

                // The save command's task also calls the window's Dispatcher.Invoke(Action), which Mono's WindowsBase
                // lacks, so it cannot run here: the registration it makes is checked through the same service.
                var registration = scope.Resolve<IRegistrationService>();
                var config = new OemConfig { ProcessingHost = vm.ProcessingHost, RegistrationHost = vm.RegistrationHost, KeyId = "unknown", SecretKey = "old" };
                Assert.False(registration.TryRegisterAndApplyNewConfig(config));
                // A rejected registration leaves the saved configuration untouched.
                Assert.Equal("old", _config.Load().KeyId);

                config.KeyId = "till-1";
                config.SecretKey = "secret-1";
                Assert.True(registration.TryRegisterAndApplyNewConfig(config));
            };

            _host.PressPluginsMenuButton("Настройки Биржа Бонусов");
            // Checked after the dialog closes: only the accepted pair was saved.
            Assert.Equal("till-1", _config.Load().KeyId);
        }

        [Fact]
        public void CheckInWithKnownCodeAddsBonusPaymentAndNotifies()
        {
            Start();
            CustomNotificationViewModel notification = null;
            TestDialogService.OnDialog = (vm, scope) =>
            {
                if (vm is ScanHandlingViewModel)
                {
                    // Simulates the cashier scanning a code while the scan dialog is open.
                    scope.Resolve<DialogNotifyService>().OnBarcodeScanned("123456");
                }

                // Keeps the last notification, so later dialogs of other types do not clear it.
                notification = vm as CustomNotificationViewModel ?? notification;
            };

            // With a 1500 order, the test expects a 500 bonus payment for this code.
            var order = _host.OpenOrder(1500);
            _host.PressOrderEditScreenButton("Биржа Бонусов", order);

            var payment = order.Payments.Single();
            Assert.Equal((BonusType, 500m), (payment.Type.Name, payment.Sum));
            Assert.Contains(BonusType, notification.Title);
            // The sum is shown with a comma decimal separator, as in "500,00".
            Assert.StartsWith("500,00", notification.DescriptionBold);
        }

        [Fact]
        public void CheckInWithUnknownCodeShowsServerMessage_EmptyManualEntryWarns()
        {
            Start();
            CheckInErrorViewModel error = null;
            // An empty manual entry, which the plug-in must reject with a warning.
            TestDialogService.NumpadInput = string.Empty;
            TestDialogService.OnDialog = (vm, scope) =>
            {
                if (vm is ScanHandlingViewModel)
                {
                    scope.Resolve<DialogNotifyService>().OnBarcodeScanned("999999");
                }

                if (vm is CheckInErrorViewModel dialog)
                {
                    error = dialog;
                    // DefaultIfEmpty keeps Wait from throwing when the command completes without a
                    // value.
                    dialog.ManualCheckInCommand.Execute().DefaultIfEmpty().Wait();
                }
            };

            var order = _host.OpenOrder(1500);
            _host.PressOrderEditScreenButton("Биржа Бонусов", order);

            Assert.Empty(order.Payments);
            Assert.Equal("Гость с кодом 999999 не найден.", error.ErrorMessage);
            Assert.Equal(new[] { "Код клиента должен содержать 6 цифр" }, _host.Warnings);
        }

        [Theory]
        [InlineData("123456", "123456")]
        [InlineData("12345", "")]
        public void ManualCodeInputKeepsSixDigits(string typed, string expected)
        {
            TestDialogService.NumpadInput = typed;
            // A five-digit entry yields null, compared here as an empty string.
            Assert.Equal(expected, new ViewService(new TestDialogService(null), new LoggerConfiguration().CreateLogger()).ShowManualCodeInput() ?? string.Empty);
        }
    }
}
