using System;
using System.Windows;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.Converters
{
    /// <summary>
    /// Преобразование bool в <see cref="Visibility"/>.
    /// </summary>
    public abstract class BoolToVisibilityConverter : IBindingTypeConverter
    {
        private readonly Visibility _whenTrue;
        private readonly Visibility _whenFalse;

        /// <param name="whenTrue">Видимость для true.</param>
        /// <param name="whenFalse">Видимость для false.</param>
        protected BoolToVisibilityConverter(Visibility whenTrue, Visibility whenFalse)
        {
            _whenTrue = whenTrue;
            _whenFalse = whenFalse;
        }

        /// <inheritdoc />
        public int GetAffinityForObjects(Type fromType, Type toType) =>
            fromType == typeof(bool) && toType == typeof(Visibility) ? 100 : 0;

        /// <inheritdoc />
        public bool TryConvert(object from, Type toType, object conversionHint, out object result)
        {
            result = from is true ? _whenTrue : _whenFalse;
            return true;
        }
    }

    /// <summary>
    /// true → Visible, false → Collapsed.
    /// </summary>
    public class TrueToVisibleConverter : BoolToVisibilityConverter
    {
        /// <inheritdoc />
        public TrueToVisibleConverter() : base(Visibility.Visible, Visibility.Collapsed)
        {
        }
    }

    /// <summary>
    /// true → Hidden, false → Visible.
    /// </summary>
    public class TrueToHiddenConverter : BoolToVisibilityConverter
    {
        /// <inheritdoc />
        public TrueToHiddenConverter() : base(Visibility.Hidden, Visibility.Visible)
        {
        }
    }
}
