using Oem.Client.Models;

namespace Oem.Core.Interfaces
{
    /// <summary>
    /// Регистрация кассы в OEM.
    /// </summary>
    public interface IRegistrationService
    {
        /// <summary>
        /// Зарегистрировать кассу и, если сервер принял ключи, сохранить настройки.
        /// </summary>
        bool TryRegisterAndApplyNewConfig(OemConfig config);
    }
}
