/*
 * Registers the cash register with OEM using the given settings and saves them to the settings
 * file only after the server accepts them, so rejected settings are never persisted. Any exception
 * from the client or from writing the file is logged and reported as false.
 */
using System;
using Oem.Client.Interfaces;
using Oem.Client.Models;
using Oem.Core.Interfaces;
using Plugin.Sdk.Services;
using Serilog;

namespace Oem.Core.Services
{
    /// <inheritdoc />
    public class RegistrationService : IRegistrationService
    {
        private readonly IOemClient _oemClient;
        private readonly ConfigurationService<OemConfig> _configurationService;
        private readonly ILogger _logger;

        /// <param name="oemClient">Клиент OEM.</param>
        /// <param name="configurationService">Сохранённые настройки OEM.</param>
        /// <param name="logger">Логгирование.</param>
        public RegistrationService(IOemClient oemClient, ConfigurationService<OemConfig> configurationService, ILogger logger)
        {
            _oemClient = oemClient;
            _configurationService = configurationService;
            _logger = logger;
        }

        /// <inheritdoc />
        public bool TryRegisterAndApplyNewConfig(OemConfig config)
        {
            try
            {
                _oemClient.Register(config);
                // If saving fails after a successful registration, the server already has the key
                // but the method still returns false.
                _configurationService.Save(config);
                _logger.Information("Касса зарегистрирована в OEM с ключом {KeyId}", config.KeyId);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, e.Message);
                return false;
            }
        }
    }
}
