/*
 * Looks up a front payment type by payment system key and caches the result per key through
 * LazyCache.
 */
using System;
using System.Linq;
using LazyCache;
using Microsoft.Extensions.Caching.Memory;
using Plugin.App.Interfaces;
using Plugin.Sdk.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;
using Serilog;

namespace Plugin.App.Services
{
    /// <inheritdoc />
    public class PaymentService : IPaymentService
    {
        private readonly IAppCache _cache;
        private readonly IOperationService _operationService;
        private readonly ILogger _logger;

        /// <inheritdoc />
        public PaymentService(IAppCache cache, IOperationService operationService, ILogger logger)
        {
            _cache = cache;
            _operationService = operationService;
            _logger = logger;
        }

        /// <inheritdoc />
        public IPaymentType GetPayment(string paymentKey)
        {
            // The factory runs only on a cache miss. It scans every payment type, so when several
            // match, the last one wins. A one-day sliding expiration is set only when a match is
            // found; otherwise null is returned with the cache's default entry settings.
            return _cache.GetOrAdd(paymentKey, (cacheEntry) =>
            {
                IPaymentType paymentType = null;

                _operationService.GetPaymentTypes().ToList().ForEach(payment =>
                {
                    if (_operationService.GetPaymentSystemKey(payment).ToContains(paymentKey))
                    {
                        cacheEntry.SlidingExpiration = TimeSpan.FromDays(1);
                        paymentType = payment;
                    }
                });

                _logger.Information($"Add payment type [{paymentType?.Name}] to cache");

                return paymentType;
            });
        }
    }
}
