/*
 * WinForms tests of the media player controls. Record must block until its countdown reaches zero.
 * The webcam preview, placed at BottomRight of screen 0, must land where WindowHandler's
 * bottom-right rule puts a form.
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Prinera.Contracts.Metadata;
using Prinera.UI.Core.MediaPlayer;
using Prinera.Utilities.UI;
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
            // The countdown is 2 seconds, so about 2000 ms. The 100 ms below and the wide margin
            // above absorb timer and slow-host variance.
            Assert.InRange(watch.ElapsedMilliseconds, 1900, 5000);
        }

        [Fact]
        public void WebcamPreviewOnAChosenScreenTakesTheLocationItIsGiven()
        {
            using (var player = new WebCamPreviewPlayer())
            {
                player.StartPreview(WindowLocation.BottomRight, 0);
                var area = Screen.AllScreens[0].WorkingArea;
                // The expected point is the working area's right-bottom corner less the window's
                // size.
                Assert.Equal(new Point(area.Right - player.Width, area.Bottom - player.Height), player.Location);
            }
        }
    }
}
