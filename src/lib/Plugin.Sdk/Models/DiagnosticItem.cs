namespace TerminalMonitoring.Sdk.Models
{
    /// <summary>
    /// Пункт диагностики.
    /// </summary>
    public class DiagnosticItem
    {
        /// <summary>
        /// Что проверено.
        /// </summary>
        public string DiagnosticKey { get; set; }

        /// <summary>
        /// Пройдена ли проверка.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// Описание ошибки.
        /// </summary>
        public string Description { get; set; }
    }
}
