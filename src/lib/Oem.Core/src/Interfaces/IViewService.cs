using System.Globalization;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Oem.Core.Interfaces
{
    /// <summary>
    /// Окна плагина.
    /// </summary>
    public interface IViewService
    {
        /// <summary>
        /// Ждать скан кода гостя; null, если окно закрыто без скана.
        /// </summary>
        string ShowScanWaiting(IOperationService operationService, IOrder order);

        /// <summary>
        /// Показать ошибку регистрации гостя с ручным вводом и новым сканом.
        /// </summary>
        void ShowCheckInErrorDialog(string errorMessage, IOperationService operationService, IOrder order, IViewManager vm);

        /// <summary>
        /// Сообщить об оплате заказа бонусами.
        /// </summary>
        void ShowPaymentNotification(IOperationService operationService, IOrder order, string paymentName, string paymentSum, IViewManager vm, CultureInfo currencyInfo = null);

        /// <summary>
        /// Ввести код гостя вручную; null, если код не введён.
        /// </summary>
        string ShowManualCodeInput();

        /// <summary>
        /// Показать настройки плагина.
        /// </summary>
        void ShowConfiguration();
    }
}
