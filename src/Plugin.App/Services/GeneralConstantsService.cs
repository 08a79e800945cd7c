using Plugin.Sdk.Interfaces;

namespace Plugin.App.Services
{
    /// <inheritdoc />
    public sealed class GeneralConstantsService : IGeneralConstantsService
    {
        /// <summary>
        /// Лицензия плагина, получается у пользователя. Уникальный id рабочей станции в рамках торговой точки + 18_000_000
        /// </summary>
        public const int PluginLicense = 61040018;

        /// <summary>
        /// Version
        /// </summary>
        public const string Version = "0.1.1.30";

        /// <summary>
        /// Payment system
        /// </summary>
        public const string PaymentKey = "NGeniusPayment";

        /// <summary>
        /// Payment system name
        /// </summary>
        public const string PaymentName = "N-Genius payment type";
        
        /// <summary>
        /// Separate key for the tip payment type, kept apart from PaymentKey. Both are public const
        /// values, so other assemblies embed them when compiled and must be rebuilt to see a change
        /// to them.
        /// </summary>
        public const string PaymentTipKey = "NGeniusTipPayment";

        /// <summary>
        /// Payment system name
        /// </summary>
        public const string PaymentTipName = "N-Genius tip payment type";

        /// <summary>
        /// DSN service key
        /// </summary>
        public string SentryDsn => "https://<sentry-key>@sentry.example/66";

        /// <inheritdoc />
        public string ReleaseType => "market";

        /// <summary>
        /// Mq connection interval
        /// </summary>
        public int ConectionInterval => 60;
        
        /// <summary>
        /// Плагин-лицензия модуля
        /// </summary>
        public int PluginLicenseModuleId => PluginLicense;

        /// <summary>
        /// Пинкод пользователя iiko, которого будет использовать плагин при работе
        /// </summary>
        public string IikoUserPin => "<iiko-user-pin>";

        /// <summary>
        /// Версия плагина
        /// </summary>
        public string ReleaseVersion => Version;

        /// <summary>
        /// Публичный ключ
        /// </summary>
        public string ComponentKey => "<component-key>";

        /// <summary>
        /// Ключ авторизации плагина (рандомный набор символов длины 12, с которым плагин будет
        /// отправлять запрос на сервер получения задач)
        /// </summary>
        public string ComponentToken => "<component-token>";

        /// <summary>
        /// Mq connection status
        /// </summary>
        public bool MqConnection => true;
    }
}
