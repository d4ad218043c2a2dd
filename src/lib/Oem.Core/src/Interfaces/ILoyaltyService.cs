using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Oem.Core.Interfaces
{
    /// <summary>
    /// Регистрация гостя в заказе.
    /// </summary>
    public interface ILoyaltyService
    {
        /// <summary>
        /// Авторизовать гостя и оплатить заказ его бонусами.
        /// </summary>
        /// <returns>false и сообщение для кассира при ошибке.</returns>
        bool TryAuthorizate(int clientId, IOrder order, IOperationService operationService, out string errorMessage);
    }
}
