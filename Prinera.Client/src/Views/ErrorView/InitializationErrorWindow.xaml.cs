using System.Windows;
using Prinera.Utilities.Localization;

namespace Prinera.Client.Views.ErrorView
{
    /// <summary>
    /// Shows IInitializationErrorViewModel's message when the start cannot go on.
    /// </summary>
    public partial class InitializationErrorWindow : Window
    {
        public InitializationErrorWindow()
        {
            this.InitializeComponent();
            Title = LocalizationManager.GetValue("S_InitializationErrorUnableToStartPrineraText");
        }
    }
}
