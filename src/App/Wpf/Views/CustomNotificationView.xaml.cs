/*
 * Binds a notification view model's title, bold description and normal description to three text
 * blocks, and its close command to the close button. The bindings are created each time the view
 * is activated and are disposed when it deactivates. One dependency property stores the view model
 * and serves both the typed and the untyped IViewFor accessors, so ReactiveUI and WPF see the same
 * value. The constructor also applies the theme from ResourceService to the view's resources.
 */
using System.Reactive.Disposables;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;
using Splat;

namespace Plugin.App.Wpf.Views
{
    /// <summary>
    /// Представление для отображения нотификаций
    /// </summary>
    public partial class CustomNotificationView : IViewFor<CustomNotificationViewModel>
    {
        #region Dependency Properties

        /// <summary>
        /// Зависимое свойство для хранения модели представления.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ViewModelProperty =
            System.Windows.DependencyProperty.Register(nameof(ViewModel), typeof(CustomNotificationViewModel), typeof(CustomNotificationView));

        /// <summary>
        /// Модель представления.
        /// </summary>
        public CustomNotificationViewModel? ViewModel
        {
            get => (CustomNotificationViewModel?)GetValue(ViewModelProperty);
            set => SetValue(ViewModelProperty, value);
        }
        
        #endregion

        #region Implementation of IViewFor<CustomNotificationViewModel>

        /// <inheritdoc />
        object? IViewFor.ViewModel
        {
            get => ViewModel;
            // A non-null value of any other type throws InvalidCastException here, while null
            // clears the property.
            set => ViewModel = (CustomNotificationViewModel?)value;
        }

        #endregion

        /// <summary>
        /// Конструктор.
        /// </summary>
        public CustomNotificationView()
        {
            InitializeComponent();

            this.WhenActivated(disposable =>
            {
                // Bind is two-way, so text changed in the text block is written back to the view
                // model's property.
                this
                    .Bind(ViewModel, vm => vm.Title, v => v.TitleTextBlock.Text)
                    .DisposeWith(disposable);
                
                this
                    .Bind(ViewModel, vm => vm.DescriptionBold, v => v.DescriptionBoldTextBlock.Text)
                    .DisposeWith(disposable);
                
                this
                    .Bind(ViewModel, vm => vm.DescriptionNormal, v => v.DescriptionNormalTextBlock.Text)
                    .DisposeWith(disposable);
                            
                // BindCommand runs CloseCommand when the button is clicked and ties the button's
                // enabled state to whether the command can execute.
                this.BindCommand(ViewModel, x => x.CloseCommand, x => x.CloseButton)
                    .DisposeWith(disposable);
            });
            
            // If no ResourceService is registered, GetService returns null and the theme is not
            // applied.
            var resourceService = Locator.Current.GetService<ResourceService>();
            resourceService?.SetTheme(Resources);
        }
    }
}
