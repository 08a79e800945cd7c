// Does iikoFront's part, and no more, with the stand-in: fills PluginContext, creates the plugin as iikoFront does,
// prints the payment systems it registered and the settings it loaded, and disposes it.
using System;
using System.IO;
using Plugin.App.Services;
using Plugin.App.Wpf;
using Resto.Front.Api;

var front = new FrontStandIn();
front.Orders.Add(new FrontStandIn.Order { Number = 1, ResultSum = 12.50m });
front.PaymentTypes.Add(new FrontStandIn.PaymentType { Name = "N-Genius", PaymentSystemKey = GeneralConstantsService.PaymentKey });
// Fill must run before the plugin is created, because its constructor reads
// PluginContext.Operations.
front.Fill();

// Disposing the plugin unregisters its payment system, so PaymentSystems is empty after this
// block.
using (new NGeniusPlugin())
{
    foreach (var paymentSystem in front.PaymentSystems.Values)
        Console.WriteLine($"Payment system: {paymentSystem.PaymentSystemKey} ({paymentSystem.PaymentSystemName})");

    var folder = Path.GetDirectoryName(typeof(NGeniusPlugin).Assembly.Location);
    // The constructor passes the assembly's folder as ConfigPath, so the settings file is in the
    // same folder.
    Console.WriteLine(File.ReadAllText(Path.Combine(folder, "n-genius_config.xml")));
}
