/*
 * Fetches binaries over HTTP for remote data sources and keeps them in an in-memory cache keyed by
 * URL and an optional modification time. GetNetworkBinaryStream asks the cache first. If another
 * thread is downloading the same key, it waits on a shared per-key ManualResetEvent. Otherwise it
 * marks the key as downloading, reads the response either by its declared length or into a growing
 * buffer, stores the bytes, and unmarks the key in a finally block so waiters wake even when the
 * request throws. The data source calls the cache only while holding a lock on the cache instance,
 * because most cache methods take no lock of their own. The class also exposes upload-size and
 * JPEG-level settings with range checks and lists them for storage.
 */
using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Windows;
using System.Collections.Generic;

using System.Diagnostics;
using System.Xml.XPath;
using System.Xml.Serialization;

using System.Threading;

using Melralor.Public.Common;
using Melralor.Public.DataSource;
using Melralor.Public;

namespace RDSBase
{
    public abstract class RemoteDataSourceBase : DataSourceBase, IRemoteDataSource
    {
        /// <summary>
        /// Backing field of UploadLongerDimResPx; it is public, so assigning it directly raises no
        /// property-changed notification.
        /// </summary>
        public int uploadLongerDimResPx;
        private int jpegCompressionLevel;

        public override bool IsRemoteDS
        {
            get
            {
                return true;
            }
        }
        public int UploadLongerDimResPx
        {
            get
            {
                return this.uploadLongerDimResPx;
            }
            set
            {
                // Notification is raised only on a real change, so assigning the current value
                // again sends nothing.
                if (this.uploadLongerDimResPx != value)
                {
                    this.uploadLongerDimResPx = value;
                    this.OnPropertyChanged("UploadLongerDimResPx");
                }
            }
        }
        private bool downloadOriginalsByDefault;
        /// <summary>
        /// Unlike the other two settings this setter raises no change notification, yet the value
        /// is still listed for storage in GetPropertyNames2Store.
        /// </summary>
        public bool DownloadOriginalsByDefault
        {
            get { return this.downloadOriginalsByDefault; }
            set { this.downloadOriginalsByDefault = value; }
        }
        public int JpegCompressionLevel
        {
            get
            {
                return this.jpegCompressionLevel;
            }
            set
            {
                if (this.jpegCompressionLevel != value)
                {
                    this.jpegCompressionLevel = value;
                    this.OnPropertyChanged("JpegCompressionLevel");
                }
            }
        }

        public RemoteDataSourceBase()
            : base()
        {
            // Each data source instance owns its cache; concurrent calls on the same instance
            // coordinate through locks on this object.
            this.webBinaryCache = new WebBinaryCache();
        }

        public override bool SupportsVirtualContainers
        {
            get { return true; }
        }

        /// <summary>
        /// The base class's names come first, then these three settings.
        /// </summary>
        protected override void GetPropertyNames2Store(List<string> namesCollection)
        {
            base.GetPropertyNames2Store(namesCollection);

            namesCollection.Add("UploadLongerDimResPx");
            namesCollection.Add("JpegCompressionLevel");
            namesCollection.Add("DownloadOriginalsByDefault");
        }

        /// <summary>
        /// Zero is accepted as valid; other values must lie in the inclusive range 100 to 5000, so
        /// 100 and 5000 pass while 99 and 5001 fail.
        /// </summary>
        protected virtual bool IsValid_UploadLongerDimResPx(ref string errorMessage)
        {
            errorMessage = null;

            if (this.UploadLongerDimResPx == 0)
                return true;

            if (this.UploadLongerDimResPx < 100)
            {
                errorMessage = "x < 100";
                return false;
            }
            if (this.UploadLongerDimResPx > 5000)
            {
                errorMessage = "x > 5000";
                return false;
            }
            return true;

        }

        /// <summary>
        /// Inclusive range 1 to 100; the field starts at 0, so it fails until a value is set.
        /// </summary>
        protected virtual bool IsValid_JpegCompressionLevel(ref string errorMessage)
        {
            errorMessage = null;

            if (this.JpegCompressionLevel < 1)
            {
                errorMessage = "x < 1";
                return false;
            }
            if (this.JpegCompressionLevel > 100)
            {
                errorMessage = "x > 100";
                return false;
            }
            return true;

        }

