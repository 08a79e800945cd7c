/*
 * Queues requests to add or remove external data on orders and applies them through the front API
 * in the background. Requests arrive on RxOrderSubject.ExternalData and are routed by operation
 * into one of two queues. A five-second timer drains both queues under the same lock that
 * enqueuing uses. Items that succeed leave their queue; failed ones stay for the next tick.
 * GetExternalData reads a stored value back and deserializes it from JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using Newtonsoft.Json;
using Plugin.App.Enums;
using Plugin.App.Extensions;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Extensions;
using Serilog;

using ILogger = Serilog.ILogger;

namespace Plugin.App.Services
{
    /// <inheritdoc />
    public class OrderService : IOrderService, IDisposable
    {
        /// <summary>
        /// Signature shared by the per-operation queue handlers held in _operation.
        /// </summary>
        private delegate void OperationHandler(OrderExternalData data);
        
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Guards both queues. The incoming-request handler and the timer both take this lock, so a
        /// list is never changed while another thread enumerates it.
        /// </summary>
        private readonly object _lock = new object();
        
        private readonly IOperationService _operationService;
        private readonly ICredentials _credentials;
        private readonly ILogger _logger;

        /// <summary>
        /// Maps each operation to its queue handler; operations without an entry are dropped by
        /// OperationExternalDataHandler.
        /// </summary>
        private readonly Dictionary<ExternalDataOperation, OperationHandler> _operation;
        /// <summary>
        /// Pending additions, holding at most one request per order id.
        /// </summary>
        private readonly List<OrderExternalData> _orderExternalDataAddList = new List<OrderExternalData>();
        /// <summary>
        /// Pending removals, holding at most one request per order id.
        /// </summary>
        private readonly List<OrderExternalData> _orderExternalDataRemoveList = new List<OrderExternalData>();

        /// <inheritdoc />
        public OrderService(
            ILogger logger, 
            ICredentials credentials, 
            IOperationService operationService, 
            INotificationService notificationService
            )
        {
            _logger = logger;
            _operationService = operationService;
            _credentials = credentials;

            // Listens for incoming external-data requests until this service is disposed.
            RxOrderSubject.ExternalData
                .Subscribe(OperationExternalDataHandler)
                .DisposeWith(_disposables);

            _operation = new Dictionary<ExternalDataOperation, OperationHandler>
            {
                { ExternalDataOperation.Add, AddExternalDataHandler },
                { ExternalDataOperation.Remove, RemoveExternalDataHandler }
            };

            // Every five seconds both queues are processed inside the lock, additions before
            // removals.
            Observable
                .Interval(TimeSpan.FromSeconds(5))
                .Subscribe(_ =>
                {
                    lock (_lock)
                    {
                        WriteExternalData();
                        RemoveExternalData();
                    }
                })
                .DisposeWith(_disposables);
        }
        
        /// <summary>
        /// Writes each queued item to its order as indented JSON under its key, using the plugin's
        /// credentials. If the order is not found or the write throws, the item is logged and kept,
        /// so it is retried on the next tick. Succeeded items are gathered separately and removed
        /// after the loop, because the list cannot change while it is enumerated.
        /// </summary>
        private void WriteExternalData()
        {
            var result = new List<OrderExternalData>();
            foreach (var externalData in _orderExternalDataAddList)
            {
                try
                {
                    var order = _operationService.TryGetOrderById(externalData.OrderId)
                                ?? throw new ArgumentNullException();

                    _operationService.AddOrderExternalData(
                        externalData.Key
                        , externalData.ExternalData.ToJson(Formatting.Indented)
                        , false
                        , order
                        , _credentials
                    );

                    _logger.Information("Adding external data to order - №{0} is success", order.Number);

                    result.Add(externalData);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "There was a problem adding external data: {exMessage}", ex.Message);
                }
            }
            
            if(result.Count > 0)
                _orderExternalDataAddList.Remove(result);
        }
        
        /// <summary>
        /// Same retry pattern as WriteExternalData, except that it deletes the key from its order
        /// instead of writing it.
        /// </summary>
        private void RemoveExternalData()
        {
            var result = new List<OrderExternalData>();
            foreach (var externalData in _orderExternalDataRemoveList)
            {
                try
                {
                    var order = _operationService.TryGetOrderById(externalData.OrderId)
                                ?? throw new ArgumentNullException();

                    _operationService.DeleteOrderExternalData(
                        externalData.Key
                        , order
                        , _credentials
                    );

                    _logger.Information("Remove external data to order - №{0} is success", order.Number);

                    result.Add(externalData);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "There was a problem Removing external data: {exMessage}", ex.Message);
                }
            }
            
            if(result.Count > 0)
                _orderExternalDataRemoveList.Remove(result);
        }

        /// <summary>
        /// Routes a request by its operation and takes the lock only when a handler exists.
        /// </summary>
        private void OperationExternalDataHandler(OrderExternalData data)
        {
            if (_operation.ContainsKey(data.Operation))
            {
                lock (_lock)
                    _operation[data.Operation].Invoke(data);
            }
        }
        
        /// <summary>
        /// A request for an order that already has a pending addition is discarded, even when its
        /// key or data differ, so the first queued request wins.
        /// </summary>
        private void AddExternalDataHandler(OrderExternalData data)
        {
            if (!_orderExternalDataAddList.Any(q => q.OrderId.Equals(data.OrderId)))
            {
                _orderExternalDataAddList.Add(data);
            }
        }

        /// <summary>
        /// The same first-wins rule applies to removals, one pending request per order id.
        /// </summary>
        private void RemoveExternalDataHandler(OrderExternalData data)
        {
            if (!_orderExternalDataRemoveList.Any(q => q.OrderId.Equals(data.OrderId)))
            {
                _orderExternalDataRemoveList.Add(data);
            }
        }

        /// <inheritdoc />
        public T GetExternalData<T>(Guid orderId, string key)
        {
            // Returns default(T) when the order or key is missing or deserialization fails,
            // logging each failure, so callers must treat default as unavailable.
            try
            {
                var order = _operationService.TryGetOrderById(orderId)
                            ?? throw new ArgumentNullException();

                var result = _operationService.TryGetOrderExternalDataByKey(
                                 order
                                 , key
                             ) ?? throw new ArgumentNullException();

                _logger.Information("Get external data:\r\n{0}", result);

                return JsonConvert.DeserializeObject<T>(result);
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, ex.Message);
                return default;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Stops the timer and the request subscription.
            _disposables?.Dispose();
        }
    }
}
