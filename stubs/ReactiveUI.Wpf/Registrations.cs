// Stand-in for the ReactiveUI.WPF package's registrations: view activation by Loaded/Unloaded and
// observation of dependency properties. ReactiveUI loads this class by its name at start.
using System;
using System.ComponentModel;
using Expression = System.Linq.Expressions.Expression;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;

namespace ReactiveUI.Wpf
{
    /// <summary>
    /// Регистрации WPF для ReactiveUI.
    /// </summary>
    public class Registrations : IWantsToRegisterStuff
    {
        /// <inheritdoc />
        public void Register(Action<Func<object>, Type> registerFunction)
        {
            registerFunction(() => new ActivationForViewFetcher(), typeof(IActivationForViewFetcher));
            registerFunction(() => new DependencyObjectObservableForProperty(), typeof(ICreatesObservableForProperty));
        }
    }

    /// <summary>
    /// Активация представлений WPF: активно, пока элемент загружен.
    /// </summary>
    public class ActivationForViewFetcher : IActivationForViewFetcher
    {
        /// <inheritdoc />
        public int GetAffinityForView(Type view) => typeof(FrameworkElement).IsAssignableFrom(view) ? 10 : 0;

        /// <inheritdoc />
        public IObservable<bool> GetActivationForView(IActivatableView view)
        {
            if (!(view is FrameworkElement element))
            {
                return Observable.Return(false);
            }

            var loaded = Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                h => element.Loaded += h, h => element.Loaded -= h).Select(_ => true);
            var unloaded = Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
                h => element.Unloaded += h, h => element.Unloaded -= h).Select(_ => false);
            // Activation here follows only Loaded, Unloaded and the starting IsLoaded value,
            // whereas ReactiveUI's WPF fetcher also reacts to changes of IsHitTestVisible.
            return loaded.Merge(unloaded).StartWith(element.IsLoaded).DistinctUntilChanged();
        }
    }

    /// <summary>
    /// Уведомления об изменении свойств зависимостей.
    /// </summary>
    public class DependencyObjectObservableForProperty : ICreatesObservableForProperty
    {
        /// <inheritdoc />
        public int GetAffinityForObject(Type type, string propertyName, bool beforeChanged = false) =>
            typeof(DependencyObject).IsAssignableFrom(type) && GetDependencyProperty(type, propertyName) != null ? 4 : 0;

        /// <inheritdoc />
        public IObservable<IObservedChange<object, object>> GetNotificationForProperty(object sender, Expression expression,
            string propertyName, bool beforeChanged = false, bool suppressWarnings = false)
        {
            var type = sender.GetType();
            var descriptor = DependencyPropertyDescriptor.FromProperty(GetDependencyProperty(type, propertyName), type);
            return Observable.Create<IObservedChange<object, object>>(observer =>
            {
                EventHandler handler = (o, e) => observer.OnNext(new ObservedChange<object, object>(sender, expression, default));
                descriptor.AddValueChanged(sender, handler);
                return Disposable.Create(() => descriptor.RemoveValueChanged(sender, handler));
            });
        }

        private static DependencyProperty GetDependencyProperty(Type type, string propertyName) =>
            type.GetField(propertyName + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                ?.GetValue(null) as DependencyProperty;
    }
}
