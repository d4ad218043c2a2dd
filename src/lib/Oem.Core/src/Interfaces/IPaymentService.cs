using Resto.Front.Api.Data.Payments;

namespace Oem.Core.Interfaces
{
    /// <summary>
    /// Типы оплат iiko.
    /// </summary>
    public interface IPaymentService
    {
        /// <summary>
        /// Тип оплаты бонусами «Биржа Бонусов»; null, если его нет.
        /// </summary>
        IPaymentType GetBonusPaymentType();
    }
}
