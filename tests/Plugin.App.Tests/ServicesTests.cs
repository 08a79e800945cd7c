/*
 * Tests OrderService, PaymentService and NGeniusConfigurationService against FrontStandIn, and
 * holds helpers that TipsViewModelTests reuses. OrderService's writes land asynchronously, so its
 * checks poll with WaitFor. Each configuration check uses a fresh temporary folder and a new
 * cache, so no earlier file or cached settings leak in.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using LazyCache;
using Plugin.App.Enums;
using Plugin.App.Helpers;
using Plugin.App.Models;
using Plugin.App.Services;
using Plugin.Sdk.Models;
using Resto.Front.Api;
using Serilog;
using Serilog.Core;
using Xunit;

namespace Plugin.App.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// Waits for OrderService's 5 s flush
        /// </summary>
        internal static void WaitFor(Func<bool> condition)
        {
            var stopwatch = Stopwatch.StartNew();
            // Polls every 100 ms and gives up silently after 15 s, leaving the assertions that
            // follow to report the failure.
            while (!condition() && stopwatch.Elapsed < TimeSpan.FromSeconds(15))
                Thread.Sleep(100);
        }

        internal static string NewFolder() =>
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        /// <summary>
        /// A new CachingService per call keeps settings cached by one service from being read by
        /// another.
        /// </summary>
        internal static NGeniusConfigurationService Configuration(string folder) =>
            new NGeniusConfigurationService(new GeneralTerminalInfo { ConfigPath = folder }, new CachingService(), Logger.None);

        [Fact]
        public void OrderService_WritesAndDeletesExternalData()
        {
            var front = new FrontStandIn();
            var order = new FrontStandIn.Order { Number = 7, ResultSum = 10m };
            var next = new FrontStandIn.Order { Number = 8, ResultSum = 10m };
            front.Orders.Add(order);
            front.Orders.Add(next);
            // another order's tip arrives from another thread while the 5 s flush is writing the first one
            var handedOn = 0;
            // The filter is only a hook: the first event OrderService logs triggers the second
            // order's tip, and returning false keeps every event.
            var logger = new LoggerConfiguration().Filter.ByExcluding(_ =>
            {
                // Interlocked.Exchange lets only the first event start the thread.
                if (Interlocked.Exchange(ref handedOn, 1) != 0)
                    return false;
                var thread = new Thread(() => RxOrderSubject.ExternalData.OnNext(new OrderExternalData
                    { OrderId = next.Id, Key = "tip", ExternalData = 1m, Operation = ExternalDataOperation.Add }));
                thread.Start();
                // Join waits at most 1 s, so a publish that blocks cannot hang the test.
                thread.Join(1000);
                return false;
            }).CreateLogger();
            using var orderService = new OrderService(logger, front.AuthenticateByPin("1"), front, front);

            RxOrderSubject.ExternalData.OnNext(new OrderExternalData
                { OrderId = order.Id, Key = "tip", ExternalData = 2.5m, Operation = ExternalDataOperation.Add });
            // Both tips must be written, including the one published mid-flush.
            WaitFor(() => order.ExternalData.ContainsKey("tip") && next.ExternalData.ContainsKey("tip"));
            Assert.Equal(2.5m, orderService.GetExternalData<decimal>(order.Id, "tip"));
            Assert.Equal(1m, orderService.GetExternalData<decimal>(next.Id, "tip"));

            RxOrderSubject.ExternalData.OnNext(new OrderExternalData
                { OrderId = order.Id, Key = "tip", Operation = ExternalDataOperation.Remove });
            WaitFor(() => !order.ExternalData.ContainsKey("tip"));
            // After removal a nullable type reads as null, and an unknown order gives the default
            // as well.
            Assert.Null(orderService.GetExternalData<decimal?>(order.Id, "tip"));
            Assert.Null(orderService.GetExternalData<string>(Guid.NewGuid(), "tip"));
        }

        [Fact]
        public void PaymentService_PicksTheTypeWhosePaymentSystemKeyContainsTheKey()
        {
            var front = new FrontStandIn();
            // A type with a null payment system key must be skipped without error.
            front.PaymentTypes.Add(new FrontStandIn.PaymentType { Name = "Cash", PaymentSystemKey = null });
            front.PaymentTypes.Add(new FrontStandIn.PaymentType { Name = "N-Genius", PaymentSystemKey = "Plugin_NGeniusPayment" });
            front.PaymentTypes.Add(new FrontStandIn.PaymentType { Name = "Card", PaymentSystemKey = "CardPayment" });

            var paymentService = new PaymentService(new CachingService(), front, Logger.None);

            Assert.Equal("N-Genius", paymentService.GetPayment(GeneralConstantsService.PaymentKey).Name);
            Assert.Null(paymentService.GetPayment("Plugin_UnknownPayment"));
        }

        [Fact]
        public void NGeniusConfigurationService_WritesDefaultsAndReadsEdits()
        {
            var folder = NewFolder();
            // The folder starts empty, so these are the defaults written to the new file.
            var defaults = Configuration(folder).Get();
            Assert.Equal(("localhost", 8085, false), (defaults.Host, defaults.Port, defaults.Debug));

            var edited = NewFolder();
            // The written defaults are copied to a second folder with host and port edited, and a
            // new service reads that copy.
            File.WriteAllText(Path.Combine(edited, "n-genius_config.xml"), File.ReadAllText(Path.Combine(folder, "n-genius_config.xml"))
                .Replace("localhost", "pos-1").Replace("8085", "9000"));
            var configuration = Configuration(edited).Get();
            Assert.Equal(("pos-1", 9000), (configuration.Host, configuration.Port));
        }
    }
}
