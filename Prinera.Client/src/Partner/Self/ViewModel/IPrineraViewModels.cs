/*
 * What the client needs from its own sign-in, help and upload-option view models: sign-in state,
 * the server address, a call that takes the sign-in cookie, a login request event and the upload
 * destination.
 */
using System;

namespace Prinera.Client.Partner.Self.ViewModel
{
    public interface IPrineraAuthenticationViewModel
    {
        event EventHandler RequestUserLogin;
        bool IsValid { get; set; }
        bool AskUserToLogin { get; set; }
        bool ShowMoreOptionsLink { get; set; }
        bool ShowRefreshing { get; set; }
        string ServerBaseAddress { get; set; }
        void LoginComplete(string cookie);
    }

    public interface IPrineraHelpTabViewModel
    {
        event EventHandler<EventArgs> OnErrorWindowOpenRequested;
    }

    public interface IPrineraUploadOptionsViewModel
    {
        event EventHandler<EventArgs> ResetFocus;
        string UploadDestination { get; set; }
    }
}
