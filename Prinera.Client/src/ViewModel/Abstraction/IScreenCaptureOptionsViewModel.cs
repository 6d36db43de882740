/*
 * Screen capture options contract: commands to record, cancel or select an area, plus the
 * read-only recording area type and screens manager.
 */
using Prinera.Client.Model;
using System.Windows.Input;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface IScreenCaptureOptionsViewModel
    {
        ICommand RecordScreenCommand { get; }
        ICommand CancelScreenCaptureOptionsCommand { get; }
        ICommand SelectAreaToRecordCommand { get; }
        ScreenRecordingAreaType ScreenRecordingArea { get; }
        ScreensManager ScreenManager { get; }
    }
}
