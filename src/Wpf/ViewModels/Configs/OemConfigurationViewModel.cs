/*
 * Backs the screen where the OEM connection settings are entered: processing host, registration
 * host, key id and secret key. LoadConfigCommand copies the stored configuration into these
 * properties on the main thread. SaveConfigCommand, enabled only while ProcessingHost is
 * non-empty, builds a new OemConfig from them and hands it to the registration service. A
 * successful registration shows a success notice and closes the window; a failed one shows an
 * error notice and leaves the form open for correction. Exceptions from both commands are logged,
 * not rethrown.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using Oem.Client.Models;
using Oem.Core.Interfaces;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;
using Splat;

namespace Plugin.App.Wpf.ViewModels.Configs
{
    /// <summary>
    /// Вью модель "Настроек плагина через OEM".
    /// </summary>
    public class OemConfigurationViewModel : ReactiveObject, IRoutableViewModel, IEnableLogger
    {
        private readonly IRegistrationService _registrationService;
        /// <summary>
        /// Holds the ThrownExceptions subscriptions of the two commands; Close disposes it before
        /// closing the view.
        /// </summary>
        private readonly CompositeDisposable _disposables;

        private readonly ILogger _logger;
        private readonly ConfigurationService<OemConfig> _configurationService;
        private readonly IDialogService _dialogService;

        private OemConfig _config;
        
        public IObservable<Boolean> CanSaveConfigObservable { get; }

        /// <inheritdoc />
        public OemConfigurationViewModel(
            ILogger logger,
            ConfigurationService<OemConfig> configurationService,
            IScreen screen,
            IRegistrationService registrationService,
            IDialogService dialogService)
        {
            _registrationService = registrationService;

            HostScreen = screen;
            
            _configurationService = configurationService;
            _dialogService = dialogService;
            _logger = logger;
            
            // Re-evaluated on each ProcessingHost change and used as the canExecute of
            // SaveConfigCommand; the other three fields are not checked.
            CanSaveConfigObservable = this.WhenAnyValue(x => x.ProcessingHost, CanSaveConfig);

            LoadConfigCommand = ReactiveCommand.CreateFromObservable(LoadConfig);
            SaveConfigCommand = ReactiveCommand.CreateFromObservable(SaveConfig, CanSaveConfigObservable);

            _disposables = new CompositeDisposable
            {
                LoadConfigCommand.ThrownExceptions.Subscribe(ex => _logger.Error(ex, ex.Message)),
                SaveConfigCommand.ThrownExceptions.Subscribe(ex => _logger.Error(ex, ex.Message))
            };
        }

        /// <summary>
        /// Хост эквайринга
        /// </summary>
        [Reactive] public string ProcessingHost { get; set; }
        
        /// <summary>
        /// Хост для обращения для регистрации
        /// </summary>
        [Reactive] public string RegistrationHost { get; set; }
        
        /// <summary>
        /// Номер ключа
        /// </summary>
        [Reactive] public string KeyId { get; set; }

        /// <summary>
        /// Секретный ключ
        /// </summary>
        [Reactive] public string SecretKey { get; set; }

        public Dispatcher Dispatcher => ((AppRouterScreen) HostScreen).View.Dispatcher;

        public string UrlPathSegment => nameof(OemConfigurationViewModel);

        public IScreen HostScreen { get; }

        /// <summary>
        /// Команда "Загрузить конфиг"
        /// </summary>
        public ReactiveCommand<Unit, Unit> LoadConfigCommand { get; }

        /// <summary>
        /// Команда "Сохранить конфиг"
        /// </summary>
        public ReactiveCommand<Unit, Unit> SaveConfigCommand { get; }
        
        /// <summary>
        /// Being expression-bodied, this property builds a new command on every read; each instance
        /// runs Close when executed.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CloseCommand => ReactiveCommand.CreateFromObservable(Close);

        public IObservable<Unit> Close() =>
            Observable.Start(() =>
            {
                _disposables?.Dispose();
                (HostScreen as AppRouterScreen).View.Close();
            }, RxApp.MainThreadScheduler);

        public IObservable<Unit> LoadConfig() =>
            Observable.Start(() =>
            {
                // The loaded config is kept in _config and its four values are copied into the
                // bound properties; saving does not reuse this instance but builds a fresh
                // OemConfig.
                _config = _configurationService.Load();
                ProcessingHost = _config.ProcessingHost;
                RegistrationHost = _config.RegistrationHost;
                KeyId = _config.KeyId;
                SecretKey = _config.SecretKey;
            }, RxApp.MainThreadScheduler);
        
        public IObservable<Unit> SaveConfig() => Observable.StartAsync(() =>
        {
            return Task.Factory.StartNew(() =>
            {
                var config = new OemConfig
                {
                    ProcessingHost = ProcessingHost,
                    RegistrationHost = RegistrationHost,
                    KeyId = KeyId,
                    SecretKey = SecretKey
                };
                // Registration runs on a task-pool task so the window stays responsive; the
                // notifications then go through Dispatcher.Invoke because they must be shown on
                // the window's thread.
                var isSuccess = _registrationService.TryRegisterAndApplyNewConfig(config);

                if (isSuccess)
                {
                    Dispatcher.Invoke(() =>
                    {
                        _dialogService.ShowNotification("УСПЕШНО", "Плагин успешно настроен.", "ХОРОШО");
                    });
                    // The returned observable is not subscribed, but Observable.Start schedules
                    // its action at once, so the window is still closed on the main thread
                    // scheduler.
                    Close();
                }
                else
                {
                    Dispatcher.Invoke(() =>
                    {
                        _dialogService.ShowNotification("ОШИБКА",
                            "Вернитесь на предыдущий шаг и проверьте корректность введённых данных.", "НАЗАД");
                    });
                }
            });
        }, RxApp.MainThreadScheduler);

        /// <summary>
        /// null or "" disables saving; any other string, even one of only whitespace, enables it.
        /// </summary>
        internal bool CanSaveConfig(string processingHost) => !string.IsNullOrEmpty(processingHost);
    }
}
