using System.Collections.Generic;
using System.Reactive.Disposables;
using Autofac;

namespace Plugin.Sdk.Interfaces
{
    /// <summary>
    /// Плагин, который запускает точка входа SDK.
    /// </summary>
    public interface IFrontPlugin
    {
        /// <summary>
        /// Теги плагина для журнала.
        /// </summary>
        Dictionary<string, string> GetTags(IComponentContext context);

        /// <summary>
        /// Регистрация зависимостей плагина.
        /// </summary>
        void Configuration(ContainerBuilder builder);

        /// <summary>
        /// Запуск плагина после построения контейнера.
        /// </summary>
        void Run(IContainer container, CompositeDisposable subscription);

        /// <summary>
        /// Остановка плагина.
        /// </summary>
        void Stop(IContainer container);
    }
}
