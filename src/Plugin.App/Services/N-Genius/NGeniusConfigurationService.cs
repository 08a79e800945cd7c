/*
 * Supplies the N-Genius settings type to the ConfigurationService base, naming its file and its
 * default values. The constructor passes every dependency straight to the base.
 */
using Clients.NGenius.Models;
using LazyCache;
using Plugin.Sdk.Models;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App.Services
{
    /// <summary>
    /// Конфигурация плагина
    /// </summary>
    public class NGeniusConfigurationService : ConfigurationService<NGeniusConfiguration>
    {
        /// <summary>
        /// DI Constructor
        /// </summary>
        public NGeniusConfigurationService(GeneralTerminalInfo generalTerminal, IAppCache appCache, ILogger logger) : base(generalTerminal, appCache,
            logger)
        {
        }

        /// <summary>
        /// Стандартная конфигурация
        /// </summary>
        protected override NGeniusConfiguration GetDefaultConfig()
        {
            // Only Host and Port are set here; every other property keeps its type default, so the
            // Debug flag is off unless the configuration sets it.
            return new NGeniusConfiguration
            {
                Host = "localhost",
                Port = 8085
            };
        }

        /// <summary>
        /// Название файла конфигурации
        /// </summary>
        protected override string ConfigFileName => "n-genius_config.xml";
    }
}
