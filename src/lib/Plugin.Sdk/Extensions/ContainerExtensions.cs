using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Plugin.Sdk.Attributes;
using ReactiveUI;

namespace Plugin.Sdk.Extensions
{
    /// <summary>
    /// Расширения контейнера SDK.
    /// </summary>
    public static class ContainerExtensions
    {
        /// <summary>
        /// Зарегистрировать вью-модели сборки.
        /// </summary>
        public static ContainerBuilder RegisterRoutableViewModels(this ContainerBuilder builder, Assembly assembly)
        {
            builder.RegisterTypes(GetLoadableTypes(assembly)).AssignableTo<IRoutableViewModel>().AsSelf();
            return builder;
        }

        /// <summary>
        /// Зарегистрировать классы сборки, отмеченные <see cref="PrecreationAttribute"/>.
        /// </summary>
        public static ContainerBuilder RegisterPrecreationTypes(this ContainerBuilder builder, Assembly assembly)
        {
            builder.RegisterTypes(GetLoadableTypes(assembly)).Where(t => t.IsDefined(typeof(PrecreationAttribute)))
                .AsSelf().AsImplementedInterfaces().SingleInstance();
            return builder;
        }

        /// <summary>
        /// Классы, отмеченные <see cref="PrecreationAttribute"/>, среди зарегистрированных.
        /// </summary>
        public static IEnumerable<Type> GetPrecreationTypes(this IComponentContext context)
        {
            return context.ComponentRegistry.Registrations.Select(r => r.Activator.LimitType)
                .Where(t => t.IsDefined(typeof(PrecreationAttribute))).Distinct();
        }

        /// <summary>
        /// Типы сборки, которые можно загрузить (без WPF под Mono загружаются не все).
        /// </summary>
        private static Type[] GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
