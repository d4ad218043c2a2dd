using System;

namespace Plugin.Sdk.Wpf.Interfaces
{
    /// <summary>
    /// События окон диалогов.
    /// </summary>
    public interface IDialogNotifyService
    {
        /// <summary>
        /// Отсканированные значения (ввод в окне диалога до Enter).
        /// </summary>
        IObservable<string> BarcodeScanned { get; }
    }
}
