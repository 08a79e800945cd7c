/*
 * Drives a tip-entry keypad window for one order. Keypad presses edit a text value, and each edit
 * is parsed into an entered amount; the part above the order total becomes the tip. The
 * constructor stores its dependencies and runs the load command once. LoadWindow then wires the
 * chain InputValue → ChangeInputValue → _amount/_tipAmount → UpdateValue → the Amount and
 * TipAmount display strings, and creates the three commands. PayCommand is enabled only while the
 * entered amount reaches the order total; it records a positive tip through the tips service
 * before closing the host window. Subscriptions and commands are collected in one
 * CompositeDisposable.
 */
using System;
using System.Globalization;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using DynamicData.Binding;
using Plugin.App.Enums;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Extensions;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Clients.NGenius.Models;
using Plugin.Sdk.Services;
using Serilog;

using Task = System.Threading.Tasks.Task;

namespace Plugin.App.Wpf.ViewModels
{
    /// <summary>
    /// Plugin main view model 
    /// </summary>
    public class TipsViewModel : ReactiveObject, IRoutableViewModel
    {
        #region Private fields

        /// <summary>
        /// Host terminal UI culture; null until LoadWindow reads it, then used for the decimal
        /// separator in InsertData and for parsing in ChangeInputValue and Selector.
        /// </summary>
        private CultureInfo? _cultureInfo;

        /// <summary>
        /// Subscriber container
        /// </summary>
        private readonly CompositeDisposable _disposables;

        /// <summary>
        /// Tips service
        /// </summary>
        private readonly ITipsService _tipsService;

        /// <summary>
        /// Operation service
        /// </summary>
        private readonly IOperationService _operationService;

        /// <summary>
        /// Log service
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Order data
        /// </summary>
        private readonly IOrder _order;

        /// <summary>
        /// Application configuration
        /// </summary>
        private readonly NGeniusConfiguration _configuration;

        #endregion

        #region Properties

        /// <summary>
        /// Button data collection
        /// </summary>
        [Reactive]
        public IObservableCollection<ButtonData> Buttons { get; set; }

        /// <summary>
        /// The amount entered when closing the payment
        /// </summary>
        [Reactive]
        public string Amount { get; set; }

        /// <summary>
        /// The amount entered when closing the payment
        /// </summary>
        [Reactive]
        private decimal _amount { get; set; }

        /// <summary>
        /// Tip
        /// </summary>
        [Reactive]
        public string TipAmount { get; set; }

        /// <summary>
        /// Tip
        /// </summary>
        [Reactive]
        private decimal _tipAmount { get; set; }

        /// <summary>
        /// Order amount
        /// </summary>
        [Reactive]
        public string OrderSum { get; set; }

        /// <summary>
        /// Input value
        /// </summary>
        [Reactive]
        private string InputValue { get; set; }

        /// <summary>
        /// Insert data command
        /// </summary>
        public ReactiveCommand<ButtonData, Unit> InsertDataCommand { get; set; }

        /// <summary>
        /// Exact amount command
        /// </summary>
        public ReactiveCommand<Unit, Unit> ExactAmountCommand { get; set; }

        /// <summary>
        /// Pay command
        /// </summary>
        public ReactiveCommand<Unit, Unit> PayCommand { get; set; }

        /// <summary>
        /// Load window command
        /// </summary>
        private ReactiveCommand<Unit, Unit> _loadWindowCommand { get; set; }

        /// <summary>
        /// Payment flag
        /// </summary>
        private IObservable<bool> CanPay { get; set; }

        #endregion
        
