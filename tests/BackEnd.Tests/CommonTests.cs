/*
 * Checks shared back-end helpers: date comparisons that look only at the calendar day, splitting
 * of container paths, chaining of exception messages, the in-memory debug log, decimal-point
 * handling under the current culture, and the per-user storage folders. Each fact stands alone.
 * The debug log and the thread culture are process-wide or thread-wide state, so those two facts
 * guard it or put it back afterwards.
 */
using System;
using System.Globalization;
using System.Threading;
using Melralor.Common;
using Melralor.Diagnostics;
using Melralor.Public.Common;
using Melralor.Public.Globalization;
using Xunit;

namespace BackEnd.Tests
{
    public class CommonTests
    {
        [Fact]
        public void DateComparisons_IgnoreTheTimeOfDay()
        {
            // The first two values share a date but lie almost a day apart in time; the third is
            // the next date at midnight.
            DateTime? morning = new DateTime(2010, 9, 14, 0, 1, 0);
            DateTime? evening = new DateTime(2010, 9, 14, 23, 59, 0);
            DateTime? nextDay = new DateTime(2010, 9, 15, 0, 0, 0);

            // Evening and morning count as equal because only their dates are compared.
            Assert.True(evening.EqualsIgnoreTimePart(morning));
            Assert.True(evening.BeforeOrEqualsIgnoreTimePart(morning));
            // Morning is not strictly before evening, since both fall on the same day.
            Assert.False(morning.BeforeIgnoreTimePart(evening));
            Assert.True(evening.BeforeIgnoreTimePart(nextDay));
            Assert.True(nextDay.AfterIgnoreTimePart(evening));
            // This holds only through the equality of the dates, not through any real ordering.
            Assert.True(morning.AfterOrEqualsIgnoreTimePart(evening));
            Assert.True(nextDay.NotEqualsIgnoreTimePart(evening));
        }

        [Fact]
        public void DateComparisons_TreatTwoNullsAsEqualAndOneNullAsUnordered()
        {
            DateTime? none = null;
            DateTime? day = new DateTime(2010, 9, 14);

            // Two nulls count as equal, so the "or equals" checks hold while the strict checks
            // fail.
            Assert.True(none.EqualsIgnoreTimePart(null));
            Assert.True(none.BeforeOrEqualsIgnoreTimePart(null));
            Assert.True(none.AfterOrEqualsIgnoreTimePart(null));
            Assert.False(none.BeforeIgnoreTimePart(null));
            Assert.False(none.AfterIgnoreTimePart(null));
            // With one side null, neither ordering check holds in either direction, yet NotEquals
            // is true.
            Assert.False(day.BeforeOrEqualsIgnoreTimePart(none));
            Assert.False(none.AfterOrEqualsIgnoreTimePart(day));
            Assert.True(day.NotEqualsIgnoreTimePart(none));
        }

        [Fact]
        public void ContainerPaths_AreSplitOnEitherSlash()
        {
            ContainerPathUtils paths = new ContainerPathUtils();

            // The trailing backslash is skipped, so the name is the last non-empty segment.
            Assert.Equal("2010", paths.GetNameFromFullPath(@"C:\pics\2010\"));
            Assert.Equal("album", paths.GetNameFromFullPath("http://host/user/album"));
            // A path with no separator gives an empty name, not the whole string.
            Assert.Equal(String.Empty, paths.GetNameFromFullPath("nothing"));
            // The doubled backslash does not leave an empty segment in the container path.
            Assert.Equal(@"C:\pics", paths.GetContainerPathFromFullPath(@"C:\pics\\2010\"));
            Assert.Equal("http://host/user", paths.GetParentFullPath("http://host/user/album/"));
            // Case is ignored when testing for a parent.
            Assert.True(paths.IsSecondCntSubContainerOfFirstCnt(@"C:\Pics", @"c:\pics\2010"));
            Assert.False(paths.IsSecondCntSubContainerOfFirstCnt(@"C:\pics\2010", @"C:\pics"));
            // Matching works on whole segments, so "pics" is not a parent of "pictures\2010".
            Assert.False(paths.IsSecondCntSubContainerOfFirstCnt(@"C:\pics", @"C:\pictures\2010"));
            Assert.False(paths.IsSecondCntSubContainerOfFirstCnt("2010", @"C:\pics\2010"));
            // Leading blanks, case and a trailing slash of either kind are all ignored when
            // comparing.
            Assert.True(paths.AreTheSameContainers(@"C:\A\", @" c:\a/"));
            Assert.False(paths.AreTheSameContainers(@"C:\A", @"C:\AB"));
        }

        [Fact]
        public void ExceptionMessages_FollowTheInnerExceptions()
        {
            Exception ex = new ApplicationException("outer", new InvalidOperationException("middle", new ArgumentException("inner")));

            // Messages run from the outermost exception to the innermost, joined by the given
            // separator.
            Assert.Equal("outer; middle; inner", ExceptionMessageHelper.GetExceptionMessage(ex, "; "));
            // Without a separator, the messages are joined with CR LF.
            Assert.Equal("outer\r\nmiddle\r\ninner", ExceptionMessageHelper.GetExceptionMessage(ex));

            string trace = ExceptionMessageHelper.GetExceptionFullTrace(ex);
            Assert.Contains("System.ArgumentException", trace);
            // The full trace names the inner exception's type and keeps the outer-first order.
            Assert.True(trace.IndexOf("outer") < trace.IndexOf("inner"));
        }

        [Fact]
        public void DebugLog_CollectsLinesUntilCleared()
        {
            // The log is static, so the body holds the lock on typeof(Debug) to avoid interleaving
            // with other code that takes the same lock.
            lock (typeof(Debug))
            {
                Debug.Clear();
                Debug.WriteLine("first");
                Debug.WriteLine("second");

                // Each WriteLine appends its text followed by Environment.NewLine.
                Assert.Equal("first" + Environment.NewLine + "second" + Environment.NewLine, Debug.GeneratedTextRaw);
                Debug.Instance.UpdateDisplayBuffer();
                // A fresh instance shows the raw text only after the shared Instance has refreshed
                // its display buffer.
                Assert.Equal(Debug.GeneratedTextRaw, new Debug().GeneratedText);

                Debug.Clear();
                Assert.Equal(String.Empty, Debug.GeneratedTextRaw);
            }
        }

        [Fact]
        public void DecimalPoint_CommasBecomeDotsForDecimalTypesUnderADotCulture()
        {
            // The culture is saved here and restored in the finally block, so later tests on this
            // thread are unaffected.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                // Under en-US, a comma in a double or a nullable decimal becomes a dot, while a
                // string passes through unchanged.
                Assert.Equal("3.5", GlobalizationHelper.HandleDecimalPoint(typeof(double), "3,5"));
                Assert.Equal("3.5", GlobalizationHelper.HandleDecimalPoint(typeof(decimal?), "3,5"));
                Assert.Equal("3,5", GlobalizationHelper.HandleDecimalPoint(typeof(string), "3,5"));

                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // Under de-DE the comma is kept.
                Assert.Equal("3,5", GlobalizationHelper.HandleDecimalPoint(typeof(double), "3,5"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void UserFolders_LieUnderTheLocalApplicationData()
        {
            // The root is built with a backslash, so these assertions expect Windows separators.
            string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Melralor";

            Assert.Equal(root + @"\SettingsCommonRepos", CommonDefs.COMMON_CONTAINER_SETTINGS_STORE_LOCATION);
            Assert.Equal(root + @"\Databases", CommonDefs.COMMON_CONTAINER_DB_STORE_LOCATION);
        }
    }
}
