/*
 * Adds a diagnostics entry to the plugins menu and, when it is pressed, opens a dialog filled by
 * four independent checks: reachability of the registration host and of the loyalty host through
 * the OEM client, presence of a bonus payment type, and whether the configured plugin PIN can
 * authenticate a user. The dialog is handed GetDiagnosticItems as a callback, so the checks run
 * when the dialog asks for them. Each check turns its failure, including an exception, into a
 * DiagnosticItem with Success false, so one failing check never hides the others. The menu
 * registration is kept until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Plugin.Sdk.Attributes;
using Oem.Client.Interfaces;
using Oem.Core.Interfaces;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Wpf.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;
using TerminalMonitoring.Sdk.Models;

namespace Plugin.App.Services
{
    /// <summary>
    /// Сервис диагностики плагина.
    /// </summary>
    [Precreation]
    public class DiagnosticService : Plugin.App.Interfaces.IDiagnosticService, IDisposable
    {
        /// <summary>
        /// Holds the handle returned when the menu button is added; Dispose releases it.
        /// </summary>
        private readonly CompositeDisposable _subscription;
        private readonly IOemClient _oemClient;
        private readonly IOperationService _operationService;
        private readonly IPaymentService _paymentService;
        private readonly IGeneralConstantsService _constantsService;
        private readonly IDialogService _dialogService;
        private readonly ILogger _logger;

        /// <param name="oemClient">Клиент OEM.</param>
        /// <param name="dialogService">Интерфейс для работы с WPF.</param>
        /// <param name="paymentService">Сервис для работы с оплатой iiko.</param>
        /// <param name="operationService">Сервис для работы с iiko.Resto.Front.Api.</param>
        /// <param name="constantsService">Константы плагина.</param>
        /// <param name="logger">Логгирование.</param>
        public DiagnosticService(
            IOemClient oemClient,
            IDialogService dialogService,
            IPaymentService paymentService,
            IOperationService operationService,
            IGeneralConstantsService constantsService,
            ILogger logger)
        {
            _oemClient = oemClient;
            _dialogService = dialogService;
            _paymentService = paymentService;
            _operationService = operationService;
            _constantsService = constantsService;
            _logger = logger;

            // The button is added during construction, so the menu entry exists as soon as this
            // service is created; the returned handle goes into the composite so Dispose can
            // release it.
            _subscription = new CompositeDisposable
            {
                _operationService.AddButtonToPluginsMenu("Диагностика Биржа Бонусов", ShowDiagnostics),
            };
        }

        private void ShowDiagnostics((IViewManager, IReceiptPrinter) e)
        {
            // Any exception while showing the dialog is only logged, so it never propagates back
            // into the menu button handler.
            try
            {
                _dialogService.ShowDiagnostics("Диагностика OEM", string.Empty, "Закрыть", GetDiagnosticItems);
            }
            catch (Exception exception)
            {
                _logger.Error(exception, exception.Message);
            }
        }

        /// <summary>
        /// Получить список диагностических пунктов.
        /// </summary>
        /// <returns>Список диагностических пунктов.</returns>
        public IEnumerable<DiagnosticItem> GetDiagnosticItems()
        {
            // The checks run in this fixed order, and the list holds exactly four items, one per
            // check, whatever their outcomes.
            return new List<DiagnosticItem>
            {
                CheckRegistrationHostAccess(),
                CheckLoyaltyHostAccess(),
                CheckPaymentType(),
                CheckPluginUser()
            };
        }

        private DiagnosticItem CheckPaymentType()
        {
            var diagnosticKey = "Настройка типа бонусов";
            var paymentType = _paymentService.GetBonusPaymentType();

            // A null payment type is the only failing case; any non-null type passes.
            if (paymentType != null)
            {
                return new DiagnosticItem
                {
                    Description = string.Empty,
                    Success = true,
                    DiagnosticKey = diagnosticKey,
                };
            }

            return new DiagnosticItem
            {
                Description = "Не настроен тип оплаты для бонусов.",
                Success = false,
                DiagnosticKey = diagnosticKey,
            };
        }

        private DiagnosticItem CheckRegistrationHostAccess()
        {
            var diagnosticKey = "Доступ к \"OEM\": регистрация";
            var diagnosticItem = new DiagnosticItem
            {
                Description = string.Empty,
                Success = true,
                DiagnosticKey = diagnosticKey,
            };

            // An exception from the client, such as a network error, is reported with its own
            // message instead of the generic text, so the dialog shows what actually went wrong.
            try
            {
                if (!_oemClient.CheckRegistrationHost())
                {
                    diagnosticItem.Success = false;
                    diagnosticItem.Description =
                        "Хост \"OEM\" недоступен, проверьте доступ к сети интернет.";
                }
            }
            catch (Exception e)
            {
                diagnosticItem.Success = false;
                diagnosticItem.Description = e.Message;
            }

            return diagnosticItem;
        }

        private DiagnosticItem CheckLoyaltyHostAccess()
        {
            var diagnosticKey = "Доступ к \"OEM\": лояльность";
            var diagnosticItem = new DiagnosticItem
            {
                Description = string.Empty,
                Success = true,
                DiagnosticKey = diagnosticKey,
            };

            // Same scheme as the registration check: a false answer gets the generic network hint,
            // an exception gets its own message.
            try
            {
                if (!_oemClient.CheckLoyaltyHost())
                {
                    diagnosticItem.Success = false;
                    diagnosticItem.Description =
                        "Хост \"OEM\" недоступен, проверьте доступ к сети интернет.";
                }
            }
            catch (Exception e)
            {
                diagnosticItem.Success = false;
                diagnosticItem.Description = e.Message;
            }

            return diagnosticItem;
        }

        private DiagnosticItem CheckPluginUser()
        {
            var diagnosticKey = "Настройка пользователя для плагина";

            try
            {
                // Success is judged only by whether this call throws; its return value is not
                // looked at, and any exception, whatever its kind, becomes the same fixed failure
                // text.
                _operationService.AuthenticateByPin(_constantsService.IikoUserPin);

                return new DiagnosticItem
                {
                    Description = string.Empty,
                    Success = true,
                    DiagnosticKey = diagnosticKey,
                };
            }
            catch (Exception)
            {
                return new DiagnosticItem
                {
                    Description = "Не найден пользователь для плагина.",
                    Success = false,
                    DiagnosticKey = diagnosticKey,
                };
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Disposing the composite releases the menu-button handle held in it.
            _subscription?.Dispose();
        }
    }
}