        /// <summary>
        /// Plugin main constructor
        /// </summary>
        public TipsViewModel(
            ILogger logger
            , IScreen screen
            , ITipsService tipsService
            , IOperationService operationService
            , IOrder order
            , ConfigurationService<NGeniusConfiguration> configurationService
        )
        {
            // Every subscription and command created in this class is added here, so disposing
            // this one container releases all of the window's wiring together.
            _disposables = new CompositeDisposable();

            // The keypad text starts empty; the InputValue subscription in LoadWindow filters out
            // null but lets this empty string through.
            InputValue = string.Empty;

            _logger = logger;
            _operationService = operationService;
            HostScreen = screen;
            _order = order;
            _tipsService = tipsService;
            // The Debug flag of this configuration gates all of the extra information logging in
            // this class.
            _configuration = configurationService.Get();

            // Wraps LoadWindow in a command, so the remaining setup runs when the command executes
            // rather than inline in the constructor.
            _loadWindowCommand = ReactiveCommand
                .CreateFromObservable(LoadWindow)
                .DisposeWith(_disposables);

            // RunAsync subscribes to the execution observable, so LoadWindow starts here even
            // though nothing awaits its completion.
            Observable.RunAsync(_loadWindowCommand.Execute(), CancellationToken.None);
        }

        #region Misc Properties

        /// <inheritdoc />
        public string UrlPathSegment => nameof(TipsViewModel);

        /// <inheritdoc />
        public IScreen HostScreen { get; set; }

        /// <summary>
        /// Dispatcher of the host window
        /// </summary>
        private Dispatcher? _dispatcher => (HostScreen as AppRouterScreen)?.View.Dispatcher;

        #endregion
        
        /// <summary>
        /// Applies one keypad press to InputValue. Clear empties it. A digit is appended unless two
        /// decimals are already present, and a lone leading zero is replaced. The separator is
        /// added once, using the culture's separator rather than the button's Content. Example with
        /// separator ',': '12,5' plus 3 gives '12,53', a further 4 is ignored, and '0' plus 7 gives
        /// '7'.
        /// </summary>
        private IObservable<Unit> InsertData(ButtonData data)
        {
            return Observable.StartAsync(async () =>
            {
                if (_configuration.Debug)
                    _logger.Information($"Insert value: {InputValue}");

                if (data.Type == ButtonType.Clear)
                {
                    InputValue = string.Empty;
                }

                if (data.Type == ButtonType.Num)
                {
                    if (!string.IsNullOrEmpty(InputValue))
                    {
                        // Once a separator is present, at most two digits are accepted after it,
                        // matching the two-decimal display in UpdateValue.
                        if (InputValue.Contains(_cultureInfo!.NumberFormat.NumberDecimalSeparator))
                        {
                            if (InputValue.Split(char.Parse(_cultureInfo.NumberFormat.NumberDecimalSeparator))[1].Length < 2)
                                InputValue += data.Content;
                        }
                        else
                        {
                            // Without a separator, text starting with 0 can only be '0' here, so
                            // the new digit replaces it instead of producing '07'.
                            if (InputValue.StartsWith("0"))
                                InputValue = data.Content;
                            else
                                InputValue += data.Content;
                        }
                    }
                    else
                    {
                        InputValue += data.Content;
                    }
                }

                if (data.Type == ButtonType.Separation)
                {
                    if (_configuration.Debug)
                        _logger.Information($"before add separation char [{_cultureInfo!.NumberFormat.NumberDecimalSeparator}] value - {InputValue}");

                    // A separator pressed on empty input gives '0' followed by the separator, so
                    // the value always starts with a digit.
                    if (string.IsNullOrEmpty(InputValue))
                    {
                        if (!InputValue.Contains(_cultureInfo!.NumberFormat.NumberDecimalSeparator))
                            InputValue = $"0{_cultureInfo.NumberFormat.NumberDecimalSeparator}";
                    }
                    else
                    {
                        // A second separator press leaves the text unchanged.
                        if (!InputValue.Contains(_cultureInfo!.NumberFormat.NumberDecimalSeparator))
                            InputValue += _cultureInfo.NumberFormat.NumberDecimalSeparator;
                    }

                    if (_configuration.Debug)
                        _logger.Information($"after add separation char value - {InputValue}");
                }
            });
        }

