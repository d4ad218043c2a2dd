/*
 * Waits for a barcode scan while a ScanHandlingViewModel is the router's current view model,
 * passes the scanned text to a caller-supplied callback, then closes the hosting window. A router
 * subscription attaches to the notify service's BarcodeScanned stream when this type becomes
 * current and disposes that subscription when another view model takes over. Null or empty scans
 * are filtered out before reaching the callback. Closing takes the same path as the close command:
 * Close marshals CloseWindow onto the view dispatcher, which closes the AppRouterScreen's view and
 * disposes the model. Disposal releases both the exception subscription and the scan subscription.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Plugin.Sdk.Wpf.Interfaces;
using ReactiveUI;
using Serilog;

namespace Plugin.App.Wpf.ViewModels
{
    /// <summary>
    /// Вью-модель скана
    /// </summary>
    public class ScanHandlingViewModel : ReactiveObject, IRoutableViewModel, IDisposable
    {
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly ILogger _logger;
        private readonly Action<string> _scanValue;
        private readonly IDialogNotifyService _notifyService;
        /// <summary>
        /// The scan subscription is created on activation and disposed on deactivation or in
        /// Dispose.
        /// </summary>
        private IDisposable _subscriptionToScan;
        
        public ScanHandlingViewModel(IDialogNotifyService dialogNotifyService, ILogger logger, Action<string> scanValue, IScreen screen)
        {
            _logger = logger;
            _scanValue = scanValue;
            _notifyService = dialogNotifyService;
            HostScreen = screen;
            
            CloseCommand = ReactiveCommand.CreateFromObservable(
                    CloseObservable);
            
            HostScreen.Router.CurrentViewModel.WhereNotNull().Subscribe(
                route =>
                {
                    // This is a type test, not an identity check, so any ScanHandlingViewModel
                    // becoming current attaches this instance to the scanner.
                    if (route is ScanHandlingViewModel)
                    {
                        _subscriptionToScan = _notifyService.BarcodeScanned
                            .Where(q=>!string.IsNullOrEmpty(q))
                            .Subscribe(e => { OnScan(e); });
                    }
                    else
                    {
                        // Disposing here stops scans from reaching the callback while another view
                        // model is shown.
                        _subscriptionToScan?.Dispose();
                    }
                });
            
            CloseCommand
                .ThrownExceptions
                .Subscribe(CommandThrownExceptionsHandler)
                .DisposeWith(_disposables);
        }

        /// <summary>
        /// Обработчик исключений для команд
        /// </summary>
        /// <param name="ex">Исключение</param>
        private void CommandThrownExceptionsHandler(Exception ex)
        {
            _logger?.Error(ex, ex.Message);
        }

        /// <summary>
        /// Диспетчер представления
        /// </summary>
        private System.Windows.Threading.Dispatcher Dispatcher => (HostScreen as Sdk.Wpf.ViewModels.AppRouterScreen)?.View.Dispatcher;
        
        public string UrlPathSegment => "CheckInErrorView";

        /// <summary>
        /// Хост, управляющий этой моделью представления
        /// </summary>
        public IScreen HostScreen { get; }
        
        /// <summary>
        /// Команда закрытия
        /// </summary>
        public ReactiveCommand<Unit, Unit> CloseCommand { get; }

        /// <summary>
        /// Обработка скана
        /// </summary>
        /// <param name="scanValue">Значение скана</param>
        private void OnScan(string scanValue)
        {
            try
            {
                // If the callback throws, the exception is logged and Close is skipped, so the
                // window stays open and keeps listening.
                _scanValue.Invoke(scanValue);
                Close();
            }
            catch (Exception e)
            {
                _logger.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Закрытие окна
        /// </summary>
        private void Close()
        {
            try
            {
                // A null dispatcher skips CloseWindow entirely, so on that path the model is not
                // disposed and the scan subscription stays active.
                Dispatcher?.Invoke(CloseWindow);
            }
            catch (Exception e)
            {
                _logger.Error(e, e.Message);
            }
        }
        
        /// <summary>
        /// Обсервбл для закрытия окна
        /// </summary>
        /// <returns></returns>
        private IObservable<Unit> CloseObservable()
        {
            // The close task runs on a pool thread, while RxApp.MainThreadScheduler is given as
            // the scheduler for the command's notifications.
            return
                Observable.StartAsync(() =>
                    Task.Factory.StartNew(Close), RxApp.MainThreadScheduler);
        }
        
        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        public void Dispose()
        {
            _disposables?.Dispose();
            // Disposing the scan subscription as well means no later scan reaches the callback
            // once the window has been closed through CloseWindow.
            _subscriptionToScan?.Dispose();
        }

        /// <summary>
        /// Закрытие окна представления
        /// </summary>
        private void CloseWindow()
        {
            try
            {
                if (!(HostScreen is Sdk.Wpf.ViewModels.AppRouterScreen screen))
                    return;

                screen.View.Close();
            }
            finally
            {
                // Runs even when the host is not an AppRouterScreen or closing throws, so the scan
                // subscription ends whenever CloseWindow is entered.
                Dispose();
            }
        }
    }
}
