// Stand-in for the maker's Plugin.Sdk.Wpf (not served): a window that shows the router's current view model.
using System;
using System.Reactive.Linq;
using System.Windows;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.ViewModels
{
    /// <summary>
    /// Host screen whose window shows the current view model through ReactiveUI's view locator
    /// </summary>
    public class AppRouterScreen : ReactiveObject, IScreen
    {
        public RoutingState Router { get; } = new RoutingState();

        public Window View { get; } = new Window { SizeToContent = SizeToContent.WidthAndHeight };

        public AppRouterScreen()
        {
            Router.CurrentViewModel.Where(viewModel => viewModel != null).Subscribe(viewModel =>
            {
                var view = ViewLocator.Current.ResolveView(viewModel);
                view.ViewModel = viewModel;
                View.Content = view;
            });
        }
    }
}
