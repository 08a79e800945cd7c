// Stand-in for the maker's Plugin.Sdk.Wpf (not served): the theme is just two brushes, Background and Foreground.
using System.Windows;
using System.Windows.Media;

namespace Plugin.Sdk.Wpf.Services
{
    /// <summary>
    /// Loads the light or the dark theme into the application's resources
    /// </summary>
    public abstract class ResourceService
    {
        protected abstract bool IsDarkTheme { get; }

        protected void Load()
        {
            Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                ["Background"] = IsDarkTheme ? Brushes.Black : Brushes.White,
                ["Foreground"] = IsDarkTheme ? Brushes.White : Brushes.Black
            });
        }
    }
}
