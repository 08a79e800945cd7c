/*
 * Runs the plugin's start and shutdown against FrontStandIn. The settings file next to the
 * assembly is deleted first, so the constructor must write the defaults (port 8085). Fill runs
 * before the constructor because the constructor reads PluginContext, and Dispose must leave
 * PaymentSystems empty.
 */
using System.IO;
using Plugin.App.Services;
using Plugin.App.Wpf;
using Resto.Front.Api;
using Xunit;

namespace Plugin.App.Tests
{
    public class NGeniusPluginTests
    {
        [Fact]
        public void Start_RegistersThePaymentSystemAndWritesTheSettings()
        {
            var file = Path.Combine(Path.GetDirectoryName(typeof(NGeniusPlugin).Assembly.Location), "n-genius_config.xml");
            File.Delete(file);
            var front = new FrontStandIn();
            front.Fill();

            var plugin = new NGeniusPlugin();

            Assert.Equal(GeneralConstantsService.PaymentName, front.PaymentSystems[GeneralConstantsService.PaymentKey].PaymentSystemName);
            Assert.Contains("<Port>8085</Port>", File.ReadAllText(file));

            plugin.Dispose();
            Assert.Empty(front.PaymentSystems);
        }
    }
}
