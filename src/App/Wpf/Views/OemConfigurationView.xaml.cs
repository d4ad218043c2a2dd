/*
 * Edits the processing host, registration host, key id and secret key through two-way bindings to
 * text inputs. The stored configuration is loaded when the control is loaded, and
 * SaveConfigCommand saves it when the continue button is clicked. While the view is active, its
 * own Visibility follows SaveConfigCommand.IsExecuting through TrueToHiddenConverter. Every
 * binding is disposed when the view deactivates. The theme from ResourceService is applied once,
 * in the constructor.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using Plugin.App.Wpf.ViewModels.Configs;
using Plugin.Sdk.Wpf.Converters;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;
using Splat;

namespace Plugin.App.Wpf.Views
{
    /// <summary>
    /// Представление.
    /// </summary>
    public partial class OemConfigurationView : IViewFor<OemConfigurationViewModel>
    {
        #region Dependency Properties

        /// <summary>
        /// Зависимое свойство для хранения модели представления.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ViewModelProperty =
            System.Windows.DependencyProperty.Register(nameof(ViewModel), typeof(OemConfigurationViewModel), typeof(OemConfigurationView));

        /// <summary>
        /// Модель представления.
        /// </summary>
        public OemConfigurationViewModel? ViewModel
        {
            get => (OemConfigurationViewModel?)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
        
        #endregion

        #region Implementation of IViewFor<OemConfigurationViewModel>

        /// <inheritdoc />
        object? IViewFor.ViewModel
        {
            get => ViewModel;
            set => ViewModel = (OemConfigurationViewModel?)value;
        }

        #endregion

        /// <summary>
        /// Конструктор.
        /// </summary>
        public OemConfigurationView()
        {
            InitializeComponent();

            // Placing the bindings inside WhenActivated ties their lifetime to the view's
            // activation, so they are not kept alive after the view is removed.
            this.WhenActivated(disposable =>
            {
                this
                    .Bind(ViewModel, x => x.ProcessingHost, x => x.ProcessingHostInput.Text)
                    .DisposeWith(disposable);
                
                this
                    .Bind(ViewModel, x => x.RegistrationHost, x => x.RegistrationHostInput.Text)
                    .DisposeWith(disposable);
                
                this
                    .Bind(ViewModel, x => x.KeyId, x => x.KeyIdInput.Text)
                    .DisposeWith(disposable);
                
                // The secret key is bound two-way like the other fields, so whatever is typed
                // reaches the view model before the save command reads it.
                this
                    .Bind(ViewModel, x => x.SecretKey, x => x.SecretInput.Text)
                    .DisposeWith(disposable);

                this.BindCommand(ViewModel, x => x.SaveConfigCommand, x => x.ContinueButton)
                    .DisposeWith(disposable);
                
                // WhenAnyObservable switches to the new IsExecuting stream whenever ViewModel is
                // replaced. The null-forgiving operator only silences the compiler and does not
                // guard against null at runtime.
                this.WhenAnyObservable(x => x.ViewModel!.SaveConfigCommand.IsExecuting)
                    .BindTo(this, x => x.Visibility, null, new TrueToHiddenConverter())
                    .DisposeWith(disposable);
                
                this.BindCommand(ViewModel, x => x.CloseCommand, x => x.CloseButton)
                    .DisposeWith(disposable);
            });
            
            // When the service is not registered, the null-conditional call skips theming.
            var resourceService = Locator.Current.GetService<ResourceService>();
            resourceService?.SetTheme(Resources);
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Execute returns a cold observable, and RunAsync subscribes to it so the load starts.
            // The result is discarded, so the handler does not wait for the load to finish. The
            // default token means the load cannot be cancelled. If ViewModel is null, this line
            // throws NullReferenceException.
            _ = ViewModel!.LoadConfigCommand.Execute().RunAsync(default(CancellationToken));
        }

        private void ContinueButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }
    }
}
