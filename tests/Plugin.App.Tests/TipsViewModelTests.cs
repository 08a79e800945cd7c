/*
 * Drives TipsViewModel through its numpad, pay and exact-amount commands for a 12.50 order on a
 * terminal whose UI culture is de-DE, where "," is the decimal separator. xUnit builds a new
 * instance for each test, so every test gets a fresh order, OrderService and view model, and
 * Dispose stops that OrderService.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.App.Services;
using Plugin.App.Wpf.ViewModels;
using ReactiveUI;
using Resto.Front.Api;
using Serilog.Core;
using Xunit;

namespace Plugin.App.Tests
{
    public class TipsViewModelTests : IDisposable
    {
        /// <summary>
        /// A bare IScreen, so the view model runs without a window.
        /// </summary>
        private class Screen : IScreen
        {
            public RoutingState Router { get; } = new RoutingState();
        }

        private readonly FrontStandIn _front = new FrontStandIn { UICulture = new CultureInfo("de-DE") };
        private readonly FrontStandIn.Order _order = new FrontStandIn.Order { Number = 1, ResultSum = 12.50m };
        private readonly OrderService _orderService;
        private readonly TipsViewModel _viewModel;

        public TipsViewModelTests()
        {
            _front.Orders.Add(_order);
            _orderService = new OrderService(Logger.None, _front.AuthenticateByPin("1"), _front, _front);
            _viewModel = new TipsViewModel(Logger.None, new Screen(), new TipsService(), _front, _order,
                ServicesTests.Configuration(ServicesTests.NewFolder()));
        }

        public void Dispose() => _orderService.Dispose();

        private void Press(params string[] keys)
        {
            foreach (var key in keys)
                _viewModel.InsertDataCommand.Execute(_viewModel.Buttons.Single(button => button.Content == key)).Subscribe();
        }

        /// <summary>
        /// Reads the current value of CanExecute.
        /// </summary>
        private async Task<bool> CanPay() => await _viewModel.PayCommand.CanExecute.FirstAsync();

        [Fact]
        public async Task Pay_KeepsTheTipOnTheOrder()
        {
            Assert.Equal($"Order: {12.5m:0.00} AED", _viewModel.OrderSum);

            Press("2", "0", ",", "5");

            Assert.Equal($"{20.5m:0.00} AED", _viewModel.Amount);
            // The tip is the amount over the order sum: 20.50 - 12.50 = 8.
            Assert.Equal($"Tip: {8m:0.00} AED", _viewModel.TipAmount);
            Assert.True(await CanPay());

            // Empty handlers keep an error from the command from being thrown by the subscription.
            _viewModel.PayCommand.Execute().Subscribe(_ => { }, _ => { });
            ServicesTests.WaitFor(() => _order.ExternalData.ContainsKey(GeneralConstantsService.PaymentTipKey));
            Assert.Equal(8m, _orderService.GetExternalData<decimal>(_order.Id, GeneralConstantsService.PaymentTipKey));
        }

        [Fact]
        public async Task Numpad_ClearsIgnoresExtraDecimalsAndBlocksPayUnderTheOrderSum()
        {
            // The second separator and the third decimal are ignored, so the amount is 1.23. Since
            // that is under 12.50, the tip shows 0 and Pay is blocked.
            Press("1", ",", ",", "2", "3", "4");
            Assert.Equal($"{1.23m:0.00} AED", _viewModel.Amount);
            Assert.Equal($"Tip: {0m:0.00} AED", _viewModel.TipAmount);
            Assert.False(await CanPay());

            Press("X");
            Assert.Equal($"{0m:0.00} AED", _viewModel.Amount);
            // After X clears, the leading 0 does not stay: 0 then 7 gives 7.
            Press("0", "7");
            Assert.Equal($"{7m:0.00} AED", _viewModel.Amount);
        }

        [Fact]
        public void ExactAmount_LeavesNoTip()
        {
            Press("5", "0");
            _viewModel.ExactAmountCommand.Execute().Subscribe(_ => { }, _ => { });
            // Sleeps past OrderService's 5 s flush, so any tip write would have landed before the
            // check.
            Thread.Sleep(6000);

            Assert.Empty(_order.ExternalData);
            Assert.False(new TipsService().AddTipsInfo(_front, Guid.NewGuid(), 1m));
        }
    }
}