        private static char[] trimChars = { ',' };
        private static char[] trimChars2 = { '/', ' ', '\t', '\n', '\r', '#' };

        protected WebBinaryCache webBinaryCache;
        const int kilo = 1024;
        /// <summary>
        /// 20 MiB, that is 20,971,520 bytes; a declared length above this, or a zero or missing
        /// length, goes to the growing-buffer reader.
        /// </summary>
        const int MAXIMUM_BINARY_FILE_LENGHT = 20 * kilo * kilo;
        /// <summary>
        /// After 60 seconds a waiter gives up, gets null, and the caller then downloads the binary
        /// itself.
        /// </summary>
        const int MAXIMUM_WAIT_FOR_CACHE_DOWNLOAD_MILIS = 60000;
        const int NETWORK_BUFFER_SIZE = 8 * kilo;


        /// <summary>
        /// Returns cached bytes, or null when the key is unknown, the wait timed out, or the other
        /// download ended without storing bytes. The wait happens outside the lock so the
        /// downloading thread can take the lock to Add or Unmark and set the event.
        /// </summary>
        private byte[] GetBinaryFromCacheWithWaiting(string cacheKey)
        {
            ManualResetEvent needWaitUntilDownloadComplete = null;
            byte[] binary = null;

            // ContainsKey is also true for keys still being downloaded; for those
            // GetBinaryFromCache returns an event instead of bytes.
            lock (this.webBinaryCache)
            {
                if (this.webBinaryCache.ContainsKey(cacheKey))
                {
                    binary = this.webBinaryCache.GetBinaryFromCache(cacheKey, out needWaitUntilDownloadComplete);
                    if (needWaitUntilDownloadComplete == null)
                    {
                        return binary;
                    }
                }
            }

            if (needWaitUntilDownloadComplete != null)
            {
                Debug.WriteLine("waiting for image to download into cache");
                var waitRes = needWaitUntilDownloadComplete.WaitOne(MAXIMUM_WAIT_FOR_CACHE_DOWNLOAD_MILIS);
                // The signal comes either from Add (bytes stored) or from Unmark (download ended,
                // possibly failed), so the cache is checked again under the lock to tell the two
                // apart.
                if (waitRes)
                {

                    lock (this.webBinaryCache)
                    {
                        if (this.webBinaryCache.ContainsKey(cacheKey))
                        {
                            ManualResetEvent stillDownloading = null;
                            binary = this.webBinaryCache.GetBinaryFromCache(cacheKey, out stillDownloading);
                            // A non-null event here means a new download of the key began after
                            // the signal; this caller then downloads on its own rather than
                            // waiting again.
                            if (stillDownloading == null)
                            {
                                return binary;
                            }
                        }
                    }
                }
                else
                {
                    Debug.WriteLine("it was too long to wait so long for the image to be downloaded into cache. Gave up");
                }
            }

            return null;
        }
        /// <summary>
        /// Example: url "img/a.jpg" with a date of 630822816000000000 ticks gives
        /// "img/a.jpg_630822816000000000", and without a date the key is the URL alone, so a
        /// changed modification date gets a separate entry.
        /// </summary>
        protected string CreateCacheKey(string url, DateTime? modifiedDate)
        {
            var cKey = url;
            if(modifiedDate.HasValue)
                cKey = cKey + "_" + modifiedDate.Value.Ticks.ToString();

            return cKey;
        }
        protected MemoryStream GetNetworkBinaryStream(string url, DateTime? modifiedDate, IProgressable iProgress)
        {
            var cacheKey = CreateCacheKey(url, modifiedDate);
            var binary = this.GetBinaryFromCacheWithWaiting(cacheKey);
            if (binary != null)
            {
                Debug.WriteLine("image binary taken from cache");
                // The stream is read-only and exposes its buffer; it wraps the cached array
                // itself, so every caller reads the same bytes.
                return new MemoryStream(binary, 0, binary.Length, false, true);
            }

            lock (this.webBinaryCache)
            {
                // Marking the key before the request lets other threads asking for it wait on this
                // download instead of starting their own.
                this.webBinaryCache.MarkImminentBinaryAvailability(cacheKey);
            }

            System.IO.Stream responseStream = null;
            HttpWebResponse response = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                response = (HttpWebResponse)request.GetResponse();

                byte[] responseData = null;
                // A ContentLength of -1 (header absent) or 0, or one above 20 MiB, takes the
                // unknown-length path, which has its own 10 MiB limit.
                if (response.ContentLength > 0 && response.ContentLength <= MAXIMUM_BINARY_FILE_LENGHT)
                {
                    int responseDataSize = (int)response.ContentLength;
                    responseStream = response.GetResponseStream();
                    responseData = this.ReadNumberOfBytesFromNetworkStream(responseStream, responseDataSize, iProgress);
                }
                else
                {
                    responseStream = response.GetResponseStream();
                    responseData = this.ReadUnknownNumberOfBytesFromNetworkStream(responseStream);
                }

                lock (this.webBinaryCache)
                {
                    // Add ignores a key already present; otherwise it stores the bytes and sets
                    // the event for any waiters.
                    this.webBinaryCache.Add(cacheKey, responseData);
                }

                var memoryStream = new MemoryStream(responseData, 0, responseData.Length, false, true);
                Debug.WriteLine("image binary taken from network stream");
                return memoryStream;
            }
            finally
            {
                // Runs on success and on exceptions. After a successful Add the key is no longer
                // marked, so this does nothing; after a failure it removes the mark and releases
                // waiters, who then find no entry and return null.
                lock (this.webBinaryCache)
                {
                    this.webBinaryCache.UnmarkImminentBinaryAvailability(cacheKey);
                }

                if (responseStream != null)
                {
                    responseStream.Close();
                }
                if (response != null)
                {
                    response.Close();
                }
            }
        }
        /// <summary>
        /// Reads into a buffer of exactly requestedSize, at most 8 KiB per read, with the last read
        /// shortened to what remains; 20,000 bytes take reads of 8192, 8192 and 3616 if each read
        /// fills its chunk.
        /// </summary>
        private byte[] ReadNumberOfBytesFromNetworkStream(System.IO.Stream networkStream, int requestedSize,  IProgressable iProgress)
        {
            try
            {
                if (iProgress != null)
                {
                    iProgress.OperationCompleted = false;
                    iProgress.OperationProgressPerc = 0;
                }

                int neededSize = RemoteDataSourceBase.NETWORK_BUFFER_SIZE;

                byte[] responseData = new byte[requestedSize];
                int operationSize = 0;
                int totalSize = 0;
                
                do
                {
                    var remanentSize = requestedSize - totalSize;
                    if (remanentSize < neededSize)
                    {
                        neededSize = remanentSize;
                    }

                    operationSize = networkStream.Read(responseData, totalSize, neededSize);
                    totalSize += operationSize;
                    // Percent of the declared length received so far: after 8192 of 20,000 bytes
                    // it is 40.96.
                    if(iProgress != null)
                    iProgress.OperationProgressPerc = (double)totalSize / requestedSize * 100;

                } while (operationSize > 0 && totalSize < requestedSize);

                // The stream ended before the declared length, so progress is forced to 100 and a
                // copy holding only the received bytes is returned.
                if (totalSize < requestedSize)
                {
                    if (iProgress != null)
                        iProgress.OperationProgressPerc = 100;
                    byte[] reducedData = new byte[totalSize];
                    Array.Copy(responseData, reducedData, totalSize);
                    return reducedData;
                }
                else
                {
                    return responseData;
                }

            }
            finally
            {
                if (iProgress != null)
                {
                    // Set even when a read throws, so progress observers always see the operation
                    // end.
                    iProgress.OperationCompleted = true;
                }
            }
        }
        /// <summary>
        /// The buffer starts at 512 KiB and doubles whenever the next 8 KiB read might not fit, so
        /// Read never writes past the end. Reading stops once 10 MiB (10,485,760 bytes) is reached,
        /// which can be exceeded by up to one chunk, or when the stream ends. A stream that still
        /// has data at that point is too large and throws, so no cut-off file is cached or returned.
        /// </summary>
        private byte[] ReadUnknownNumberOfBytesFromNetworkStream(System.IO.Stream networkStream)
        {
            int neededSize = RemoteDataSourceBase.NETWORK_BUFFER_SIZE;

            byte[] responseData = new byte[512 * kilo];
            int operationSize = 0;
            int totalSize = 0;

            do
            {
                operationSize = networkStream.Read(responseData, totalSize, neededSize);
                totalSize += operationSize;

                // Growing the buffer whenever the next full chunk would not fit keeps Read in
                // bounds; with 512 KiB the first doubling comes once 524,288 bytes are filled.
                if (totalSize + neededSize > responseData.Length)
                {
                    Array.Resize(ref responseData, responseData.Length * 2);
                }

            } while (totalSize < 10 * kilo * kilo && operationSize > 0);

            // The loop ends with operationSize above zero only at the 10 MiB mark; a one-byte
            // probe read then tells a stream that ended exactly there from a larger one, and the
            // resize rule guarantees room for that byte.
            if (operationSize > 0 && networkStream.Read(responseData, totalSize, 1) > 0)
                throw new InvalidDataException("The response is larger than 10 MiB.");

            // Trims the array to the bytes actually read; both branches return the same variable.
            if (totalSize < responseData.Length)
            {
                Array.Resize(ref responseData, totalSize);
                return responseData;
            }
            else
            {
                return responseData;
            }

        }
    }

    /// <summary>
    /// Holds downloaded bytes by key, the list of keys currently downloading, and one event per
    /// downloading key for waiters. Entries leave only through RemoveFromCache. Every method except
    /// RemoveFromCache expects the caller to hold a lock on the instance, and RemoveFromCache takes
    /// that same lock through lock(this).
    /// </summary>
    public class WebBinaryCache
    {
        public void Add(string key, byte[] binary)
        {
            // A duplicate key is ignored entirely: the first bytes stay, and the size count, the
            // downloading mark and the waiters are left unchanged.
            if (!this.cacheDictionary.ContainsKey(key))
            {
                this.cacheDictionary.Add(key, binary);
                this.currentLoadBytes += binary.Length;
                this.downloadingKeys.Remove(key);

                if (this.lockDictionary.ContainsKey(key))
                {
                    // Set wakes every thread waiting on the event; removing the event lets a later
                    // download of the same key create a fresh one.
                    this.lockDictionary[key].Set();
                    this.lockDictionary.Remove(key);
                }
            }
        }
        public void RemoveFromCache(string key)
        {
            lock (this)
            {
                if (this.cacheDictionary.ContainsKey(key))
                {
                    this.cacheDictionary.Remove(key);
                }
            }
        }
        public bool ContainsKey(string key)
        {
            return this.cacheDictionary.ContainsKey(key) || this.downloadingKeys.Contains(key);
        }
        public void MarkImminentBinaryAvailability(string cacheKey)
        {
            if (!this.downloadingKeys.Contains(cacheKey))
            {
                this.downloadingKeys.Add(cacheKey);
            }
        }
        /// <summary>
        /// Wakes waiters even when no bytes were stored, so after a failed download they stop at
        /// once instead of timing out.
        /// </summary>
        public void UnmarkImminentBinaryAvailability(string cacheKey)
        {
            if (this.downloadingKeys.Contains(cacheKey))
            {
                this.downloadingKeys.Remove(cacheKey);
                if (this.lockDictionary.ContainsKey(cacheKey))
                {
                    this.lockDictionary[cacheKey].Set();
                    this.lockDictionary.Remove(cacheKey);
                }
            }
        }

        
        private Dictionary<string, byte[]> cacheDictionary = new Dictionary<string, byte[]>();
        /// <summary>
        /// Holds one event per in-flight key, created only when a second caller asks for that key.
        /// </summary>
        private Dictionary<string, ManualResetEvent> lockDictionary = new Dictionary<string, ManualResetEvent>();
        private IList<string> downloadingKeys = new List<string>();

        private int currentLoadBytes = 0;

        /// <summary>
        /// Three outcomes: stored bytes with a null event; null bytes with an event when the key is
        /// downloading, where the event is created on first request so all waiters on a key share
        /// one; or null with a null event when the key is unknown.
        /// </summary>
        public byte[] GetBinaryFromCache(string key, out ManualResetEvent manResetevent)
        {
            manResetevent = null;

            if (this.cacheDictionary.ContainsKey(key))
            {
                return this.cacheDictionary[key];
            }
            else if (this.downloadingKeys.Contains(key))
            {
                if (this.lockDictionary.ContainsKey(key))
                {
                    manResetevent = this.lockDictionary[key];
                    return null;
                }
                else
                {
                    manResetevent = new ManualResetEvent(false);
                    this.lockDictionary.Add(key, manResetevent);
                    return null;
                }

            }
            return null;
        }
    }
}
