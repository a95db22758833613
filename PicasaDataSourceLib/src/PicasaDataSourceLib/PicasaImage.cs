/*
 * Image record for one Picasa photo. Besides the base file fields, it keeps the thumbnail and
 * full-size URLs, the photo and album IDs, and a link to its owning PicasaContainer. The feed
 * entry and EXIF metadata are NonSerialized, so after deserialization they are null until set
 * again. The URLs, IDs and container reference are serialized with the object.
 */
using System;
using Google.GData.Client;
using Google.GData.Photos;
using Melralor.Public.ContainerDomain;
using Melralor.Public.FileDomain;


namespace PicasaDataSourceLib
{
    [Serializable()]
    class PicasaImage:Image
    {
        #region private member variable declaration
        /// <summary>
        /// Not serialized, so a deserialized image returns null here until the entry is assigned
        /// again.
        /// </summary>
        [NonSerialized()]
        PicasaEntry picasaEntry;
        /// <summary>
        /// Serialized with the image, so the owning container is written out as well. That includes
        /// its URL cache but not its NonSerialized query, entry or file list.
        /// </summary>
        PicasaContainer picasaOwningContainer;
        [NonSerialized()]
        Melralor.Public.FileDomain.ExifMetadataBridge metadata;
        #endregion

        #region public properties
        public string ThumbnailURL { get; set;}
        public string FullImageURL{get;set;}
        public string ImageID{get;set;}
        public string AlbumId { get; set; }

        public Google.GData.Photos.PicasaEntry PicasaEntry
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

        public PicasaContainer PicasaOwningContainer
        {
          get
          {
            return picasaOwningContainer;
          }
          // The setter is internal, so only code in this assembly can move an image to another
          // container.
          internal set
          {
            picasaOwningContainer = value;
          }
        }
        #endregion

        #region constructor
        /// <summary>
        /// Stores the given values as they are, with no checks. The name and location arguments go
        /// to the base Image constructor.
        /// </summary>
        public PicasaImage(PicasaEntry picasaEntry, string fileName, string absoluteLocation, string realContainerLocation, string commonContainerHash, string fullImageURL,string thumbnailURL, string imageId, string albumId, PicasaContainer picasaContainer):base(fileName, absoluteLocation, realContainerLocation, commonContainerHash)
        {
            this.ThumbnailURL = thumbnailURL;
            this.FullImageURL = fullImageURL;
            this.ImageID = imageId;
            this.AlbumId = albumId;
            this.PicasaOwningContainer=picasaContainer;
            this.PicasaEntry = picasaEntry;
        }
        #endregion

        #region metadata handling

        /// <summary>
        /// get EXIF metadta
        /// </summary>
        public Melralor.Public.FileDomain.ExifMetadataBridge Metadata
        {
          get
          {
            return this.metadata;
          }
          set
          {
            this.metadata = value;
          }
        }
        #endregion
    }
}
