using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Plugin.Sdk.Wpf.Controls
{
    /// <summary>
    /// Поле ввода; свойство <see cref="Text"/> связано в обе стороны с введённым текстом.
    /// </summary>
    public class TouchInputWithDescription : UserControl
    {
        /// <summary>
        /// Свойство зависимости для <see cref="Text"/>.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(TouchInputWithDescription),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Создать поле ввода.
        /// </summary>
        public TouchInputWithDescription()
        {
            var textBox = new TextBox { Margin = new Thickness(0, 5, 0, 5), FontSize = 18 };
            textBox.SetBinding(TextBox.TextProperty, new Binding(nameof(Text))
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
            Content = textBox;
        }

        /// <summary>
        /// Введённый текст.
        /// </summary>
        public string Text
        {
            get => (string) GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
