/*
 * Pays part of an order with a guest's bonuses. It finds the bonus payment type, asks the OEM
 * client how much to charge for the client id and the order's ResultSum, adds that amount as a
 * payment item under credentials from the plugin's PIN, and shows a notification. Any failure is
 * turned into false plus a message for the caller to display, instead of an exception.
 */
using System;
using System.Globalization;
using System.Net;
using Oem.Client.Interfaces;
using Oem.Core.Interfaces;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Oem.Core.Services
{
    /// <inheritdoc />
    public class LoyaltyService : ILoyaltyService
    {
        private readonly IOemClient _oemClient;
        private readonly IPaymentService _paymentService;
        private readonly IViewService _viewService;
        private readonly IGeneralConstantsService _constantsService;
        private readonly ILogger _logger;

        /// <param name="oemClient">Клиент OEM.</param>
        /// <param name="paymentService">Сервис для работы с оплатой iiko.</param>
        /// <param name="viewService">Окна плагина.</param>
        /// <param name="constantsService">Константы плагина.</param>
        /// <param name="logger">Логгирование.</param>
        public LoyaltyService(IOemClient oemClient, IPaymentService paymentService, IViewService viewService,
            IGeneralConstantsService constantsService, ILogger logger)
        {
            _oemClient = oemClient;
            _paymentService = paymentService;
            _viewService = viewService;
            _constantsService = constantsService;
            _logger = logger;
        }

        /// <inheritdoc />
        public bool TryAuthorizate(int clientId, IOrder order, IOperationService operationService, out string errorMessage)
        {
            try
            {
                // Checked before any server call, so a missing payment type costs no network round
                // trip.
                var paymentType = _paymentService.GetBonusPaymentType();
                if (paymentType == null)
                {
                    errorMessage = "Не настроен тип оплаты для бонусов.";
                    return false;
                }

                // The amount the server returns is exactly what is added as payment below.
                var bonusSum = _oemClient.Authorize(clientId, order.ResultSum);
                // Credentials come from the PIN in the plugin constants, not from the cashier
                // currently logged in.
                var credentials = operationService.AuthenticateByPin(_constantsService.IikoUserPin);
                operationService.AddPaymentItem(bonusSum, paymentType, order, credentials);
                _logger.Information("Заказ {Number} оплачен бонусами гостя {ClientId}: {Sum}", order.Number, clientId, bonusSum);
                _viewService.ShowPaymentNotification(operationService, order, paymentType.Name,
                    bonusSum.ToString("N2", CultureInfo.GetCultureInfo("ru-RU")), null);
                errorMessage = null;
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, e.Message);
                // A WebException gets a fixed "no connection" text; any other exception's own
                // message is shown to the user as is.
                errorMessage = e is WebException ? "Нет связи с сервером OEM." : e.Message;
                return false;
            }
        }
    }
}
