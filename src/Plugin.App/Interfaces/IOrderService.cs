using System;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Order external data service
    /// </summary>
    public interface IOrderService
    {
        /// <summary>
        /// Reads order external data, default when the order or the key is missing
        /// </summary>
        T GetExternalData<T>(Guid orderId, string key);
    }
}
