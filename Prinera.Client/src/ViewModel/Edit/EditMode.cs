/*
 * Edit modes: playback, trim, chop, and adding titles or credits.
 */
namespace Prinera.Client.ViewModel.Edit
{
    public enum EditMode
    {
        Playback,
        Trim,
        Chop,
        AddTitles,
        AddCredits
    }
}
