/*
 * Finds the payment type reserved for bonuses by an exact, case-sensitive name match among the
 * host's payment types. It returns null when no type has that name, which LoyaltyService reports
 * as not configured.
 */
using System.Linq;
using Oem.Core.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;

namespace Oem.Core.Services
{
    /// <inheritdoc />
    public class PaymentService : IPaymentService
    {
        private const string BonusPaymentTypeName = "Биржа Бонусов";

        private readonly IOperationService _operationService;

        /// <param name="operationService">Сервис для работы с iiko.Resto.Front.Api.</param>
        public PaymentService(IOperationService operationService)
        {
            _operationService = operationService;
        }

        /// <inheritdoc />
        public IPaymentType GetBonusPaymentType()
        {
            return _operationService.GetPaymentTypes().FirstOrDefault(t => t.Name == BonusPaymentTypeName);
        }
    }
}
