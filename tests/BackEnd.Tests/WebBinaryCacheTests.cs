/*
 * Checks the coordination of a binary download cache. A key can be reserved before its bytes
 * exist, every caller asking for it meanwhile gets null plus the same wait handle, and adding the
 * bytes or cancelling the reservation signals that handle. It also checks that a cached key keeps
 * its first binary, and that the reader for downloads of unknown length enforces a 10 MiB ceiling.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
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

            // Reserving the key makes ContainsKey true before any bytes exist.
            cache.MarkImminentBinaryAvailability("a.jpg_5");
            Assert.True(cache.ContainsKey("a.jpg_5"));
            Assert.Null(cache.GetBinaryFromCache("a.jpg_5", out first));
            Assert.Null(cache.GetBinaryFromCache("a.jpg_5", out second));
            Assert.Same(first, second);
            Assert.False(first.WaitOne(0));

            // Adding the bytes completes the reservation and sets the event shared by both
            // waiters.
            cache.Add("a.jpg_5", new byte[] { 1, 2, 3 });

            Assert.True(first.WaitOne(0));
            ManualResetEvent none;
            Assert.Equal(new byte[] { 1, 2, 3 }, cache.GetBinaryFromCache("a.jpg_5", out none));
            // Once bytes are cached, no event is handed out.
            Assert.Null(none);
        }

        [Fact]
        public void FailedDownload_ReleasesTheWaitersAndTheKey()
        {
            WebBinaryCache cache = new WebBinaryCache();
            ManualResetEvent waiting;
            cache.MarkImminentBinaryAvailability("b.jpg");
            cache.GetBinaryFromCache("b.jpg", out waiting);

            // Cancelling sets the event so waiters wake, and drops the key, so a later lookup sees
            // neither bytes nor a pending download.
            cache.UnmarkImminentBinaryAvailability("b.jpg");

            Assert.True(waiting.WaitOne(0));
            Assert.False(cache.ContainsKey("b.jpg"));
            ManualResetEvent none;
            Assert.Null(cache.GetBinaryFromCache("b.jpg", out none));
            Assert.Null(none);
        }

        [Fact]
        public void UnknownLengthDownload_PastTheLimitFailsInsteadOfReturningACutFile()
        {
            // No data source can be built here (WPF), and the reader keeps no state of its own:
            // it is called with no instance.
            MethodInfo reader = typeof(RemoteDataSourceBase).GetMethod("ReadUnknownNumberOfBytesFromNetworkStream", BindingFlags.NonPublic | BindingFlags.Instance);
            // Passing true skips visibility checks, which lets the emitted body call the
            // non-public reader.
            DynamicMethod call = new DynamicMethod("Read", typeof(byte[]), new[] { typeof(Stream) }, typeof(RemoteDataSourceBase), true);
            ILGenerator il = call.GetILGenerator();
            // Call, unlike callvirt, does no null check on the receiver, so the null pushed here
            // reaches the method as its instance.
            il.Emit(OpCodes.Ldnull);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, reader);
            il.Emit(OpCodes.Ret);
            Func<Stream, byte[]> read = (Func<Stream, byte[]>)call.CreateDelegate(typeof(Func<Stream, byte[]>));
            // 10 * 1024 * 1024 = 10,485,760 bytes; a stream of exactly this size must come back
            // whole, and one byte more must throw.
            const int limit = 10 * 1024 * 1024;

            Assert.Equal(limit, read(new MemoryStream(new byte[limit])).Length);
            Assert.Throws<InvalidDataException>(() => read(new MemoryStream(new byte[limit + 1])));
        }

        [Fact]
        public void Cache_KeepsTheFirstBinaryOfAKeyUntilRemoved()
        {
            WebBinaryCache cache = new WebBinaryCache();
            ManualResetEvent none;
            cache.Add("c.jpg", new byte[] { 1 });
            // The second Add for an existing key is ignored, so the lookup still yields { 1 }.
            cache.Add("c.jpg", new byte[] { 2 });

            Assert.Equal(new byte[] { 1 }, cache.GetBinaryFromCache("c.jpg", out none));

            cache.RemoveFromCache("c.jpg");
            Assert.False(cache.ContainsKey("c.jpg"));
        }
    }
}
