using System.Collections.Generic;
using TerminalMonitoring.Sdk.Models;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис диагностики плагина.
    /// </summary>
    public interface IDiagnosticService
    {
        /// <summary>
        /// Получить список диагностических пунктов.
        /// </summary>
        IEnumerable<DiagnosticItem> GetDiagnosticItems();
    }
}
