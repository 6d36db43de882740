using System.Diagnostics;
using Prinera.Contracts.Metadata;
using Prinera.UI.Core.MediaPlayer;
using Xunit;

namespace Prinera.Tests.UICore
{
    /// <summary>Runs under Xvfb, in the collection of the other WinForms tests: Mono's WinForms takes one thread at a time.</summary>
    [Collection("App")]
    public class MediaPlayerControlTests
    {
        [Fact]
        public void RecordReturnsWhenTheCountdownHasRunOut()
        {
            var player = new MediaPlayerControl();
            var watch = Stopwatch.StartNew();
            player.Record(MediaType.Screen, 2);
            Assert.Equal(0, player.CurrentCountDownTime);
            Assert.InRange(watch.ElapsedMilliseconds, 1900, 5000);
        }
    }
}
