using System;
using System.Collections.Generic;
using System.Linq;
using Google.GData.Photos;
using Google.GData.Extensions;
using Google.GData.Client;
using Melralor.Public.ContainerDomain;
using Melralor.Public.FileDomain;


namespace PicasaDataSourceLib
{
    /// <summary>
    /// On serialization the original-URL cache and the query inputs are kept. The query, the feed
    /// entry and the file cache are dropped and read back as null.
    /// </summary>
    [Serializable()]
    class PicasaContainer: Melralor.Public.ContainerDomain.Container 
    {
        [NonSerialized()]
        PhotoQuery photoQuery;
        [NonSerialized()]
        PicasaEntry picasaEntry;
        #region public properties
        public string albumOwnerUserId { get; set; }

        /// <summary>
        /// Built once, on first read, from the current mode, search text, item count, owner and
        /// album. Later changes to those values are ignored until the query is set to null.
        /// </summary>
        public PhotoQuery PhotoQuery
        {
          get
          {
            if (photoQuery == null)
            {
              if (this.IsCommunitySearchModeContainer) //special case community search
              {
                photoQuery = new PhotoQuery("http://picasaweb.google.com/data/feed/api/all");
                photoQuery.Query = this.QueryUsedToGetImages;
                photoQuery.NumberToRetrieve = this.QueryItems2Retrieve;
              }
              else //regular case where album is given
              {
                photoQuery=new PhotoQuery(PicasaQuery.CreatePicasaUri(this.albumOwnerUserId, this.AlbumID));
              }
            }
            return photoQuery;
          }
          set
          {
            photoQuery = value;
          }
        }
        public string QueryUsedToGetImages { get; set; }
        public int QueryItems2Retrieve { get; set; }
        public bool IsRootContianer { get; set; }
        public bool IsCommunitySearchModeContainer { get; set; }
        public string AlbumID{get;set;}


        public PicasaEntry PicasaEntry
        {
          get
          {
            return picasaEntry;
          }
          set
          {
            picasaEntry = value;
          }
        }
        #endregion

        #region constructor
        public PicasaContainer(string displayName, string hierathyPath)
          : base(displayName, hierathyPath)
        {
        }
        #endregion

        #region helpers for caching the original image urls
        [NonSerialized()]
        IList<Image> fileCache = null;
        /// <summary>
        /// Keys use the default case-sensitive comparer. Unlike fileCache, this cache is serialized
        /// with the container.
        /// </summary>
        Dictionary<string,CacheEntry> fullOriginalImagesURLCache = null;

        public IList<Image> FileCache
        {
          get
          {
            return fileCache;
          }
          set
          {
            fileCache = value;
          }
        }
        

        /// <summary>
        /// get the infos for a picasa image, either from cache or from picasa
        /// elements not found return empty strings (originalimageurl cached not existing will force a reload)
        /// </summary>
        /// <param name="picasaServiceToken"></param>
        /// <param name="picasaImageID"></param>
        /// <returns>NULL if image not found in cache</returns>
        public CacheEntry GetFullOriginalImagesURL(PicasaService picasaServiceToken, string picasaImageID, bool donotForceLoadIfNotCached)
        {
          //not yet queried?
          if (fullOriginalImagesURLCache == null || !fullOriginalImagesURLCache.ContainsKey(picasaImageID))//cache does not contain imageurl -should get an updated image
          {
            // On a miss with this flag set, returns null without querying and without creating the
            // cache.
            if (donotForceLoadIfNotCached)
              return null;

            if (fullOriginalImagesURLCache == null)
              fullOriginalImagesURLCache = new Dictionary<string,CacheEntry>();

            
            // Keeps the query's own parameters (a place or box search) and asks for the original in
            // place of the size the listing asked for; this writes into the cached query, so the
            // parameters stay on it for every later use of PhotoQuery.
            this.PhotoQuery.ExtraParameters = String.Join("&", (this.PhotoQuery.ExtraParameters ?? String.Empty).Split('&').Where(p => p.Length > 0 && !p.StartsWith("imgmax=")).Concat(new[] { "imgmax=d" }));
            // One query loads the whole feed and caches every entry, not only the requested one.
            // If the query fails, the exception leaves here, and a newly created cache stays
            // empty.
            PicasaFeed feed = picasaServiceToken.Query(this.PhotoQuery);

            // An id missing from the feed yields null, and every later call for it queries again.
            foreach (PicasaEntry picasaEntry in feed.Entries)
            {
              PhotoAccessor photoAccessor = new PhotoAccessor(picasaEntry);
              string originalImageURL = picasaEntry.Media.Content.Attributes["url"] as string;
              string id = photoAccessor.Id;
              uint width=(uint)photoAccessor.Width;
              uint height = (uint)photoAccessor.Height;
              uint size = (uint)photoAccessor.Size;

              // An entry already cached under the same id is replaced, so a reload refreshes it.
              if (fullOriginalImagesURLCache.ContainsKey(id))
                fullOriginalImagesURLCache.Remove(id);

              fullOriginalImagesURLCache.Add(id, new CacheEntry(){OriginalImageURL=originalImageURL,OriginalImageWidth=width,OriginalImageHeight=height,OriginalImageBinLenght=size, PicasaEntry=picasaEntry});
            }
          }

          //try get from cache
          if (fullOriginalImagesURLCache.ContainsKey(picasaImageID))
            return fullOriginalImagesURLCache[picasaImageID];
          else
            return null;
        }
        #endregion
    }

    /// <summary>
    /// Serialized inside the container's cache. After deserialization an entry keeps its URL, size
    /// and dimensions, but PicasaEntry is null.
    /// </summary>
    [Serializable()]
    class CacheEntry
    {
      [NonSerialized()]
      PicasaEntry picasaEntry;

      public string OriginalImageURL { get; set; }
      public uint OriginalImageWidth{get;set;}
      public uint OriginalImageHeight{get;set;}
      public uint OriginalImageBinLenght{get;set;}

      public PicasaEntry PicasaEntry
      {
        get
        {
          return picasaEntry;
        }
        set
        {
          picasaEntry = value;
        }
      }
    }

    /// <summary>
    /// Equals and GetHashCode both use current-culture ignore-case rules. Change them together, or
    /// hashed lookups miss equal keys. A null passed to GetHashCode throws.
    /// </summary>
    class IgnoreCaseComparer : IEqualityComparer<string>
    {
      #region IEqualityComparer<string> Members

      public bool Equals(string x, string y)
      {
        if (String.Compare(x, y, true) == 0)
          return true;
        else
          return false;
      }

      public int GetHashCode(string obj)
      {
        return StringComparer.CurrentCultureIgnoreCase.GetHashCode(obj);
      }

      #endregion
    }
}
