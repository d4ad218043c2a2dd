/*
 * Abstract base for the plugin entry point that the host creates. Its constructor builds a file
 * logger, then fills an Autofac container with SDK services, the plugin's own registrations and
 * attribute-marked types from the derived class's assembly, and starts the plugin. Dispose
 * reverses this order: it stops the plugin, disposes every subscription, then the container, and
 * finally the logger. TPlugin is created by new() in a field initializer before the constructor
 * body runs, and TConstants supplies the name and version that are logged at start.
 */
using System;
using System.IO;
using System.Reactive.Disposables;
using System.Reflection;
using Autofac;
using Plugin.Sdk.Extensions;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.Services;
using Resto.Front.Api;
using Resto.Front.Api.Devices;
using Serilog;
using Serilog.Core;

namespace Plugin.Sdk
{
    /// <summary>
    /// Точка входа плагина iiko Front с WPF: журнал, контейнер, запуск и остановка плагина.
    /// </summary>
    /// <typeparam name="TPlugin">Плагин.</typeparam>
    /// <typeparam name="TConstants">Константы плагина.</typeparam>
    public abstract class EntryPointWpfV8<TPlugin, TConstants> : Resto.Front.Api.IFrontPlugin
        where TPlugin : Interfaces.IFrontPlugin, new()
        where TConstants : IGeneralConstantsService, new()
    {
        private readonly CompositeDisposable _subscription = new CompositeDisposable();
        private readonly TPlugin _plugin = new TPlugin();
        private readonly Logger _logger;
        private readonly IContainer _container;

        /// <summary>
        /// Запуск плагина.
        /// </summary>
        protected EntryPointWpfV8()
        {
            // The log is written to Logs/plugin.log next to the derived plugin's assembly; shared:
            // true lets several processes write to the same file.
            var folder = Path.GetDirectoryName(GetType().Assembly.Location);
            _logger = GetLoggerConfiguration()
                .WriteTo.File(Path.Combine(folder, "Logs", "plugin.log"), shared: true)
                .CreateLogger();

            try
            {
                // SDK registrations come before the plugin's Configuration, so the plugin can
                // override them, because Autofac uses the last registration made for a service.
                var builder = PreBuild(new ContainerBuilder(), GetType().Assembly);
                _plugin.Configuration(builder);
                _container = builder.Build();

                // Resolving each precreation type creates that singleton right away; those that
                // are cheque task processors are registered with the host, and the registration
                // handles are kept in the subscription.
                foreach (var type in _container.GetPrecreationTypes())
                {
                    if (_container.Resolve(type) is IChequeTaskProcessor processor)
                    {
                        _subscription.Add(PluginContext.Operations.RegisterChequeTaskProcessor(processor));
                    }
                }

                var constants = _container.Resolve<IGeneralConstantsService>();
                _logger.Information("Запуск плагина {ProjectName} {ReleaseVersion} {@Tags}",
                    constants.ProjectName, constants.ReleaseVersion, _plugin.GetTags(_container));
                _plugin.Run(_container, _subscription);
            }
            catch (Exception e)
            {
                _logger.Error(e, e.Message);
                // Rethrows after logging so the host sees that start failed.
                throw;
            }
        }

        /// <summary>
        /// Настройки журнала; SDK добавляет запись в файл в папке плагина.
        /// </summary>
        protected virtual LoggerConfiguration GetLoggerConfiguration()
        {
            return new LoggerConfiguration();
        }

        /// <summary>
        /// Регистрация сервисов SDK и классов сборки плагина.
        /// </summary>
        public virtual ContainerBuilder PreBuild(ContainerBuilder builder, Assembly assembly)
        {
            // The logger and the host's operations object are external instances, so disposing the
            // container leaves them alone; the logger is disposed explicitly at the end of
            // Dispose.
            builder.RegisterInstance(_logger).As<ILogger>().ExternallyOwned();
            builder.RegisterType<TConstants>().As<IGeneralConstantsService>().SingleInstance();
            builder.RegisterInstance(PluginContext.Operations).As<IOperationService>().ExternallyOwned();
            builder.RegisterType<DialogNotifyService>().AsSelf().As<IDialogNotifyService>().SingleInstance();
            // The plugin assembly is given to DialogService as the place where it looks for views.
            builder.RegisterType<DialogService>().As<IDialogService>().WithParameter(TypedParameter.From(assembly)).SingleInstance();
            return builder.RegisterRoutableViewModels(assembly).RegisterPrecreationTypes(assembly);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            try
            {
                // Stop runs while the container and subscriptions are still alive, and a failure
                // is only logged, so the cleanup below still happens.
                _plugin.Stop(_container);
            }
            catch (Exception e)
            {
                _logger.Error(e, e.Message);
            }

            _subscription.Dispose();
            _container.Dispose();
            _logger.Information("Плагин остановлен");
            // The logger is disposed last because the line before still writes to it.
            _logger.Dispose();
        }
    }
}
