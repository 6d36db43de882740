namespace Prinera.Client.ViewModel
{
    /// <summary>
    /// The tabs of the launch view, in their order.
    /// </summary>
    public enum LaunchViewTabIndex
    {
        RecordingTab,
        LibraryTab,
        SettingsTab,
        HelpTab
    }
}
