/*
 * Upload progress view contract: close and cancel commands, progress as an int and as text, a time
 * estimate, and three state flags.
 */
using System.Windows.Input;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface IMediaUploadProgressViewModel
    {
        ICommand CloseWindowCommand { get; }
        ICommand CancelUploadCommand { get; }
        int UploadProgressPct { get; set; }
        string UploadProgressPctText { get; set; }
        string UploadCompleteTimeEstimateText { get; set; }
        bool IsInitializingTransfer { get; set; }
        bool IsUploadCompleted { get; set; }
        bool IsCurrentlyUploading { get; set; }
    }
}
