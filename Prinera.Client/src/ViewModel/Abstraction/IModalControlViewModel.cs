/*
 * Generic modal dialog contract with four button slots, each with its own command, text and
 * background brush, plus message text. Trim, metadata-service and delete-upload flags are carried
 * on the same contract.
 */
using System.Windows.Input;
using System.Windows.Media;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface IModalControlViewModel
    {
        /// <summary>
        /// Buttons are numbered 1 to 4 and matched by that number across the command, text and
        /// brush properties.
        /// </summary>
        ICommand Button1ActionCommand { get; set; }
        ICommand Button2ActionCommand { get; set; }
        ICommand Button3ActionCommand { get; set; }
        ICommand Button4ActionCommand { get; set; }

        string MessageText { get; set; }
        string Button1Text { get; set; }
        string Button2Text { get; set; }
        string Button3Text { get; set; }
        string Button4Text { get; set; }

        Brush Button1Background { get; set; }
        Brush Button2Background { get; set; }
        Brush Button3Background { get; set; }
        Brush Button4Background { get; set; }
        bool IsMediaTrimStarted { get; set; }
        bool IsMediaTrimSelected { get; set; }
        bool IsMediaTrimCancelButton { get; set; }
        bool IsMediaTrimNotSelected { get; set; }
        bool IsMetaDataServiceInitiated { get; set; }
        bool DeleteUploadedMedia { get; set; }
    }
}
