/*
 * Registers the plugin's services in the Autofac container and starts them by passing the shared
 * subscription to container.OnRun. Tags are always an empty dictionary, and Stop does nothing.
 */
using System.Reactive.Disposables;
using Autofac;
using LazyCache;
using Plugin.App.Interfaces;
using Plugin.App.Services;
using Plugin.Sdk.Interfaces;
using Oem.Core.Extensions;

namespace Plugin
{
    /// <summary>
    /// Плагин.
    /// </summary>
    public class FrontPlugin : IFrontPlugin
    {
        /// <inheritdoc />
        public System.Collections.Generic.Dictionary<string, string> GetTags(IComponentContext context) => new System.Collections.Generic.Dictionary<string, string>();

        /// <inheritdoc />
        public void Configuration(ContainerBuilder builder)
        {
            // SingleInstance makes every IAppCache resolution share one CachingService.
            builder.Register(_ => new CachingService()).As<IAppCache>().SingleInstance();
            builder.RegisterOemCoreDependencies<ViewService>();
            // DiagnosticService resolves as both IDiagnosticService and DiagnosticService, and
            // both resolutions share one instance.
            builder.RegisterType<DiagnosticService>().As<IDiagnosticService>().SingleInstance().AsSelf();
        }

        /// <inheritdoc />
        public void Run(IContainer container, CompositeDisposable subscription)
        {
            container.OnRun(subscription);
        }

        /// <inheritdoc />
        public void Stop(IContainer container)
        {
        }
    }
}
