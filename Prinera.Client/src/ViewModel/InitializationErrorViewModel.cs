/*
 * Carries an initialization error message to its view in a plain property that raises no change
 * notification.
 */
using Prinera.Client.ViewModel.Abstraction;
using Prinera.Client.ViewModel.Base;
using Prinera.UI.Core;

namespace Prinera.Client.ViewModel
{
    public class InitializationErrorViewModel : IInitializationErrorViewModel
    {
        #region Public Properties

        public string ErrorMessage { get; set; }

        #endregion Public Properties
    }
}
