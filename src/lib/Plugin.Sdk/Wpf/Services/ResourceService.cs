/*
 * Builds a single theme dictionary of implicit styles for windows, text blocks and buttons, with
 * colours chosen by the derived class's IsDarkTheme, and merges it into a window's resources. A
 * derived class must call Load to fill the dictionary; until then, SetTheme merges an empty
 * dictionary.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Plugin.Sdk.Wpf.Services
{
    /// <summary>
    /// Тема окон плагина: неявные стили окна, текста и кнопок.
    /// </summary>
    public abstract class ResourceService
    {
        private readonly ResourceDictionary _theme = new ResourceDictionary();

        /// <summary>
        /// Тёмная ли тема.
        /// </summary>
        protected abstract bool IsDarkTheme { get; }

        /// <summary>
        /// Построить словарь темы.
        /// </summary>
        protected void Load()
        {
            var foreground = IsDarkTheme ? Brushes.WhiteSmoke : Brushes.Black;
            // Clearing first lets Load run again, because adding a key that already exists would
            // throw.
            _theme.Clear();
            // Keys are the types themselves, which makes these implicit styles for every element
            // of that type in the window; text blocks get no background.
            _theme.Add(typeof(Window), CreateStyle(typeof(Window), IsDarkTheme ? Brushes.Black : Brushes.White, foreground, 14));
            _theme.Add(typeof(TextBlock), CreateStyle(typeof(TextBlock), null, foreground, 16));
            _theme.Add(typeof(Button), CreateStyle(typeof(Button), IsDarkTheme ? Brushes.DimGray : Brushes.Gainsboro, foreground, 18));
        }

        /// <summary>
        /// Добавить тему к ресурсам представления.
        /// </summary>
        public void SetTheme(ResourceDictionary resources)
        {
            resources.MergedDictionaries.Add(_theme);
        }

        private static Style CreateStyle(Type type, Brush background, Brush foreground, double fontSize)
        {
            var style = new Style(type);
            if (background != null)
            {
                style.Setters.Add(new Setter(Control.BackgroundProperty, background));
            }

            // Control's Foreground and FontSize properties are shared owners of TextElement's
            // properties, so one setter works for windows, buttons and text blocks.
            style.Setters.Add(new Setter(TextElement.ForegroundProperty, foreground));
            style.Setters.Add(new Setter(TextElement.FontSizeProperty, fontSize));
            return style;
        }
    }
}
