using System.Reactive.Subjects;
using Plugin.App.Models;

namespace Plugin.App.Helpers
{
    /// <summary>
    /// Order streams
    /// </summary>
    public static class RxOrderSubject
    {
        /// <summary>
        /// Requests to add or remove order external data
        /// </summary>
        public static readonly Subject<OrderExternalData> ExternalData = new Subject<OrderExternalData>();
    }
}
