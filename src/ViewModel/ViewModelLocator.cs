/*
 * Builds the five shared view models once, in a fixed order, and exposes them as read-only
 * properties for XAML bindings and for MainWindow.Locator.
 */
namespace FlashLink.ViewModel
{
    /// <summary>
    /// 共享的视图模型
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// All five are built while MainWindow.Locator is still null, so none of them can reach the
        /// others through it during construction.
        /// </summary>
        public ViewModelLocator()
        {
            ChartViewModel = new ChartViewModel();
            ValidationViewModel = new ValidationViewModel();
            SystemViewModel = new SystemViewModel();
            ParametersViewModel = new ParametersViewModel();
            ProcessViewModel = new ProcessViewModel();
        }

        public ChartViewModel ChartViewModel { get; }

        public ValidationViewModel ValidationViewModel { get; }

        public SystemViewModel SystemViewModel { get; }

        public ParametersViewModel ParametersViewModel { get; }

        public ProcessViewModel ProcessViewModel { get; }
    }
}
