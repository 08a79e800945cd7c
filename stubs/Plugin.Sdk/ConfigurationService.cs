// Stand-in for the maker's Plugin.Sdk (not served): settings kept as XML, the terminal's folder, the constants,
// written from this plugin's calls.
using System;
using System.IO;
using System.Xml.Serialization;
using LazyCache;
using Plugin.Sdk.Models;
using Serilog;

namespace Plugin.Sdk.Models
{
    /// <summary>
    /// Terminal info
    /// </summary>
    public class GeneralTerminalInfo
    {
        /// <summary>
        /// Folder of the config files
        /// </summary>
        public string ConfigPath { get; set; }
    }
}

namespace Plugin.Sdk.Interfaces
{
    /// <summary>
    /// Plugin constants
    /// </summary>
    public interface IGeneralConstantsService
    {
    }
}

namespace Plugin.Sdk.Services
{
    /// <summary>
    /// Settings read from ConfigFileName in the config folder, written with the defaults when missing
    /// </summary>
    public abstract class ConfigurationService<T> where T : class
    {
        private readonly GeneralTerminalInfo _generalTerminal;
        private readonly IAppCache _appCache;
        private readonly ILogger _logger;

        protected ConfigurationService(GeneralTerminalInfo generalTerminal, IAppCache appCache, ILogger logger)
        {
            _generalTerminal = generalTerminal;
            _appCache = appCache;
            _logger = logger;
        }

        protected abstract T GetDefaultConfig();

        protected abstract string ConfigFileName { get; }

        public T Get()
        {
            var path = Path.Combine(_generalTerminal.ConfigPath, ConfigFileName);
            return _appCache.GetOrAdd(path, () =>
            {
                var serializer = new XmlSerializer(typeof(T));
                try
                {
                    if (!File.Exists(path))
                        using (var stream = File.Create(path))
                            serializer.Serialize(stream, GetDefaultConfig());

                    using (var stream = File.OpenRead(path))
                        return (T)serializer.Deserialize(stream);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Configuration {path} can't be read, the defaults are used", path);
                    return GetDefaultConfig();
                }
            });
        }
    }
}
