using Oem.Client.Models;

namespace Oem.Client.Interfaces
{
    /// <summary>
    /// Клиент OEM: запросы подписываются парой ключей последних сохранённых настроек.
    /// </summary>
    public interface IOemClient
    {
        /// <summary>
        /// Отвечает ли хост регистрации.
        /// </summary>
        bool CheckRegistrationHost();

        /// <summary>
        /// Отвечает ли хост лояльности.
        /// </summary>
        bool CheckLoyaltyHost();

        /// <summary>
        /// Зарегистрировать кассу с парой ключей настроек; при отказе исключение с текстом сервера.
        /// </summary>
        void Register(OemConfig config);

        /// <summary>
        /// Авторизовать гостя на сумму заказа; возвращает сумму бонусов к оплате, при отказе исключение с текстом сервера.
        /// </summary>
        decimal Authorize(int clientId, decimal orderSum);
    }
}
