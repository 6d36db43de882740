/*
 * Checks that DelegateCommand<T> turns a text parameter, as markup passes it, into the enum T for
 * both Execute and CanExecute.
 */
using Prinera.Client.Commands;
using Prinera.Client.ViewModel;
using Xunit;

namespace Prinera.Tests.Client
{
    public class CommandTests
    {
        [Fact]
        public void AParameterGivenInMarkupAsTextArrivesAsTheCommandsType()
        {
            // The launch view's tabs hand their Tag text to TabSelectedCommand.
            var selected = LaunchViewTabIndex.RecordingTab;
            var command = new DelegateCommand<LaunchViewTabIndex>(x => selected = x, x => x != LaunchViewTabIndex.HelpTab);

            command.Execute("LibraryTab");
            Assert.Equal(LaunchViewTabIndex.LibraryTab, selected);
            // SettingsTab passes the predicate and HelpTab fails it, so each answer depends on the
            // text becoming the matching enum value.
            Assert.True(command.CanExecute("SettingsTab"));
            Assert.False(command.CanExecute("HelpTab"));
        }
    }
}
