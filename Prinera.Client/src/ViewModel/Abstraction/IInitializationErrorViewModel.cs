/*
 * Exposes one settable error message for the initialization error view.
 */
namespace Prinera.Client.ViewModel.Abstraction
{
    public interface IInitializationErrorViewModel
    {
        string ErrorMessage { get; set; }
    }
}
