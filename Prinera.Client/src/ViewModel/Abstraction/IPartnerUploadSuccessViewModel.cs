/*
 * Holds a partner upload's title, URL and recording duration for display.
 */
namespace Prinera.Client.ViewModel.Abstraction
{
    public interface IPartnerUploadSuccessViewModel
    {
        string Title { get; set; }
        string URL { get; set; }
        string RecordingDuration { get; set; }
    }
}
