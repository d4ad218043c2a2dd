using System.Windows;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.ViewModels
{
    /// <summary>
    /// Экран окна диалога с навигацией.
    /// </summary>
    public class AppRouterScreen : IScreen
    {
        /// <param name="view">Окно диалога.</param>
        public AppRouterScreen(Window view)
        {
            View = view;
        }

        /// <inheritdoc />
        public RoutingState Router { get; } = new RoutingState();

        /// <summary>
        /// Окно диалога.
        /// </summary>
        public Window View { get; }
    }
}
