namespace Plugin.Sdk.Wpf.Enums
{
    /// <summary>
    /// Как окно диалога присоединяется к процессу iiko Front.
    /// </summary>
    public enum ProcessAttachingType
    {
        /// <summary>
        /// Модальное окно поверх остальных.
        /// </summary>
        Default,
    }

    /// <summary>
    /// Вид клавиатуры ввода.
    /// </summary>
    public enum InputPresenterType
    {
        /// <summary>
        /// Круглые кнопки цифр.
        /// </summary>
        RoundedButtons,
    }
}
