using System;
using Resto.Front.Api;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Tips service
    /// </summary>
    public interface ITipsService
    {
        /// <summary>
        /// Keeps the tip on the order, false when the order is not known
        /// </summary>
        bool AddTipsInfo(IOperationService operationService, Guid orderId, decimal tipAmount);
    }
}
