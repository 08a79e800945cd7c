/*
 * Loads the shared WPF resources on construction, with the light theme selected.
 */
using Plugin.Sdk.Wpf.Services;

namespace Plugin.App.Services
{
    /// <inheritdoc />
    public class ResourceService : Sdk.Wpf.Services.ResourceService
    {
        /// <inheritdoc />
        public ResourceService()
        {
            // Load runs in the constructor, where it reads IsDarkTheme.
            Load();
        }

        /// <inheritdoc />
        protected override bool IsDarkTheme => false;
    }
}
