/*
 * Checks that the order exists, then publishes an Add request for the tip under PaymentTipKey on
 * RxOrderSubject.ExternalData. The write itself happens in that stream's subscribers, such as
 * OrderService.
 */
using System;
using Plugin.App.Enums;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Extensions;

namespace Plugin.App.Services
{
    /// <inheritdoc />
    public class TipsService : ITipsService
    {
        /// <inheritdoc />
        public bool AddTipsInfo(IOperationService operationService, Guid orderId, decimal tipAmount)
        {
            if (operationService.TryGetOrderById(orderId) == null)
                return false;

            // With no subscriber the request is dropped, yet true is still returned.
            RxOrderSubject.ExternalData.OnNext(new OrderExternalData
            {
                OrderId = orderId,
                Key = GeneralConstantsService.PaymentTipKey,
                ExternalData = tipAmount,
                Operation = ExternalDataOperation.Add
            });

            return true;
        }
    }
}
