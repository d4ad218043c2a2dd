/*
 * Shows a message while a marking code is being processed, with a close button bound to the view
 * model's CloseCommand only while the view is active. ViewModel is backed by a dependency property
 * that both IViewFor accessors share. The constructor applies the theme from ResourceService to
 * the view's resources when that service is registered.
 */
using System.Reactive.Disposables;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;
using Splat;

namespace Plugin.App.Wpf.Views
{
    /// <summary>
    /// Представление для отображения на экране сообщения об обработке кода маркировки
    /// </summary>
    public partial class ScanHandlingView : IViewFor<ScanHandlingViewModel>
    {
        #region Dependency Properties

        /// <summary>
        /// Зависимое свойство для хранения модели представления.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ViewModelProperty =
            System.Windows.DependencyProperty.Register(nameof(ViewModel), typeof(ScanHandlingViewModel), typeof(ScanHandlingView));

        /// <summary>
        /// Модель представления.
        /// </summary>
        public ScanHandlingViewModel? ViewModel
        {
            get => (ScanHandlingViewModel?)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
        
        #endregion

        #region Implementation of IViewFor<ScanHandlingViewModel>

        /// <inheritdoc />
        object? IViewFor.ViewModel
        {
            get => ViewModel;
            // A non-null object of another type causes InvalidCastException.
            set => ViewModel = (ScanHandlingViewModel?)value;
        }

        #endregion

        /// <summary>
        /// Конструктор.
        /// </summary>
        public ScanHandlingView()
        {
            InitializeComponent();

            // The command binding is disposed on deactivation and made again on the next
            // activation.
            this.WhenActivated(disposable =>
            {
                this.BindCommand(ViewModel, x => x.CloseCommand, x => x.CloseButton)
                    .DisposeWith(disposable);
            });
            
            // A missing ResourceService leaves the default resources unchanged.
            var resourceService = Locator.Current.GetService<ResourceService>();
            resourceService?.SetTheme(Resources);
        }
    }
}
