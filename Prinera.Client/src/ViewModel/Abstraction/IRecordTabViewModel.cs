/*
 * Record tab contract: a record command, settable audio and video device flags, and read-only
 * combined and multi-video flags.
 */
using System.Windows.Input;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface IRecordTabViewModel
    {
        ICommand RecordMediaCommand { get; }
        bool HasVideoDevice { get; set; }
        bool HasAudioDevice { get; set; }
        bool HasAudioAndVideoDevice { get; }
        bool HasMultiVideoSupport { get; }
    }
}
