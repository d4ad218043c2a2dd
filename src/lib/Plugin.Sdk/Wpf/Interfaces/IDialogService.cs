using System;
using System.Collections.Generic;
using Autofac.Core;
using Plugin.Sdk.Wpf.Enums;
using ReactiveUI;
using TerminalMonitoring.Sdk.Models;

namespace Plugin.Sdk.Wpf.Interfaces
{
    /// <summary>
    /// Диалоги WPF.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Показать модальный диалог с вью-моделью; возвращается, когда окно закрыто.
        /// </summary>
        void ShowDialog<TViewModel>(ProcessAttachingType attachingType, string title, params Parameter[] parameters)
            where TViewModel : IRoutableViewModel;

        /// <summary>
        /// Показать цифровую клавиатуру; null, если ввод отменён.
        /// </summary>
        string ShowNumpad(string title, string description, int maxLength, InputPresenterType presenterType, string okText, string cancelText);

        /// <summary>
        /// Показать уведомление.
        /// </summary>
        void ShowNotification(string title, string message, string buttonText);

        /// <summary>
        /// Показать результаты диагностики.
        /// </summary>
        void ShowDiagnostics(string title, string description, string closeText, Func<IEnumerable<DiagnosticItem>> getItems);
    }
}
