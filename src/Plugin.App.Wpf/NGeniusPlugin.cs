/*
 * Connects the plugin to iikoFront. The constructor reads PluginContext.Operations, so the host
 * must set it before creating the plugin. It then signs in by the constant PIN, loads the N-Genius
 * settings from the assembly's folder, starts the OrderService and registers itself as a payment
 * system. Each Pay shows the tips window as a modal dialog, and Dispose unregisters the payment
 * system and stops the OrderService.
 */
using System;
using System.IO;
using LazyCache;
using Plugin.App.Interfaces;
using Plugin.App.Services;
using Plugin.App.Wpf.ViewModels;
using Plugin.App.Wpf.Views;
using Plugin.Sdk.Models;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;
using Splat;

using ILogger = Serilog.ILogger;

namespace Plugin.App.Wpf
{
    /// <summary>
    /// Plugin start: iikoFront creates it and disposes it at shutdown
    /// </summary>
    public class NGeniusPlugin : IFrontPlugin, IPaymentProcessor
    {
        private readonly ILogger _logger;
        private readonly NGeniusConfigurationService _configurationService;
        private readonly OrderService _orderService;
        private readonly ITipsService _tipsService = new TipsService();
        private readonly IDisposable _paymentSystem;
        private ResourceService? _resourceService;

        /// <inheritdoc />
        public NGeniusPlugin()
        {
            var folder = Path.GetDirectoryName(typeof(NGeniusPlugin).Assembly.Location);
            _logger = new LoggerConfiguration().WriteTo.File(Path.Combine(folder, "n-genius.log")).CreateLogger();

            var credentials = PluginContext.Operations.AuthenticateByPin(new GeneralConstantsService().IikoUserPin);

            _configurationService = new NGeniusConfigurationService(
                new GeneralTerminalInfo { ConfigPath = folder }, new CachingService(), _logger);
            _configurationService.Get();

            _orderService = new OrderService(_logger, credentials, PluginContext.Operations, PluginContext.Notifications);

            // The view locator needs this mapping to find the window content when the tips view
            // model is navigated to.
            Locator.CurrentMutable.Register(() => new TipsView(), typeof(IViewFor<TipsViewModel>));
            // Registered last, so the host can only call Pay once every field that Pay uses is
            // set.
            _paymentSystem = PluginContext.Operations.RegisterPaymentSystem(this);
        }

        /// <inheritdoc />
        public string PaymentSystemKey => GeneralConstantsService.PaymentKey;

        /// <inheritdoc />
        public string PaymentSystemName => GeneralConstantsService.PaymentName;

        /// <summary>
        /// Opens the tips window for the order
        /// </summary>
        public void Pay(IOrder order, IOperationService operationService)
        {
            _resourceService ??= new ResourceService();

            var screen = new AppRouterScreen();
            // ReactiveUI's Execute is cold, so it is the Subscribe that actually navigates.
            screen.Router.Navigate
                .Execute(new TipsViewModel(_logger, screen, _tipsService, operationService, order, _configurationService))
                .Subscribe();
            // ShowDialog blocks, so Pay returns only after the tips window closes.
            screen.View.ShowDialog();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _paymentSystem.Dispose();
            _orderService.Dispose();
        }
    }
}
