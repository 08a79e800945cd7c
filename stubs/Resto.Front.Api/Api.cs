// Stand-in for iikoFront's plugin API (Resto.Front.Api, not served): only the members this plugin calls,
// written from its calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;

namespace Resto.Front.Api
{
    /// <summary>
    /// A plugin: iikoFront creates it and disposes it at shutdown
    /// </summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    public interface INotificationService
    {
    }

    public interface IHostTerminalSettings
    {
        CultureInfo UICulture { get; }
    }

    /// <summary>
    /// A payment system that a plugin registers
    /// </summary>
    public interface IPaymentProcessor
    {
        string PaymentSystemKey { get; }

        string PaymentSystemName { get; }

        void Pay(IOrder order, IOperationService operationService);
    }

    public interface IOperationService
    {
        ICredentials AuthenticateByPin(string pin);

        IReadOnlyList<IOrder> GetOrders();

        void AddOrderExternalData(string key, string value, bool isPublic, IOrder order, ICredentials credentials);

        void DeleteOrderExternalData(string key, IOrder order, ICredentials credentials);

        string TryGetOrderExternalDataByKey(IOrder order, string key);

        IReadOnlyList<IPaymentType> GetPaymentTypes();

        string GetPaymentSystemKey(IPaymentType paymentType);

        IHostTerminalSettings GetHostTerminalSettings();

        /// <summary>
        /// Registers the payment system until the result is disposed
        /// </summary>
        IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor);
    }

    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }

        public static INotificationService Notifications { get; set; }
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrder
    {
        Guid Id { get; }

        int Number { get; }

        decimal ResultSum { get; }
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public interface IPaymentType
    {
        string Name { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials
    {
    }
}

namespace Resto.Front.Api.Extensions
{
    public static class OperationServiceExtensions
    {
        /// <summary>
        /// The order, null when it is not known
        /// </summary>
        public static IOrder TryGetOrderById(this IOperationService operationService, Guid orderId)
        {
            return operationService.GetOrders().FirstOrDefault(order => order.Id == orderId);
        }
    }
}
