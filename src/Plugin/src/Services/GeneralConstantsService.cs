/*
 * Supplies fixed plugin settings through IGeneralConstantsService: the license module id, release
 * version and type, the PIN used to sign in the plugin user, logging and project identifiers, and
 * connection options, all as literals built into the class.
 */
using Plugin.Sdk.Interfaces;

namespace Plugin.App.Services
{
    /// <inheritdoc />
    public sealed class GeneralConstantsService : IGeneralConstantsService
    {
        /// <summary>
        /// As a public const, this value is copied into every assembly that references it at
        /// compile time, so changing it requires rebuilding those assemblies.
        /// </summary>
        public const int PluginLicense = 61040018;

        public const string Version = "0.6.1.9";

        /// <inheritdoc />
        public int PluginLicenseModuleId => PluginLicense;

        /// <inheritdoc />
        public string IikoUserPin => "<IIKO_USER_PIN>";
        
        /// <inheritdoc />
        public string ReleaseVersion => Version;
        
        /// <inheritdoc />
        public string SentryDsn => "<SENTRY_DSN>";
        
        /// <inheritdoc />
        public string ElkUrl => "https://logs.example";
        
        /// <inheritdoc />
        public string ProjectName => "iiko-braleria-oem";
        
        /// <inheritdoc />
        public string ReleaseType => "market";
        
        /// <inheritdoc />
        public string ComponentKey => "iiko-braleria-oem";
        
        /// <inheritdoc />
        public string ComponentToken => "<COMPONENT_TOKEN>";
        
        /// <inheritdoc />
        public bool MqConnection => false;
        
        /// <inheritdoc />
        public int ConectionInterval => 1;
        
        public GeneralConstantsService()
        {
        }
    }
}
