// Stand-in for ReactiveUI.Fody.Helpers: marks an auto-property whose setter the ReactiveUI weaver makes notify.
using System;

namespace ReactiveUI.Fody.Helpers
{
    /// <summary>
    /// Свойство, которое уведомляет об изменении.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
