/*
 * Scans a temporary folder of metadata XML files with MediaMetadataFileReader and checks three
 * outcomes. Only metadata with a matching .mp4 is returned. An .xml lacking its media is deleted
 * together with its .jpg and Web.jpg companions. Progress is reported in batches whose UserState
 * lists add up to the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Prinera.ClientServerShared.Utilities;
using Prinera.UI.Core.MediaManager;
using Xunit;

namespace Prinera.Tests.UICore
{
    public class MediaMetadataFileReaderTests
    {
        public class Meta
        {
            public string Title { get; set; }
        }

        [Fact]
        public void ScanReturnsRecordingsWithMediaDeletesOrphansAndReportsProgress()
        {
            // A fresh, uniquely named folder, so the scan sees only the thirteen files written
            // here.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            for (int i = 0; i < 5; i++)
            {
                File.WriteAllText(Path.Combine(dir, "rec" + i + ".xml"), Serialization.SerializeXML<Meta>(new Meta { Title = "rec" + i }));
                // An empty .mp4 is enough; only its presence is checked.
                File.WriteAllText(Path.Combine(dir, "rec" + i + ".mp4"), "");
            }
            // gone.xml has image files but no .mp4, so all three are expected to be deleted.
            var orphan = new[] { "gone.xml", "gone.jpg", "goneWeb.jpg" }.Select(f => Path.Combine(dir, f)).ToArray();
            File.WriteAllText(orphan[0], Serialization.SerializeXML<Meta>(new Meta { Title = "gone" }));
            File.WriteAllText(orphan[1], "");
            File.WriteAllText(orphan[2], "");

            var reader = new MediaMetadataFileReader<Meta> { MediaFolderLocation = dir };
            var reports = new List<ProgressChangedEventArgs>();
            reader.GetMetadatafilesProgressChanged += (s, e) => reports.Add(e);
            var found = reader.GetMetadatafiles(out var errors);

            // Sorted before comparing, since scan order is not asserted.
            Assert.Equal(new[] { "rec0", "rec1", "rec2", "rec3", "rec4" }, found.Select(m => m.Title).OrderBy(t => t));
            Assert.Empty(errors);
            Assert.All(orphan, f => Assert.False(File.Exists(f)));
            // Six files: a report after the first and the fifth, then the final one.
            Assert.Equal(new[] { 0, 66, 100 }, reports.Select(r => r.ProgressPercentage));
            // The list sizes across all reports add up to the number found; a report without a
            // list counts as zero.
            Assert.Equal(found.Count, reports.Sum(r => ((List<Meta>)r.UserState)?.Count ?? 0));
        }
    }
}
