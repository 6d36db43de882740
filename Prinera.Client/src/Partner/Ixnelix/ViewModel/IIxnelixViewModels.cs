/*
 * What the client needs from the partner's view models: sign-in state flags with a sign-in call
 * that takes a URL, plus events for help errors and upload-option focus.
 */
using System;

namespace Prinera.Client.Partner.Ixnelix.ViewModel
{
    public interface IIxnelixAuthViewModel
    {
        bool AskUserToLogin { get; set; }
        bool ShowRefreshing { get; set; }
        void Authenticate(string url);
    }

    public interface IIxnelixHelpViewModel
    {
        event EventHandler<EventArgs> OnErrorWindowOpenRequested;
    }

    public interface IIxnelixUploadOptionsViewModel
    {
        event EventHandler<EventArgs> ResetFocus;
    }
}
