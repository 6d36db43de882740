/*
 * Launch view contract: one selected flag per tab, a help-tab visibility flag, and commands for
 * control load and tab selection.
 */
using System.Windows.Input;

namespace Prinera.Client.ViewModel.Abstraction
{
    public interface ILaunchViewModel
    {
        bool IsHelpTabVisible { get; set; }


        bool IsRecordingTabSelected { get; set; }
        bool IsLibraryTabSelected { get; set; }
        bool IsSettingsTabSelected { get; set; }
        bool IsHelpTabSelected { get; set; }

        ICommand ControlLoadedCommand { get; }
        ICommand TabSelectedCommand { get; }
    }
}
