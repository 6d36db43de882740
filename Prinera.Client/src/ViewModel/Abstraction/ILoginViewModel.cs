/*
 * Login view contract: server address, flags for the login prompt, options link, refreshing state
 * and validity, and a login-request event.
 */
using System;
using System.Windows.Input;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface ILoginViewModel
    {
        ICommand DisplayMoreOptionsCommand { get; }
        string ServerBaseAddress { get; set; }

        bool AskUserToLogin { get; set; }
        bool ShowMoreOptionsLink { get; set; }
        bool ShowRefreshing { get; set; }
        bool IsValid { get; set; }
        event EventHandler<EventArgs> RequestUserLogin;
    }
}
