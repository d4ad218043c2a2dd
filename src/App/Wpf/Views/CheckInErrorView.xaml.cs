/*
 * Binds a check-in error screen to its view model once the control is activated. The bindings
 * cover the error text and three buttons wired to the manual check-in, scan check-in and close
 * commands. The IsExecuting streams of the apply, manual and scan commands switch visibility.
 * Every binding is added to the activation disposable, so deactivation releases it and the next
 * activation builds it again. The view model lives in a dependency property, which both the typed
 * and the IViewFor accessors read and write.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Wpf.Converters;
using ReactiveUI;
using Splat;

namespace Plugin.App.Wpf.Views
{
    /// <summary>
    /// Логика взаимодействия для CheckInErrorView.xaml
    /// </summary>
    public partial class CheckInErrorView : UserControl, IViewFor<CheckInErrorViewModel>
    {
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            "ViewModel", typeof(CheckInErrorViewModel), typeof(CheckInErrorView));

        public CheckInErrorView()
        {
            InitializeComponent();

            this.WhenActivated(w =>
            {
                this.Bind(ViewModel, vm => vm.ErrorMessage, v => v.ErrorMessageTextBlock.Text)
                    .DisposeWith(w);

                this.BindCommand(
                        ViewModel,
                        x => x.ManualCheckInCommand,
                        x => x.ManualCheckInButton)
                    .DisposeWith(w);

                this.BindCommand(
                        ViewModel,
                        x => x.ScanCheckInCommand,
                        x => x.ScanCheckInButton)
                    .DisposeWith(w);

                this.BindCommand(
                        ViewModel,
                        x => x.CloseCommand,
                        x => x.CloseButton)
                    .DisposeWith(w);

                // While ApplyClientCommand runs, the progress panel is shown and the next binding
                // hides the error panel, so the two swap places for the duration of the command.
                this
                    .WhenAnyObservable(x => x.ViewModel.ApplyClientCommand.IsExecuting)
                    .BindTo(this, v => v.ScanValueApplyingStackPanel.Visibility,
                        null, new TrueToVisibleConverter())
                    .DisposeWith(w);

                this
                    .WhenAnyObservable(x => x.ViewModel.ApplyClientCommand.IsExecuting)
                    .BindTo(this, v => v.ErrorMessageStackPanel.Visibility,
                        null, new TrueToHiddenConverter())
                    .DisposeWith(w);

                // Both check-in commands feed the control's own Visibility, and the stream that
                // emitted last wins, so the whole control hides while a check-in is executing.
                this
                    .WhenAnyObservable(x => x.ViewModel.ManualCheckInCommand.IsExecuting)
                    .BindTo(this, v => v.Visibility,
                        null, new TrueToHiddenConverter())
                    .DisposeWith(w);

                this
                    .WhenAnyObservable(x => x.ViewModel.ScanCheckInCommand.IsExecuting)
                    .BindTo(this, v => v.Visibility,
                        null, new TrueToHiddenConverter())
                    .DisposeWith(w);
            });

            // Applies theme resources when a locator and a ResourceService are available;
            // otherwise the null-conditional calls make this a no-op.
            Locator.Current?.GetService<Sdk.Wpf.Services.ResourceService>()?.SetTheme(Resources);
        }

        public CheckInErrorViewModel ViewModel
        {
            get => (CheckInErrorViewModel) GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }

        object IViewFor.ViewModel
        {
            get => ViewModel;
            // A value that is not a CheckInErrorViewModel makes the cast throw
            // InvalidCastException, while null passes through.
            set => ViewModel = (CheckInErrorViewModel) value;
        }
    }
}