        /// <summary>
        /// Finishes payment. With a positive tip it asks the tips service to record it against the
        /// order and closes the window only when that call returns true. If the call returns false
        /// the window stays open so the user can retry. With no tip it just closes.
        /// </summary>
        private IObservable<Unit> PayContinue()
        {
            return Observable.StartAsync(async () =>
            {
                if (_configuration.Debug)
                    _logger?.Information($"Run method [PayContinue], summary information: \r\n" +
                                         $"Order: [{_order.Number}|{_order.Id}]\r\n" +
                                         $"OrderSum: {_order.ResultSum}\r\n" +
                                         $"InsertAmount: {Amount}\r\n" +
                                         $"TipAmount: {TipAmount}" );

                if (_tipAmount > decimal.Zero)
                {
                    var result = _tipsService.AddTipsInfo
                    (
                        _operationService,
                        _order.Id,
                        _tipAmount
                    );

                    if (result)
                    {
                        CloseWindow();
                    }
                    
                    return;
                }

                CloseWindow();
            });
        }

        /// <summary>
        /// Closes the window without calling the tips service, so nothing is recorded for the
        /// order.
        /// </summary>
        private IObservable<Unit> ExactAmount()
        {
            return Observable.StartAsync(async () =>
            {
                CloseWindow();
            });
        }

        /// <summary>
        /// The close is marshalled through the host view's dispatcher so it runs on the window's
        /// thread; if HostScreen is not an AppRouterScreen, nothing happens.
        /// </summary>
        private void CloseWindow()
        {
            _dispatcher?.Invoke(() =>
            {
                ((HostScreen as AppRouterScreen)?.View)?.Close();
            });
        }

        /// <summary>
        /// Recomputes both amounts from the typed text; the tip is whatever exceeds the order total
        /// and is never negative. With an order total of 100, typing 120 gives a tip of 20 and
        /// typing 80 gives 0.
        /// </summary>
        private void ChangeInputValue(string value)
        {
            _amount = value.ToDecimal(_cultureInfo!);
            _tipAmount = _amount >= _order.ResultSum ? _amount - _order.ResultSum : 0;
        }

