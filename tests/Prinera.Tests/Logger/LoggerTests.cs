/*
 * Exercises the file logger and the error-report excerpt built from the daily files in the test
 * folder's Log directory. An error logged beforehand appears in the excerpt, logging resumes after
 * the report, and a long file is cut to its last 40 lines and the excerpt to 16 KB.
 */
using System;
using System.IO;
using System.Linq;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Utilities;
using Prinera.Logger;
using Prinera.Tests.Contracts;
using Xunit;

namespace Prinera.Tests.Logger
{
    [Collection("App")]
    public class LoggerTests
    {
        /// <summary>
        /// Builds kind_year-month-day.txt from today's local date, with month and day not
        /// zero-padded.
        /// </summary>
        static string Today(string kind) =>
            Path.Combine(AppHost.Dir, "Log", kind + "_" + DateTime.Now.Year + "-" + DateTime.Now.Month + "-" + DateTime.Now.Day + ".txt");

        // the error report releases the log file, reads the excerpt, then starts the logger again
        static string ProductLog(ILogger logger)
        {
            logger.UnInitialize();
            var excerpt = DependencyInjector.Resolve<IDiagnosticLogger>().GetProductLog();
            logger.Initialize(AppHost.Dir);
            return excerpt;
        }

        [Fact]
        public void ErrorReportExcerptHoldsTheDailyLogAndLoggingGoesOnAfterIt()
        {
            var logger = AppHost.Logger;
            logger.LogError("upload failed", new Exception("no route"));

            var excerpt = ProductLog(logger);
            logger.Log("after the report");

            Assert.Contains("ERROR: upload failed      ERROR: Exception Message: no route", excerpt);
            // FileShare.ReadWrite lets the test read the file while the restarted logger still has
            // it open.
            using (var reader = new StreamReader(new FileStream(Today("PrineraClientLog"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                Assert.Contains("after the report", reader.ReadToEnd());
        }

        [Fact]
        public void ExcerptKeepsTheLast40LinesOfEachFileAndAtMost16KB()
        {
            var logger = AppHost.Logger;
            // Fifty 503-character lines: keeping the last 40 makes the excerpt start at L11, and
            // 40 lines of that length pass 16 KB, so the excerpt is cut to exactly 16384
            // characters.
            File.WriteAllLines(Today("AVSoutput"), Enumerable.Range(1, 50).Select(i => "L" + i.ToString("00") + new string('x', 500)));

            var excerpt = ProductLog(logger);
            File.Delete(Today("AVSoutput"));

            Assert.StartsWith("================= AVS RECORDING LOG ==================L11x", excerpt);
            Assert.Equal(16 * 1024, excerpt.Length);
        }
    }
}
