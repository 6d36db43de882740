/*
 * Writes a presentation folder with a serialized slide list, loads it into
 * PresentationStateMachine, and checks slide lookup by time, how often SlideChanged fires, and a
 * cut that removes one slide and shifts the next. A second machine loading the saved folder shows
 * the cut reaches disk, and an empty slide list must be refused.
 */
using System;
using System.IO;
using System.Linq;
using Prinera.Client.Model.Presentation;
using Prinera.Contracts.Metadata;
using Prinera.Tests.Contracts;
using Xunit;

namespace Prinera.Tests.Client
{
    [Collection("App")]
    public class PresentationStateMachineTests
    {
        /// <summary>
        /// Each start time becomes one 10-second slide named by its 1-based position, so 0, 10, 20
        /// gives 1.png, 2.png and 3.png; the GUID folder keeps tests apart, and the metadata file
        /// name comes from the PRESENTATION_METADATA_FILE setting.
        /// </summary>
        static string Folder(params double[] starts)
        {
            var folder = Directory.CreateDirectory(Path.Combine(AppHost.Dir, "presentation-" + Guid.NewGuid().ToString("N"))).FullName;
            var data = new PresentationData();
            data.Slides.AddRange(starts.Select((x, i) => new PresentationSlide { Image = (i + 1) + ".png", StartTime = x, Duration = 10 }));
            File.WriteAllText(Path.Combine(folder, AppHost.Settings.GetValue<string>("PRESENTATION_METADATA_FILE")), data.Serialize());
            return folder;
        }

        [Fact]
        public void SlidesFollowTheTimeAndACutIsSavedWithThePresentation()
        {
            var folder = Folder(0, 10, 20);
            var machine = new PresentationStateMachine();
            machine.Load(folder);
            var changes = 0;
            machine.SlideChanged += (s, e) => changes++;

            // 12 and 15 both lie in slide 2 (10 to 20), so only the first seek changes the slide
            // and the counter ends at 1.
            machine.Seek(12);
            machine.Seek(15);
            Assert.Equal(Path.Combine(folder, "Slides", "2.png"), machine.Slide);
            Assert.Equal(1, changes);

            // Slide 2 lies inside the cut and goes; slide 1 keeps 0-8 and slide 3 moves to 8-16.
            machine.Cut(8, 22);
            // 30 seconds less the 14 removed leaves 16.
            Assert.Equal(TimeSpan.FromSeconds(16), machine.Duration);
            machine.Save(folder);

            var reloaded = new PresentationStateMachine();
            reloaded.Load(folder);
            // 9 falls in slide 3's shifted span of 8 to 16, which holds only if the shifted times
            // were saved.
            reloaded.Seek(9);
            Assert.Equal(Path.Combine(folder, "Slides", "3.png"), reloaded.Slide);
            Assert.Equal(TimeSpan.FromSeconds(16), reloaded.Duration);
        }

        [Fact]
        public void APresentationWithoutSlidesIsRefused()
        {
            Assert.Throws<InvalidDataException>(() => new PresentationStateMachine().Load(Folder()));
        }
    }
}
