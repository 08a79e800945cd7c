/*
 * WPF view for TipsViewModel. The view model lives in DataContext, so the XAML bindings see
 * whatever is assigned through either ViewModel property.
 */
using Plugin.App.Wpf.ViewModels;
using ReactiveUI;

namespace Plugin.App.Wpf.Views
{
    /// <summary>
    /// Tips window view
    /// </summary>
    public partial class TipsView : IViewFor<TipsViewModel>
    {
        /// <inheritdoc />
        public TipsView()
        {
            InitializeComponent();
        }

        /// <inheritdoc />
        public TipsViewModel? ViewModel
        {
            get => DataContext as TipsViewModel;
            set => DataContext = value;
        }

        /// <inheritdoc />
        object? IViewFor.ViewModel
        {
            get => ViewModel;
            // A view model of another type is stored as null.
            set => ViewModel = value as TipsViewModel;
        }
    }
}
