// Plain stand-in for iikoFront itself (the host program, not rebuilt): in-memory orders, payment types with their
// payment system keys, order external data, the terminal's UI culture, sign-in by PIN and payment systems.
// Fill() hands it to the plugin through PluginContext; Pay() runs a payment of a registered system on an order.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reactive.Disposables;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;

namespace Resto.Front.Api
{
    public class FrontStandIn : IOperationService, INotificationService, IHostTerminalSettings
    {
        public class Order : IOrder
        {
            public Guid Id { get; } = Guid.NewGuid();

            public int Number { get; set; }

            public decimal ResultSum { get; set; }

            public ConcurrentDictionary<string, string> ExternalData { get; } = new ConcurrentDictionary<string, string>();
        }

        public class PaymentType : IPaymentType
        {
            public string Name { get; set; }

            public string PaymentSystemKey { get; set; }
        }

        private class Credentials : ICredentials
        {
        }

        public List<Order> Orders { get; } = new List<Order>();

        public List<PaymentType> PaymentTypes { get; } = new List<PaymentType>();

        public Dictionary<string, IPaymentProcessor> PaymentSystems { get; } = new Dictionary<string, IPaymentProcessor>();

        public CultureInfo UICulture { get; set; } = CultureInfo.CurrentUICulture;

        public void Fill()
        {
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
        }

        public void Pay(string paymentSystemKey, IOrder order) => PaymentSystems[paymentSystemKey].Pay(order, this);

        /// <summary>
        /// Any PIN gives credentials in this stub, unlike iikoFront, which refuses a PIN it does
        /// not know.
        /// </summary>
        public ICredentials AuthenticateByPin(string pin) => new Credentials();

        public IReadOnlyList<IOrder> GetOrders() => Orders;

        public void AddOrderExternalData(string key, string value, bool isPublic, IOrder order, ICredentials credentials) =>
            ((Order)order).ExternalData[key] = value;

        public void DeleteOrderExternalData(string key, IOrder order, ICredentials credentials) =>
            ((Order)order).ExternalData.TryRemove(key, out _);

        public string TryGetOrderExternalDataByKey(IOrder order, string key) =>
            ((Order)order).ExternalData.TryGetValue(key, out var value) ? value : null;

        public IReadOnlyList<IPaymentType> GetPaymentTypes() => PaymentTypes;

        public string GetPaymentSystemKey(IPaymentType paymentType) => ((PaymentType)paymentType).PaymentSystemKey;

        public IHostTerminalSettings GetHostTerminalSettings() => this;

        public IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor)
        {
            PaymentSystems.Add(paymentProcessor.PaymentSystemKey, paymentProcessor);
            return Disposable.Create(() => PaymentSystems.Remove(paymentProcessor.PaymentSystemKey));
        }
    }
}
