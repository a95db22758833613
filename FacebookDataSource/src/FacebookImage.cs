/*
 * Represents one Facebook photo as an Image, carrying its thumbnail, full-size and normal-size
 * URLs, photo and album ids, original pixel dimensions and the FacebookContainer it was listed in.
 * The constructor fills the base Image fields plus the URLs, ids and owning container. The
 * normal-size URL, dimensions and EXIF metadata are left to their property setters afterwards.
 */
using System;
using Melralor.Public;
using Melralor.Public.FileDomain;

namespace FacebookDataSource
{
    [Serializable]
    internal class FacebookImage : Image
    {
        /// <summary>
        /// Serialized together with the image, so a serialized image also carries its container,
        /// though that container's file cache is excluded.
        /// </summary>
        private FacebookContainer facebookOwningContainer;
        /// <summary>
        /// Excluded from serialization, so a deserialized image has no metadata until Metadata is
        /// assigned again.
        /// </summary>
        [NonSerialized]
        private ExifMetadataBridge metadata;
        private string thumbnailUrl;
        private string fullImageUrl;
        private string normalImageUrl;
        private string imageId;
        private string albumId;
        /// <summary>
        /// Both dimensions start at 0 and keep that value until a caller sets them, since the
        /// constructor does not.
        /// </summary>
        private int originalImgWidth = 0;
        private int originalImgHeight = 0;

        public string ThumbnailURL
        {
            get { return this.thumbnailUrl; }
            set { this.thumbnailUrl = value; }
        }
        
        public string FullImageURL
        {
            get { return this.fullImageUrl; }
            set { this.fullImageUrl = value; }
        }
        
        public string NormalImageURL
        {
            get { return this.normalImageUrl; }
            set { this.normalImageUrl = value; }
        }
        
        public string ImageID
        {
            get { return this.imageId; }
            set { this.imageId = value; }
        }

        public string AlbumId
        {
            get { return this.albumId; }
            set { this.albumId = value; }
        }
        
        public int OriginalImgWidth
        {
            get { return this.originalImgWidth; }
            set { this.originalImgWidth = value; }
        }
        
        public int OriginalImgHeight
        {
            get { return this.originalImgHeight; }
            set { this.originalImgHeight = value; }
        }

        /// <summary>
        /// The setter is private, so only the constructor can assign the owning container.
        /// </summary>
        public FacebookContainer FacebookOwningContainer
        {
            get { return this.facebookOwningContainer; }
            private set { this.facebookOwningContainer = value; }
        }

        public ExifMetadataBridge Metadata
        {
            get { return this.metadata; }
            set { this.metadata = value; }
        }

        /// <summary>
        /// The first four arguments pass to Image unchanged and the rest are copied into this
        /// class's properties; NormalImageURL is not a parameter, so it stays null after
        /// construction.
        /// </summary>
        public FacebookImage(string fileName,
                             string absoluteLocation,
                             string realContainerLocation,
                             string commonContainerHash,
                             string fullImageURL,
                             string thumbnailURL,
                             string imageId,
                             string albumId,
                             FacebookContainer facebookContainer)
            : base(fileName,
                   absoluteLocation,
                   realContainerLocation,
                   commonContainerHash)
        {
            this.ThumbnailURL = thumbnailURL;
            this.FullImageURL = fullImageURL;
            this.ImageID = imageId;
            this.AlbumId = albumId;
            this.FacebookOwningContainer = facebookContainer;
        }
    }
}
