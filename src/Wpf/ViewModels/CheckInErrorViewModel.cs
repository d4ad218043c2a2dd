/*
 * Drives the dialog shown when a guest could not be checked in to an order: it displays the error
 * text and lets the cashier retry with a code typed on a numpad or read by the scan-waiting view.
 * Both entry commands produce a code string, and the constructor wires them into
 * ApplyClientCommand, which tries to authorize the guest through the loyalty service on a
 * background thread. On success the dialog closes itself; on failure ErrorMessage is replaced by
 * the new error and the cashier can try again. Closing the window also disposes the command
 * wiring.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Threading;
using Oem.Core.Interfaces;
using Plugin.Sdk.Extensions;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;
using Splat;

namespace Plugin.App.Wpf.ViewModels
{
    /// <summary>
    /// Вью-модель диалога ошибки регистрации клиента
    /// </summary>
    public class CheckInErrorViewModel : ReactiveObject, IRoutableViewModel, IEnableLogger, IDisposable
    {
        /// <summary>
        /// Owns the command pipeline and the ThrownExceptions subscriptions; it is disposed when
        /// the window closes, after which an entered code no longer triggers authorization.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        private readonly ILogger _logger;
        private readonly IViewService _viewService;
        private readonly IOperationService _operationService;
        private readonly ILoyaltyService _loyaltyService;
        private readonly IOrder _order;

        /// <inheritdoc />
        public CheckInErrorViewModel(
            string errorMessage,
            IOperationService operationService,
            ILoyaltyService loyaltyService,
            IViewService viewService,
            ILogger logger,
            IOrder order,
            IScreen screen)
        {
            _logger = logger;
            _viewService = viewService;
            _loyaltyService = loyaltyService;
            _operationService = operationService;

            _order = order;

            HostScreen = screen;

            ErrorMessage = errorMessage;

            ApplyClientCommand = ReactiveCommand.CreateFromObservable<string, Unit>(ApplyScanObservable);
            ManualCheckInCommand = ReactiveCommand.CreateFromObservable<string>(ShowNumpadObservable);
            ScanCheckInCommand = ReactiveCommand.CreateFromObservable<string>(ShowScanWaitingObservable);

            CloseCommand = ReactiveCommand.CreateFromObservable<Unit>(CloseObservable);

            // Each non-null code from either entry command is passed to
            // ApplyClientCommand.Execute, and SelectMany subscribes to that execution, so a
            // scanned or typed code starts authorization without a separate button press.
            _disposables.Add(ManualCheckInCommand
                .Merge(ScanCheckInCommand)
                .SelectMany(value => ApplyClientCommand.Execute(value))
                .Subscribe());

            // With a subscriber on ThrownExceptions, ReactiveUI hands command errors to this
            // logger instead of routing them to its default handler, which surfaces them as
            // unhandled exceptions.
            _disposables.Add(ApplyClientCommand.ThrownExceptions.Subscribe(CommandThrownExceptionsHandler));
            _disposables.Add(ManualCheckInCommand.ThrownExceptions.Subscribe(CommandThrownExceptionsHandler));
            _disposables.Add(ScanCheckInCommand.ThrownExceptions.Subscribe(CommandThrownExceptionsHandler));
            _disposables.Add(CloseCommand.ThrownExceptions.Subscribe(CommandThrownExceptionsHandler));
        }

        private void CommandThrownExceptionsHandler(Exception ex)
        {
            _logger?.Error(ex, ex.Message);
        }

        /// <summary>
        /// Dispatcher of the hosting window; it is null when HostScreen is null, and callers use ?.
        /// so nothing is marshalled in that case.
        /// </summary>
        private Dispatcher Dispatcher => ((AppRouterScreen) HostScreen)?.View.Dispatcher;

        /// <inheritdoc />
        public string UrlPathSegment => "CheckInErrorView";

        /// <inheritdoc />
        public IScreen HostScreen { get; }

        /// <summary>
        /// Текст сообщения об ошибке
        /// </summary>
        [Reactive]
        public string ErrorMessage { get; set; }
        
        /// <summary>
        /// Команда "Активировать"
        /// </summary>
        public ReactiveCommand<string, Unit> ApplyClientCommand { get; }
        
        /// <summary>
        /// Команда "Ручной ввод"
        /// </summary>
        public ReactiveCommand<Unit, string> ManualCheckInCommand { get; }
        
        /// <summary>
        /// Команда "Сканирование"
        /// </summary>
        public ReactiveCommand<Unit, string> ScanCheckInCommand { get; }
        
        /// <summary>
        /// Команда "Закрыть"
        /// </summary>
        public ReactiveCommand<Unit, Unit> CloseCommand { get; }

        private IObservable<Unit> ApplyScanObservable(string clientId)
        {
            return Observable.Start(() =>
                {
                    try
                    {
                        // int.Parse throws for a non-numeric or out-of-range code; the exception
                        // is caught below and only logged, so the dialog stays open with its
                        // current message.
                        var isSuccess =
                            _loyaltyService.TryAuthorizate(int.Parse(clientId), _order, _operationService, out var errorMessage);
                        if (isSuccess)
                        {
                            // The authorization runs on the task pool, so closing and the
                            // ErrorMessage update are marshalled to the window's dispatcher
                            // thread.
                            Dispatcher?.Invoke(Close);
                        }
                        else
                        {
                            Dispatcher?.Invoke(() => ErrorMessage = errorMessage);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, ex.Message);
                    }
                }, RxApp.TaskpoolScheduler)
                .ObserveOn(RxApp.MainThreadScheduler);
        }

        private IObservable<string> ShowNumpadObservable()
        {
            return Observable.Start(() =>
                {
                    try
                    {
                        var result = _viewService.ShowManualCodeInput();
                        // An empty result, which ViewService.ShowManualCodeInput gives for input
                        // under six characters, produces a warning, and nothing is applied.
                        if (string.IsNullOrEmpty(result))
                        {
                            _operationService.AddWarningMessage("Код клиента должен содержать 6 цифр");
                            return null;
                        }
                        return result;
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, ex.Message);
                        return null;
                    }
                }, RxApp.TaskpoolScheduler)
                .Where(value => value != null);
        }

        private IObservable<string> ShowScanWaitingObservable()
        {
            return Observable.Start(() =>
                {
                    try
                    {
                        var result = _viewService.ShowScanWaiting(_operationService, _order);
                        // An empty scan becomes null so the filter below drops it, just like a
                        // missing one.
                        return string.IsNullOrEmpty(result) ? null : result;
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, ex.Message);
                        return null;
                    }
                }, RxApp.TaskpoolScheduler)
                .Where(value => value != null);
        }

        private IObservable<Unit> CloseObservable()
        {
            // Close is started as a separate task and reaches the window only through the
            // dispatcher.
            return Observable.StartAsync(() => Task.Factory.StartNew(Close), RxApp.MainThreadScheduler);
        }

        private void Close()
        {
            try
            {
                Dispatcher?.Invoke(CloseWindow);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, ex.Message);
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _disposables?.Dispose();
        }

        private void CloseWindow()
        {
            try
            {
                if (!(HostScreen is AppRouterScreen screen))
                {
                    return;
                }

                screen.View.Close();
            }
            finally
            {
                // Disposal sits in finally, so the subscriptions are released even when there is
                // no AppRouterScreen to close or closing the view throws.
                Dispose();
            }
        }
    }
}
