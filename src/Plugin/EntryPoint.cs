/*
 * Plugs FrontPlugin and GeneralConstantsService into the EntryPointWpfV8 base class. It supplies a
 * bare Serilog configuration and passes container pre-building straight to the base.
 */
using System.Reflection;
using Autofac;
using Plugin.App.Services;
using Plugin.Sdk;
using Resto.Front.Api.Attributes;
using Serilog;

namespace Plugin
{
    /// <summary>
    /// Точка входа в плагин.
    /// </summary>
    [PluginLicenseModuleId(61040018)]
    public sealed class EntryPoint : EntryPointWpfV8<FrontPlugin,GeneralConstantsService>
    {
        /// <inheritdoc />
        protected override LoggerConfiguration GetLoggerConfiguration()
        {
            // With no sinks configured, a logger built from this configuration writes events
            // nowhere.
            return new LoggerConfiguration();
        }

        /// <inheritdoc />
        public override ContainerBuilder PreBuild(ContainerBuilder builder, Assembly assembly)
        {
            return base.PreBuild(builder, assembly);
        }
    }
}
