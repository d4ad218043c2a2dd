namespace Oem.Client.Models
{
    /// <summary>
    /// Настройки подключения кассы к OEM.
    /// </summary>
    public class OemConfig
    {
        /// <summary>
        /// Хост лояльности (эквайринга).
        /// </summary>
        public string ProcessingHost { get; set; }

        /// <summary>
        /// Хост регистрации.
        /// </summary>
        public string RegistrationHost { get; set; }

        /// <summary>
        /// Номер ключа.
        /// </summary>
        public string KeyId { get; set; }

        /// <summary>
        /// Секретный ключ.
        /// </summary>
        public string SecretKey { get; set; }
    }
}
