using Newtonsoft.Json;

namespace Plugin.App.Extensions
{
    /// <summary>
    /// Json extensions
    /// </summary>
    public static class JsonExtensions
    {
        /// <summary>
        /// Serializes the value to json
        /// </summary>
        public static string ToJson(this object value, Formatting formatting)
        {
            // A null value gives the text "null".
            return JsonConvert.SerializeObject(value, formatting);
        }
    }
}
