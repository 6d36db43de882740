/*
 * Contract for a settings view model: a save command and the server environment setting that it
 * edits.
 */
using System.Windows.Input;
using Prinera.ClientServerShared.ClientServiceConnectionManager;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface IConnectionSettingsViewModel
    {
        ICommand SaveCommand { get; }
        ServerEnvironmentType ServerEnvironment { get; set; }
    }
}
