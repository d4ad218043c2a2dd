/*
 * Shows modal WPF dialogs on a dedicated STA thread, created by the first call and kept for the
 * service's lifetime. Each public method moves its work onto that thread with a synchronous
 * Invoke, so the caller blocks until the window closes and can then read the result. Every window
 * is built by CreateWindow, which applies the theme and turns typed text followed by Enter into a
 * scan event. The simple dialogs share CreatePanel, which lays out the title, text, content and a
 * row of buttons that close the window. Routed dialogs resolve their view model from the container
 * and find the matching view through ReactiveUI's view locator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Autofac;
using Autofac.Core;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using Splat;
using TerminalMonitoring.Sdk.Models;

namespace Plugin.Sdk.Wpf.Services
{
    /// <summary>
    /// Диалоги WPF: модальные окна в отдельном UI-потоке, который запускается при первом диалоге.
    /// </summary>
    public sealed class DialogService : IDialogService, IDisposable
    {
        private readonly object _lock = new object();
        private readonly ILifetimeScope _scope;
        private readonly DialogNotifyService _notifyService;
        private readonly Assembly _viewsAssembly;
        /// <summary>
        /// Stays null until the first dialog; it is assigned only after the UI thread is running
        /// and ReactiveUI has been pointed at it.
        /// </summary>
        private Dispatcher _dispatcher;

        /// <param name="scope">Контейнер вью-моделей.</param>
        /// <param name="notifyService">События окон диалогов.</param>
        /// <param name="viewsAssembly">Сборка с представлениями.</param>
        public DialogService(ILifetimeScope scope, DialogNotifyService notifyService, Assembly viewsAssembly)
        {
            _scope = scope;
            _notifyService = notifyService;
            _viewsAssembly = viewsAssembly;
        }

        /// <inheritdoc />
        public void ShowDialog<TViewModel>(ProcessAttachingType attachingType, string title, params Parameter[] parameters)
            where TViewModel : IRoutableViewModel
        {
            Invoke(() =>
            {
                var window = CreateWindow(title);
                var screen = new AppRouterScreen(window);
                // The window's screen is added as the IScreen parameter next to the caller's
                // parameters, so the view model can navigate inside this window.
                var viewModel = _scope.Resolve<TViewModel>(parameters.Append(TypedParameter.From<IScreen>(screen)));
                var view = ViewLocator.Current.ResolveView(viewModel)
                           ?? throw new InvalidOperationException($"Нет представления для {typeof(TViewModel).Name}");
                view.ViewModel = viewModel;
                window.Content = view;
                // Subscribe is required because ReactiveCommand.Execute does nothing until its
                // observable is subscribed; navigating puts the view model on this window's router
                // stack.
                screen.Router.Navigate.Execute(viewModel).Subscribe();
                window.ShowDialog();
            });
        }

        /// <inheritdoc />
        public string ShowNumpad(string title, string description, int maxLength, InputPresenterType presenterType, string okText, string cancelText)
        {
            // Stays null unless OK is pressed, so null means the dialog was cancelled or closed,
            // while OK returns the text, which may be empty.
            string result = null;
            Invoke(() =>
            {
                var input = new TextBox { MaxLength = maxLength, FontSize = 28, Margin = new Thickness(0, 10, 0, 10) };
                // Rejects any typed input that contains a non-digit character.
                input.PreviewTextInput += (s, e) => e.Handled = !e.Text.All(char.IsDigit);
                var keys = new UniformGrid { Columns = 3 };
                // Keys fill a three-column grid in this order, so backspace ends up bottom left
                // and 0 in the middle of the last row.
                foreach (var key in "123456789⌫0")
                {
                    var button = new Button { Content = key.ToString(), MinWidth = 70, MinHeight = 60, Margin = new Thickness(3) };
                    // Backspace removes the last character and does nothing on empty text; a digit
                    // is appended and cut to maxLength, so with maxLength 6 and "123456" already
                    // entered, pressing 7 keeps "123456".
                    button.Click += (s, e) => input.Text = key == '⌫'
                        ? input.Text.Substring(0, Math.Max(0, input.Text.Length - 1))
                        : (input.Text + key).Substring(0, Math.Min(maxLength, input.Text.Length + 1));
                    keys.Children.Add(button);
                }

                var window = CreateWindow(title);
                window.Content = CreatePanel(window, description, new UIElement[] { input, keys },
                    (okText ?? "OK", () => result = input.Text), (cancelText ?? "Отмена", null));
                window.ShowDialog();
            });
            return result;
        }

        /// <inheritdoc />
        public void ShowNotification(string title, string message, string buttonText)
        {
            Invoke(() =>
            {
                var window = CreateWindow(title);
                window.Content = CreatePanel(window, message, new UIElement[0], (buttonText, null));
                window.ShowDialog();
            });
        }

        /// <inheritdoc />
        public void ShowDiagnostics(string title, string description, string closeText, Func<IEnumerable<DiagnosticItem>> getItems)
        {
            // The items are collected on the calling thread before switching to the UI thread, so
            // a slow getItems delays the dialog without blocking the dialog thread.
            var items = getItems().ToList();
            Invoke(() =>
            {
                var lines = items.Select(item => (UIElement) new TextBlock
                {
                    Text = $"{(item.Success ? "✓" : "✗")} {item.DiagnosticKey} {item.Description}",
                    Foreground = item.Success ? Brushes.Green : Brushes.Red,
                    TextWrapping = TextWrapping.Wrap,
                    Margin = new Thickness(0, 5, 0, 5),
                });
                var window = CreateWindow(title);
                window.Content = CreatePanel(window, description, lines.ToArray(), (closeText, null));
                window.ShowDialog();
            });
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Ends the UI thread's message loop, but only if a dialog ever started it.
            _dispatcher?.InvokeShutdown();
        }

        private void Invoke(Action action)
        {
            // The lock lets only one caller start the UI thread; callers waiting on it then find
            // _dispatcher already set and skip the start.
            lock (_lock)
            {
                if (_dispatcher == null)
                {
                    StartUiThread();
                }
            }

            // Dispatcher.Invoke is synchronous, and a call made from the UI thread itself runs
            // directly, so one dialog can open another.
            _dispatcher.Invoke(action);
        }

        private void StartUiThread()
        {
            Dispatcher dispatcher = null;
            // The event makes this method wait until the new thread has captured its dispatcher;
            // without it, dispatcher could still be null on the lines below.
            using (var started = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    dispatcher = Dispatcher.CurrentDispatcher;
                    started.Set();
                    Dispatcher.Run();
                });
                // WPF windows need an STA thread; marking it as background lets the process exit
                // without waiting for this loop.
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                started.Wait();
            }

            // ReactiveUI's main-thread scheduler and view registrations are set once, before
            // _dispatcher is published, so no dialog runs without them.
            RxApp.MainThreadScheduler = new DispatcherScheduler(dispatcher);
            Locator.CurrentMutable.RegisterViewsForViewModels(_viewsAssembly);
            _dispatcher = dispatcher;
        }

        private Window CreateWindow(string title)
        {
            var window = new Window
            {
                Title = title ?? string.Empty,
                MinWidth = 420,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Topmost = true,
            };
            // Text typed into any element of the window is collected, and Enter sends it trimmed
            // as a scan and starts over; a scanner that types 123456 and then Enter produces
            // "123456".
            var typed = new StringBuilder();
            window.PreviewTextInput += (s, e) => typed.Append(e.Text);
            window.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    _notifyService.OnBarcodeScanned(typed.ToString().Trim());
                    typed.Clear();
                }
            };
            // The theme is applied only if a ResourceService is registered with Splat; otherwise
            // the window keeps the default styles.
            Locator.Current.GetService<ResourceService>()?.SetTheme(window.Resources);
            return window;
        }

        /// <summary>
        /// Each button runs its action, if it has one, and then closes the window, which ends the
        /// ShowDialog call waiting in the caller.
        /// </summary>
        private static StackPanel CreatePanel(Window window, string text, UIElement[] content, params (string Text, Action OnClick)[] buttons)
        {
            var panel = new StackPanel { Margin = new Thickness(20) };
            panel.Children.Add(new TextBlock { Text = window.Title, FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(new TextBlock { Text = text ?? string.Empty, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 10, 0, 10) });
            content.ToList().ForEach(element => panel.Children.Add(element));
            var row = new UniformGrid { Rows = 1 };
            foreach (var (buttonText, onClick) in buttons)
            {
                var button = new Button { Content = buttonText, MinHeight = 50, Margin = new Thickness(3) };
                button.Click += (s, e) =>
                {
                    onClick?.Invoke();
                    window.Close();
                };
                row.Children.Add(button);
            }

            panel.Children.Add(row);
            return panel;
        }
    }
}