        /// <summary>
        /// Builds the reactive chain, and the order of steps matters. CanPay must exist before
        /// PayCommand is created, because the command takes it as its can-execute source. The
        /// starting values are assigned after the subscriptions, so UpdateValue receives them and
        /// the window opens showing the order total and a zero tip.
        /// </summary>
        private IObservable<Unit> LoadWindow()
        {
            return Observable.StartAsync(async () =>
            {
                // Emits true whenever _amount is at least the order total; this enables and
                // disables PayCommand.
                CanPay = this.WhenAnyValue
                (
                    x => x._amount,
                    Selector
                );

                // Each keypad edit flows into ChangeInputValue, which in turn sets _amount and
                // _tipAmount.
                this.WhenAnyValue(vm => vm.InputValue)
                    .Where(q => q != null)
                    .Subscribe(ChangeInputValue)
                    .DisposeWith(_disposables);

                // Both decimals reach UpdateValue as a pair, tip first and amount second, whenever
                // either one changes.
                this
                    .WhenAnyValue(vm => vm._tipAmount, vm => vm._amount)
                    .Subscribe(UpdateValue)
                    .DisposeWith(_disposables);

                ExactAmountCommand = ReactiveCommand
                    .CreateFromObservable(ExactAmount)
                    .DisposeWith(_disposables);

                InsertDataCommand = ReactiveCommand
                    .CreateFromObservable<ButtonData, Unit>(InsertData)
                    .DisposeWith(_disposables);

                PayCommand = ReactiveCommand
                    .CreateFromObservable(PayContinue, CanPay)
                    .DisposeWith(_disposables);
                
                // Exceptions from each command are routed to ExceptionLogging and written to the
                // log.
                _disposables.Add(
                    ExactAmountCommand.ThrownExceptions.Subscribe(ExceptionLogging)
                );
                
                _disposables.Add(
                    InsertDataCommand.ThrownExceptions.Subscribe(ExceptionLogging)
                );
                
                _disposables.Add(
                    PayCommand.ThrownExceptions.Subscribe(ExceptionLogging)
                );

                // The culture comes from the host terminal settings, and all separator handling
                // and parsing below depend on it.
                _cultureInfo = _operationService.GetHostTerminalSettings().UICulture;

                // The order line is formatted once at load and does not follow later changes to
                // the order total.
                OrderSum = $"Order: {_order.ResultSum:0.00} AED";

                // Until something is typed, the entered amount equals the order total, so
                // PayCommand starts enabled with a zero tip.
                _amount = _order.ResultSum;
                _tipAmount = decimal.Zero;

                // The collection order is the keypad order: 1 to 9, separator, 0, clear. Only the
                // clear key has IsClean set.
                Buttons = new ObservableCollectionExtended<ButtonData>
                {
                    new ButtonData
                    {
                        Content = "1"
                        ,IsClean = false
                        ,Type = ButtonType.Num
                    }
                    ,new ButtonData
                    {
                        Content = "2"
                        ,IsClean = false
                        ,Type = ButtonType.Num
                    }
                    ,new ButtonData
                    {
                        Content = "3"
                        ,IsClean = false
                        ,Type = ButtonType.Num
                    }
                    ,new ButtonData
                    {
                        Content = "4"
                        ,IsClean = false
                        ,Type = ButtonType.Num
                    }
                    ,new ButtonData
                    {
                        Content = "5"
                        ,IsClean = false
                        ,Type = ButtonType.Num
                    }
                    ,new ButtonData
                    {
                        Content = "6"
                        ,IsClean = false
                        ,Type = ButtonType.Num
                    }
                    ,new ButtonData
                    {
                        Content = "7"
                        ,IsClean = false
                        ,Type = ButtonType.Num
                    }
                    ,new ButtonData
                    {
                        Content = "8"
                        ,IsClean = false
                        ,Type = ButtonType.Num
                    }
                    ,new ButtonData
                    {
                        Content = "9"
                        ,IsClean = false
                        ,Type = ButtonType.Num
                    }
                    ,new ButtonData
                    {
                        Content = ","
                        ,IsClean = false
                        ,Type = ButtonType.Separation
                    }
                    ,new ButtonData
                    {
                        Content = "0"
                        ,IsClean = false
                        ,Type = ButtonType.Num
                    }
                    ,new ButtonData
                    {
                        Content = "X"
                        ,IsClean = true
                        ,Type = ButtonType.Clear
                    }
                };
            });
        }

        /// <summary>
        /// Item1 is the tip and Item2 the entered amount; both are shown with two decimals and an
        /// AED suffix, e.g. 20 becomes 'Tip: 20.00 AED'.
        /// </summary>
        private void UpdateValue((decimal, decimal) values)
        {
            TipAmount = $"Tip: {values.Item1:0.00} AED";
            Amount = $"{values.Item2:0.00} AED";
        }

        /// <summary>
        /// Shared handler for the ThrownExceptions streams of all three commands; it logs at
        /// warning level with the exception message.
        /// </summary>
        private void ExceptionLogging(Exception ex)
        {
            _logger.Warning(ex, "{e}", ex.Message);
        }

        /// <summary>
        /// CanPay selector: converts the amount through the culture-aware ToDecimal extension and
        /// compares it with the order total. For a total of 50.00, an amount of 49.99 returns false
        /// and 50.00 returns true.
        /// </summary>
        private bool Selector(decimal arg)
        {
            var amount = arg.ToDecimal(_cultureInfo!);
            if (_configuration.Debug)
                _logger.Information($"\r\nValue source amount: {arg} \r\n" +
                                    $"Value convert amount: {amount}\r\n" +
                                    $"Value order sum: {_order.ResultSum}");
            
            return amount >= _order.ResultSum;
        }
    }
}
