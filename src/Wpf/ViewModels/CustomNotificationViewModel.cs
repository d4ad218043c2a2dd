/*
 * Holds the texts of a notification screen and a command that closes the hosting window. The
 * command runs Close on a task-pool thread, and Close marshals CloseWindow onto the view's
 * dispatcher. CloseWindow closes the AppRouterScreen's view when the host is one, then disposes
 * the model. Disposing ends the exception-logging subscription held in the composite disposable.
 * Exceptions surfaced by the command are written to the injected logger instead of propagating.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Serilog;

namespace Plugin.App.Wpf.ViewModels
{
    /// <summary>
    /// Вью-модель пользовательского уведомления
    /// </summary>
    public class CustomNotificationViewModel : ReactiveObject, IRoutableViewModel, IDisposable
    {
        /// <summary>
        /// Owns the ThrownExceptions subscription and is emptied by Dispose, which CloseWindow
        /// calls after closing.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly ILogger _logger;
        
        public CustomNotificationViewModel(ILogger logger, string title, string descriptionNormal, string descriptionBold, IScreen screen)
        {
            _logger = logger;
            HostScreen = screen;

            Title = title;
            DescriptionNormal = descriptionNormal;
            DescriptionBold = descriptionBold;

            // CreateFromObservable calls CloseObservable on each execution, so every execution
            // starts a fresh close task.
            CloseCommand = ReactiveCommand.CreateFromObservable(
                    CloseObservable);
            
            // Observing ThrownExceptions keeps ReactiveUI's default handler from rethrowing
            // command errors; here they are only logged.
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
        /// Заголовок
        /// </summary>
        [Reactive] 
        public string Title { get; set; }

        /// <summary>
        /// Основное сообщение
        /// </summary>
        [Reactive] 
        public string DescriptionNormal { get; set; }

        /// <summary>
        /// Выделенный текст или вторичное сообщение 
        /// </summary>
        [Reactive] 
        public string DescriptionBold { get; set; }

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
        /// Закрытие окна
        /// </summary>
        private void Close()
        {
            try
            {
                // Invoke blocks the pool thread until CloseWindow has run on the UI thread. When
                // the host is not an AppRouterScreen the dispatcher is null, so neither closing
                // nor disposal happens.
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
            // StartNew runs Close on a pool thread, and the command's observable completes once
            // that task finishes; RxApp.MainThreadScheduler is passed as the scheduler for the
            // resulting notifications.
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
        }
        
        /// <summary>
        /// Закрытие окна представления
        /// </summary>
        private void CloseWindow()
        {
            try
            {
                // If the host is not an AppRouterScreen, no view is closed, but the finally block
                // still disposes the model.
                if (!(HostScreen is Sdk.Wpf.ViewModels.AppRouterScreen screen))
                    return;

                screen.View.Close();
            }
            finally
            {
                // Runs even if closing the view throws, so the subscriptions are released whenever
                // CloseWindow is entered.
                Dispose();
            }
        }
    }
}
