/*
 * Opens the plugin's dialogs through the shared dialog service: a scan-waiting view, a check-in
 * error view, a payment notice, the configuration screen and a numeric keypad for a guest code.
 * View models receive their inputs as Autofac named parameters, so each name passed here must
 * match the matching constructor parameter of the view model.
 */
using System;
using System.Windows;
using Autofac;
using Plugin.App.Wpf.ViewModels;
using Plugin.App.Wpf.ViewModels.Configs;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Interfaces;
using Oem.Core.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.App.Services
{
    public class ViewService : IViewService
    {
        private readonly IDialogService _dialogService;
        private readonly ILogger _logger;
        
        public ViewService(IDialogService dialogService, ILogger logger)
        {
            _dialogService = dialogService;
            _logger = logger;
        }
        
        public string ShowScanWaiting(IOperationService operationService, IOrder order)
        {
            // result is filled through the scanValue callback given to the view model; it stays
            // null unless that callback runs before ShowDialog returns, and the last value passed
            // wins.
            string result = null;
            void ScanValueAction(string value)
            {
                result = value;
            }

            _dialogService.ShowDialog<ScanHandlingViewModel>(ProcessAttachingType.Default, null,
                new NamedParameter("operationService", operationService),
                new NamedParameter("order", order),
                new NamedParameter("scanValue", (Action<string>) ScanValueAction));

            return result;
        }

        public void ShowCheckInErrorDialog(string errorMessage, IOperationService operationService, IOrder order, IViewManager vm)
        {
            _dialogService.ShowDialog<CheckInErrorViewModel>(
                ProcessAttachingType.Default,
                null,
                new NamedParameter("errorMessage", errorMessage),
                new NamedParameter("operationService", operationService),
                new NamedParameter("order", order));

        }

        public void ShowPaymentNotification(IOperationService operationService, IOrder order, string paymentName, string paymentSum, IViewManager vm, System.Globalization.CultureInfo currencyInfo = null)
        {
            if (currencyInfo == null)
            {
                currencyInfo = new System.Globalization.CultureInfo("ru-RU");
            }

            var title = $"Заказ будет оплачен «{paymentName}»";
            var descriptionNormal = $"В размере: ";
            // For paymentSum "150" and no culture given, the bold part is "150", a space and the
            // ru-RU currency symbol; the sum is shown exactly as passed, with no number
            // formatting.
            var descriptionBold = $"{paymentSum} {currencyInfo.NumberFormat.CurrencySymbol}";
 
            _dialogService.ShowDialog<CustomNotificationViewModel>(ProcessAttachingType.Default,
                null,
                new NamedParameter("title", title),
                new NamedParameter("descriptionNormal", descriptionNormal),
                new NamedParameter("descriptionBold", descriptionBold));
        }

        public string ShowManualCodeInput()
        {
            string input = _dialogService.ShowNumpad("Введите код гостя",
                null,
                6,
                InputPresenterType.RoundedButtons,
                null, null);
            
            _logger.Debug("Вручную было введено значение: {Code}", input);
            
            // Shorter input is rejected: "12345" gives null and "123456" is returned; a null from
            // the numpad also yields null, because the lifted comparison with null is false.
            return input?.Length >= 6 ? input : null;
        }

        public void ShowConfiguration()
        {
            _dialogService.ShowDialog<OemConfigurationViewModel>(ProcessAttachingType.Default, null);
        }
    }
}
