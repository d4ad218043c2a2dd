using System;

namespace Plugin.Sdk.Attributes
{
    /// <summary>
    /// Класс, который SDK создаёт при запуске плагина.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PrecreationAttribute : Attribute
    {
    }
}
