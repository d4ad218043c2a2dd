/*
 * Wires the OEM loyalty feature into the plugin. One extension registers the OEM client, settings,
 * registration, loyalty, payment and view services as container singletons. The other is called
 * once the container is built and adds a settings button to the plugins menu and a button to the
 * order edit screen. The order button asks the view service for a scanned code, parses it as an
 * integer client id and passes it to the loyalty service, showing an error dialog if either step
 * fails. Every button action runs through Run, so an exception is logged instead of being thrown
 * back into the host.
 */
using System;
using System.Reactive.Disposables;
using Autofac;
using Oem.Client.Interfaces;
using Oem.Client.Models;
using Oem.Client.Services;
using Oem.Core.Interfaces;
using Oem.Core.Services;
using Plugin.App.Services;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Services;
using Resto.Front.Api;
using ILogger = Serilog.ILogger;
using Splat;

namespace Oem.Core.Extensions
{
    /// <summary>
    /// Подключение OEM к плагину.
    /// </summary>
    public static class OemCoreExtensions
    {
        /// <summary>
        /// Зарегистрировать клиент, настройки и сервисы OEM.
        /// </summary>
        /// <typeparam name="TViewService">Окна плагина.</typeparam>
        public static ContainerBuilder RegisterOemCoreDependencies<TViewService>(this ContainerBuilder builder)
            where TViewService : IViewService
        {
            // Each registration is a single instance, so every service that depends on the client,
            // the settings service or the view service shares the same object; TViewService is the
            // plugin's own window implementation exposed as IViewService.
            builder.RegisterType<ConfigurationService<OemConfig>>().AsSelf().SingleInstance();
            builder.RegisterType<OemClient>().As<IOemClient>().SingleInstance();
            builder.RegisterType<RegistrationService>().As<IRegistrationService>().SingleInstance();
            builder.RegisterType<LoyaltyService>().As<ILoyaltyService>().SingleInstance();
            builder.RegisterType<PaymentService>().As<IPaymentService>().SingleInstance();
            builder.RegisterType<TViewService>().As<IViewService>().SingleInstance();
            return builder;
        }

        /// <summary>
        /// Добавить кнопки настроек и регистрации гостя в iiko Front.
        /// </summary>
        public static void OnRun(this IContainer container, CompositeDisposable subscription)
        {
            var operationService = container.Resolve<IOperationService>();
            var viewService = container.Resolve<IViewService>();
            var loyaltyService = container.Resolve<ILoyaltyService>();
            var logger = container.Resolve<ILogger>();

            // Registers the theme that DialogService looks up through Splat each time it builds a
            // window.
            Locator.CurrentMutable.RegisterLazySingleton<ResourceService>(() => new ExampleResourceService());

            // The disposables returned for both buttons go into the caller's composite, which
            // EntryPointWpfV8 disposes when the plugin stops.
            subscription.Add(operationService.AddButtonToPluginsMenu("Настройки Биржа Бонусов",
                e => Run(logger, viewService.ShowConfiguration)));
            subscription.Add(operationService.AddButtonToOrderEditScreen("Биржа Бонусов", e => Run(logger, () =>
            {
                var code = viewService.ShowScanWaiting(e.os, e.order);
                // errorMessage starts as the format text and is only replaced by TryAuthorizate's
                // out value when parsing succeeds; thanks to short-circuiting, "12a" fails
                // int.TryParse and shows this text without a server call, "123456" is sent, and a
                // null code (no scan) shows nothing.
                var errorMessage = "Код клиента должен содержать 6 цифр";
                if (code != null && (!int.TryParse(code, out var clientId)
                                     || !loyaltyService.TryAuthorizate(clientId, e.order, e.os, out errorMessage)))
                {
                    viewService.ShowCheckInErrorDialog(errorMessage, e.os, e.order, e.vm);
                }
            })));
        }

        /// <summary>
        /// Logs and swallows any exception from a button action so it never reaches the caller.
        /// </summary>
        private static void Run(ILogger logger, Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                logger.Error(e, e.Message);
            }
        }
    }
}
