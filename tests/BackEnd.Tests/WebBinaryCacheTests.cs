using System.Threading;
using RDSBase;
using Xunit;

namespace BackEnd.Tests
{
    public class WebBinaryCacheTests
    {
        [Fact]
        public void Download_WaitersShareOneEventThatTheFinishedDownloadSets()
        {
            WebBinaryCache cache = new WebBinaryCache();
            ManualResetEvent first, second;

            cache.MarkImminentBinaryAvailability("a.jpg_5");
            Assert.True(cache.ContainsKey("a.jpg_5"));
            Assert.Null(cache.GetBinaryFromCache("a.jpg_5", out first));
            Assert.Null(cache.GetBinaryFromCache("a.jpg_5", out second));
            Assert.Same(first, second);
            Assert.False(first.WaitOne(0));

            cache.Add("a.jpg_5", new byte[] { 1, 2, 3 });

            Assert.True(first.WaitOne(0));
            ManualResetEvent none;
            Assert.Equal(new byte[] { 1, 2, 3 }, cache.GetBinaryFromCache("a.jpg_5", out none));
            Assert.Null(none);
        }

        [Fact]
        public void FailedDownload_ReleasesTheWaitersAndTheKey()
        {
            WebBinaryCache cache = new WebBinaryCache();
            ManualResetEvent waiting;
            cache.MarkImminentBinaryAvailability("b.jpg");
            cache.GetBinaryFromCache("b.jpg", out waiting);

            cache.UnmarkImminentBinaryAvailability("b.jpg");

            Assert.True(waiting.WaitOne(0));
            Assert.False(cache.ContainsKey("b.jpg"));
            ManualResetEvent none;
            Assert.Null(cache.GetBinaryFromCache("b.jpg", out none));
            Assert.Null(none);
        }

        [Fact]
        public void Cache_KeepsTheFirstBinaryOfAKeyUntilRemoved()
        {
            WebBinaryCache cache = new WebBinaryCache();
            ManualResetEvent none;
            cache.Add("c.jpg", new byte[] { 1 });
            cache.Add("c.jpg", new byte[] { 2 });

            Assert.Equal(new byte[] { 1 }, cache.GetBinaryFromCache("c.jpg", out none));

            cache.RemoveFromCache("c.jpg");
            Assert.False(cache.ContainsKey("c.jpg"));
        }
    }
}
