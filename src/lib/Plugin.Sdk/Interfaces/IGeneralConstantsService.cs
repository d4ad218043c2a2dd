namespace Plugin.Sdk.Interfaces
{
    /// <summary>
    /// Константы плагина.
    /// </summary>
    public interface IGeneralConstantsService
    {
        /// <summary>
        /// PIN пользователя iiko, от имени которого работает плагин.
        /// </summary>
        string IikoUserPin { get; }

        /// <summary>
        /// Версия плагина.
        /// </summary>
        string ReleaseVersion { get; }

        /// <summary>
        /// Название проекта.
        /// </summary>
        string ProjectName { get; }
    }
}
